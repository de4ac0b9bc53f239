/*
 * Leaves a dashed trail of marker prefabs behind the goal block while tracking, each marker turned
 * toward the direction of travel. StartTracking finds the goal block and starts a new trail; Reset
 * keeps the trail before it and destroys any older one.
 */
using UnityEngine;

public class GameAnnotationPath : MonoBehaviour
{
	public GameObject markerPrefab;
	public float markerLength;
	public float gapLength;
	
	private Vector3 blockPosPrev = Vector3.zero;
	private Vector3 spawnPosPrev = Vector3.zero;
	
	private float spawnLengthThreshold = 0.1f;
	private float spawnLengthAccumulated = 0.0f;
	
	private GamePlayBlock block;
	private Transform blockTransform;
	
	private Transform pathRootTransform;
	private Transform pathPrevRootTransform;
	
	
	public void Reset()
	{
		// At most two trails exist at once: the current trail becomes "Prev", and the earlier
		// "Prev" is destroyed.
		if (null != pathPrevRootTransform)
		{
			Destroy(pathPrevRootTransform.gameObject);
		}
		
		pathPrevRootTransform = pathRootTransform;
		if (null != pathPrevRootTransform)
		{
			pathPrevRootTransform.name += " Prev";
		}
		
		GameObject pathRoot = new GameObject("Block Path");
		pathRootTransform = pathRoot.transform;
		pathRootTransform.parent = transform;
		pathRootTransform.position = Vector3.forward * 0.2f;
		
		if (null != blockTransform)
		{
			blockPosPrev = blockTransform.position;
			spawnPosPrev = blockPosPrev;
		}
			
		// The first marker comes after markerLength of travel, and each later one after gapLength
		// + markerLength: with 0.5 and 0.25, markers fall at 0.5, 1.25 and 2.0.
		spawnLengthThreshold = markerLength;
		spawnLengthAccumulated = 0.0f;
		
		enabled = false;
	}
	
	public void StartTracking()
	{
		if (null == blockTransform)
		{
			GamePlayBlock[] blocks = GetComponentsInChildren<GamePlayBlock>(true);
			block = System.Array.Find(blocks, b => b.IsGoalBlock);
			blockTransform = block.transform;
		}
		Reset();
		enabled = true;
	}
	
	public void StopTracking()
	{
		enabled = false;
	}
	
	void Awake()
	{
		// Kept off until StartTracking, since LateUpdate needs blockTransform.
		enabled = false;
	}
	
	void LateUpdate()
	{
		Vector3 blockPos = blockTransform.position;
		
		Vector3 blockPosDelta = blockPos - blockPosPrev;
		spawnLengthAccumulated += blockPosDelta.magnitude;
		while (spawnLengthAccumulated >= spawnLengthThreshold)
		{
			// Places the marker back along this frame's motion by the overshoot: with 0.9
			// accumulated against a 0.75 threshold, it sits 0.15 behind the block.
			Vector3 spawnPos = blockPos - blockPosDelta.normalized*(spawnLengthAccumulated - spawnLengthThreshold);
			
			Vector3 spawnDir = (spawnPos - spawnPosPrev).normalized;
			float angle = Mathf.Atan2(spawnDir.y, spawnDir.x)*Mathf.Rad2Deg;
			Quaternion rot = Quaternion.AngleAxis(angle, Vector3.forward);
			
			GameObject marker = Instantiate(markerPrefab, spawnPos, rot) as GameObject;
			marker.transform.parent = pathRootTransform;
			
			spawnLengthAccumulated -= spawnLengthThreshold;
			spawnLengthThreshold = gapLength + markerLength;
			
			spawnPosPrev = spawnPos;
		}
		
		blockPosPrev = blockPos;
	}
}
