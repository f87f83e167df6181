/*
 * Wraps an IEnumerator so a caller can pause or stop it after starting it. StartCoroutineEx hands
 * Unity the wrapper's Run loop and returns the wrapper, whose Paused and Stop flags Run checks
 * between steps.
 */
using System.Collections;
using UnityEngine;

public static class CoroutineExtension
{
	public static CoroutineEx StartCoroutineEx(this MonoBehaviour _this, IEnumerator _coroutine)
	{
		CoroutineEx coroutineEx = new CoroutineEx(_coroutine);
		_this.StartCoroutine(coroutineEx.Run());
		return coroutineEx;
	}
}

public class CoroutineEx
{
	private bool mFinished;
	private bool mPaused;
	private IEnumerator mCoroutine;

	public CoroutineEx(IEnumerator _coroutine)
	{
		mCoroutine = _coroutine;
	}

	public bool Finished
	{
		get
		{
			return mFinished;
		}
	}

	public bool Paused
	{
		get
		{
			return this.mPaused;
		}
		set
		{
			this.mPaused = value;
		}
	}

	public IEnumerator Run()
	{
		while(!mFinished && mCoroutine.MoveNext())
		{
			yield return mCoroutine.Current;
			// Pausing holds here after a value has been yielded. Stop is seen only when the outer
			// loop condition is next checked.
			while(mPaused)
			{
				yield return null;
			}
		}

		mFinished = true;
		yield return null;
	}

	public void Stop()
	{
		mFinished = true;
	}
}
