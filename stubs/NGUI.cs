// Stand-in for NGUI, the UI library of the game's menus: a small working replacement with the members the
// game's scripts call, not NGUI's code.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
	public Color color = new Color(1f, 1f, 1f);
}

public class UITexture : MonoBehaviour
{
	public Texture mainTexture;
	public Material material;
	public float alpha = 1f;
}

public class UIFont : MonoBehaviour
{
	public UIFont replacement;
}

public class UIRoot : MonoBehaviour
{
}

// Sits beside a Camera, which Component.camera gives.
public class UICamera : MonoBehaviour
{
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject child = UnityEngine.Object.Instantiate(prefab) as GameObject;
		child.transform.parent = parent.transform;
		return child;
	}
}

public class UITable : MonoBehaviour
{
	public enum Sorting
	{
		None, Custom
	}

	public Sorting sorting = Sorting.None;
	public Comparison<Transform> onCustomSort;

	// Lays the children out top to bottom, one unit apart, in the comparer's order when sorting is Custom.
	public void Reposition()
	{
		List<Transform> rows = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			rows.Add(transform.GetChild(i));
		}
		if (sorting == Sorting.Custom)
		{
			rows.Sort(onCustomSort);
		}
		for (int i = 0; i < rows.Count; ++i)
		{
			rows[i].position = transform.position + new Vector3(0f, -i, 0f);
		}
	}
}

// Plays while enabled, over its duration in frame time, then notifies onFinished (NGUI keeps a list of
// event delegates there; the scene points it at one method).
public class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float tweenFactor;
	public Action onFinished;

	public void ResetToBeginning()
	{
		tweenFactor = 0f;
	}

	public void PlayForward()
	{
		enabled = true;
	}

	void Update()
	{
		tweenFactor = Mathf.Min(1f, tweenFactor + Time.deltaTime / duration);
		if (tweenFactor >= 1f)
		{
			enabled = false;
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}
