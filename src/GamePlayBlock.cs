/*
 * Marks a block; the scene sets IsGoalBlock on its goal block.
 */
using UnityEngine;

public class GamePlayBlock : MonoBehaviour
{
	public bool IsGoalBlock;
}
