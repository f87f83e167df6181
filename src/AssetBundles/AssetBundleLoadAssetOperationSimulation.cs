/*
 * Load operation that already holds its object. It counts as done from the start, Update reports
 * nothing left to do, and GetAsset casts with 'as', so a type mismatch returns null.
 */
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
	{
		private Object m_SimulatedObject;

		public AssetBundleLoadAssetOperationSimulation(Object simulatedObject, AssetBundleManager manager) :
			base(manager)
		{
			m_SimulatedObject = simulatedObject;
		}
		
		public override T GetAsset<T>()
		{
			return m_SimulatedObject as T;
		}
		
		public override bool Update ()
		{
			return false;
		}

		public override bool IsDone ()
		{
			return true;
		}
	}
}
