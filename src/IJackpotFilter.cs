/*
 * Abstract item source for a Jackpot reel: subclasses fill mObjects in loadResources, report
 * completion through DoneLoading, make clones and receive the chosen object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class IJackpotFilter 
{
    public abstract bool DoneLoading 
    { 
        get;
    }
    public List<GameObject> Objects 
    { 
        get
        {
            return this.mObjects;
        }
    }
	
    protected List<GameObject> mObjects;
	
	public abstract IEnumerator loadResources();
	public abstract void selected( GameObject _go );
    public abstract GameObject clone(GameObject _go);
}
