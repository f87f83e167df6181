/*
 * Moves an object to the centre of its BoxCollider's world bounds, adding the collider if it is
 * missing, then zeroes the collider's centre and recalculates the mesh bounds.
 */
using UnityEngine;

public class AEPivotManager  {
	public static void CenterObjectPivotTo(GameObject pSceneObject)
	{
		Quaternion selectedRotation = Quaternion.Inverse(pSceneObject.transform.rotation);

		if(pSceneObject.GetComponent<BoxCollider>() == null)
		{
			pSceneObject.AddComponent<BoxCollider>();
		}

		pSceneObject.transform.localPosition = pSceneObject.GetComponent<BoxCollider>().bounds.center;
		pSceneObject.GetComponent<BoxCollider>().center = Vector3.zero;

		pSceneObject.GetComponent<MeshFilter>().mesh.RecalculateBounds();
	}
}
