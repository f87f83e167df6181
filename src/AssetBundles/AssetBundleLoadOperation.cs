/*
 * Base for bundle load operations that can run as a coroutine. MoveNext keeps yielding null until
 * the subclass's IsDone returns true. Subclasses supply both Update and IsDone.
 */
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current
		{
			get
			{
				return null;
			}
		}
		
		protected AssetBundleManager mManager;
		
		public bool MoveNext ()
		{
			return !IsDone ();
		}
		
		public void Reset ()
		{
		}
		
		public abstract bool Update ();
		
		public abstract bool IsDone ();
		
		public AssetBundleLoadOperation (AssetBundleManager manager)
		{
			mManager = manager;
		}
	}
}
