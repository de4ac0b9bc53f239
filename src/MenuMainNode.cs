/*
 * Base of main-menu nodes; Start is empty and virtual for subclasses.
 */
using UnityEngine;

public class MenuMainNode : MonoBehaviour
{
	protected virtual void Start()
	{
	}
}
