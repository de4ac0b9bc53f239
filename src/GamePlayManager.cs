using UnityEngine;

/// <summary>
/// Held by a loaded stage; StageList.isStageLoaded looks for it.
/// </summary>
public class GamePlayManager : MonoBehaviour
{
}
