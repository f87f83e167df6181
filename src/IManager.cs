/*
 * Base component for managers; its Done property always returns true.
 */
using UnityEngine;

public class IManager : MonoBehaviour 
{
	public bool Done
	{
		get { return true; }
	}
}
