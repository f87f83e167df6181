/*
 * Hosts the 3D model of the new-creature screen: setUp adds a single Canvas3DCreature with a
 * "NewCreature" scene for a known creature, Update reconfigures it each frame once it is
 * initialized with a base, and unSetUp deallocates it.
 */
using UnityEngine;

public class ScreenNewCreatureCreatureAnchor : MonoBehaviour {

	Canvas3DCreature mCanvas3D = null;

	public bool IsFullyLoaded {
		get { return mCanvas3D != null && mCanvas3D.Loaded; }
	}

	public void setUp( string _sku )
	{
		CreatureData creature = CreatureManager.Instance.get(_sku);
		if( creature != null )
		{
			if( mCanvas3D == null )
			{
				mCanvas3D = gameObject.AddComponent<Canvas3DCreature>();

				mCanvas3D.configureScene(creature, "NewCreature", 1);
			}
		}
	}

	void Update()
	{
		if( mCanvas3D != null && mCanvas3D.Base != null && mCanvas3D.Initialized == true)
		{
			mCanvas3D.configure();
		}
	}

	public void unSetUp()
	{
		if( mCanvas3D != null )
		{
			mCanvas3D.deallocate();
		}
	}
}
