using UnityEngine;

/// <summary>
/// Does the engine's part: loads the main scene, runs frames of 1/60 s (as many as the first argument says)
/// and quits.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 120;
		MainScene.Build();
		for (int i = 0; i < frames; ++i)
		{
			Host.Frame(1f / 60f);
		}
		Application.Quit();
		System.Console.WriteLine("Quit after " + frames + " frames.");
	}
}
