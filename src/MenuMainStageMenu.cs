using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A node of the stage tree: its stages and its next and previous nodes are set in the scene.
/// </summary>
public class MenuMainStageMenu : MenuMainNode
{
	public string[] stageNames;
	public string[] stageDisplayNames;
	public List<MenuMainStageMenu> nextNodes = new List<MenuMainStageMenu>();
	public List<MenuMainStageMenu> prevNodes = new List<MenuMainStageMenu>();

	private MetaManager.StageList stageList;

	protected override void Start()
	{
		base.Start();

		stageList = new MetaManager.StageList(stageNames, stageDisplayNames);
		// The unlock rules walk the tree from the list's root node.
		stageList.SetRootNode(this);
		MetaManager metaManager = FindObjectOfType(typeof(MetaManager)) as MetaManager;
		metaManager.SetAllNodesList(this);
	}

	public MetaManager.StageList GetStageList() { return stageList; }
	public List<MenuMainStageMenu> GetNextNodeList() { return nextNodes; }
	public List<MenuMainStageMenu> GetPrevNodeList() { return prevNodes; }
}
