/*
 * Holds animable UI objects by name and animates all of them through one shared VisualFXManager.
 */
using UnityEngine;
using System.Collections.Generic;

internal class AnimableUIObjectList
{
	Dictionary<string, AnimableUIObject>	mObjects;


	public AnimableUIObjectList()
	{
		mObjects = new Dictionary<string, AnimableUIObject>();
	}

	public void add(string _name, Transform [] _ts)
	{
		AnimableUIObject go =  AnimableUIObject.search(_name, _ts);
		if(go != null)
		{
			// Dictionary.Add throws on a name already present. Names whose two anchors are not
			// both found are skipped.
			mObjects.Add(_name, go);
		}
	}

	public AnimableUIObject get(string _name)
	{
		if(mObjects != null && mObjects.ContainsKey(_name) )
		{
			return mObjects[_name];
		}
		return null;
	}

	public void animate(ref VisualFXManager _vfx, bool _forward, float _time)
	{
		if( mObjects != null)
		{
			foreach(KeyValuePair<string, AnimableUIObject> pair in mObjects )
			{
				if(pair.Value != null)
				{
					// Passed by ref, so a manager made by the first object is reused by the rest
					// and returned to the caller.
					pair.Value.animate(ref _vfx, _forward, _time);
				}
			}
		}
	}
}
