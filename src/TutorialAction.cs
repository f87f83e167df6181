/*
 * Base type for tutorial actions; each subclass applies one effect to the game when Execute is
 * called.
 */
using UnityEngine;

public abstract class TutorialAction
{
	//------------------------------------------------------------------
	public abstract void Execute();
}
