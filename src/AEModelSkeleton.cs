/*
 * Builds a clickable marker skeleton over a model's armature and reports which bone the user
 * clicks. Awake finds the armature root under the model's Animation object, calls CreateSkeleton
 * to put a sphere joint on each accepted node and a stretched bone from it to each accepted child,
 * then hides everything through SetVisible. Each frame Update greys all joints, paints the marker
 * under the mouse red, and on a left click turns the hit marker into a bone path. That path goes
 * into the static s_strCurrentSelectedBone, shared by every instance, so the latest click in any
 * skeleton wins.
 */
using UnityEngine;
using System.Collections.Generic;

// Contains all the joints (red when hovering) and the bones between them. All should have the same size
public class AEModelSkeleton : MonoBehaviour {
	// Important variables
	// Shared joint and bone objects
	static GameObject							s_kSkeletonJointObject;
	static GameObject							s_kSkeletonBoneObject;
	/// <summary>
	/// Index 0 is the idle joint colour and index 1 the hover colour used by Update.
	/// </summary>
	Color[]										m_kSkeletonColors;
	public static string						s_strCurrentSelectedBone = string.Empty;
	public Transform							m_kRootNode;					// Armature root node
	List<MeshRenderer>							m_kAllSkeletonJoints;			// So we can set material colors and show/hide
	List<MeshRenderer>							m_kAllSkeletonBones;			// So we can set material colors and show/hide
	public string								m_strRelativeSkeletonPath;		// Prefix for selected bone paths
	bool										m_bIsVisible;					// Self explaining
	public IAEEffectUILogic						m_kCurrentEffectShowingSkeleton;// Effect currently showing the skeleton

	// Temp variable 
	Vector3										m_kNewScale = new Vector3();

	/// <summary>
	/// Walks kNode's subtree depth first, building child joints before this node's own joint, and
	/// returns a running count of visited nodes. Example: a root with two childless children called
	/// with 0 gives 1, then 2 and 3 from the children, and returns 3. A child is accepted when it
	/// has no Renderer and its name lacks "(Clone)". If strNameRestriction is set, its path must
	/// also contain that text and must not contain strNameRestrictionAvoid.
	/// </summary>
	public int CreateSkeleton(Transform kNode, int iBoneCount, string strNameRestriction = "", string strNameRestrictionAvoid = "")
	{
		// Clear
		if(iBoneCount == 0 && m_kAllSkeletonJoints != null && m_kAllSkeletonJoints.Count > 0)
		{
			for(int i = 0; i < m_kAllSkeletonJoints.Count; i++)
			{
				// Joint renderers are the Sphere child, so destroying its parent removes the whole
				// joint instance along with the bones parented under it.
				Destroy(m_kAllSkeletonJoints[i].transform.parent.gameObject);
			}

			m_kAllSkeletonJoints.Clear();
			m_kAllSkeletonBones.Clear();
		}

		int iCurrentBoneCount = iBoneCount;

		if(s_kSkeletonJointObject == null)
		{
			s_kSkeletonJointObject = Resources.Load("ActionsEditorRes/Prefab/Skeleton/SkeletonJoint") as GameObject;
		}

		if(s_kSkeletonBoneObject == null)
		{
			s_kSkeletonBoneObject = Resources.Load("ActionsEditorRes/Prefab/Skeleton/SkeletonBone") as GameObject;
		}

		// If either prefab failed to load, nothing is built and the count is returned unchanged.
		if(s_kSkeletonJointObject && s_kSkeletonBoneObject)
		{
			iCurrentBoneCount += 1;

			for(int i = 0; i < kNode.childCount; i++)
			{
				Transform kChild = kNode.GetChild(i);
				bool bCanCreate = true;

				if(strNameRestriction.Length > 0)
				{
					if(!AEEditorManager.GetGameObjectPath(kChild.gameObject).Contains(strNameRestriction))
					{
						bCanCreate = false;
					}
					
					if(strNameRestrictionAvoid.Length > 0)
					{
						if(AEEditorManager.GetGameObjectPath(kChild.gameObject).Contains(strNameRestrictionAvoid))
						{
							bCanCreate = false;
						}
					}
				}
				
				if(bCanCreate)
				{
					// Renderer children are meshes, and the "(Clone)" test skips markers that an
					// earlier build parented into the hierarchy.
					if(	!kChild.name.Contains("(Clone)") &&
					   kChild.GetComponent<Renderer>() == null)
					{
						iCurrentBoneCount = CreateSkeleton(kChild, iCurrentBoneCount, strNameRestriction, strNameRestrictionAvoid);
					}
				}
			}

			// Start creating bones towards its parent
			GameObject kThisJoint = Instantiate(s_kSkeletonJointObject) as GameObject;

			// Same filter as the first loop, so a bone is made for each child that received a
			// joint.
			for (int i = 0; i < kNode.childCount; i++)
			{
				Transform kChild = kNode.GetChild(i);
				bool bCanCreate = true;

				if(strNameRestriction.Length > 0)
				{
					if(!AEEditorManager.GetGameObjectPath(kChild.gameObject).Contains(strNameRestriction))
					{
						bCanCreate = false;
					}

					if(strNameRestrictionAvoid.Length > 0)
					{
						if(AEEditorManager.GetGameObjectPath(kChild.gameObject).Contains(strNameRestrictionAvoid))
						{
							bCanCreate = false;
						}
					}
				}

				if(bCanCreate)
				{
					if(	!kChild.name.Contains("(Clone)") &&
					   kChild.GetComponent<Renderer>() == null)
					{
						GameObject kBone = Instantiate(s_kSkeletonBoneObject) as GameObject;
						AEModelSkeletonBone kSkeletonBone = kBone.GetComponentInChildren<AEModelSkeletonBone>();
						// SetTargetJoint takes kChild's parent, which is kNode, as the other end,
						// and the bone repositions itself every frame, so the zero local position
						// here is only a starting value.
						kSkeletonBone.SetTargetJoint(kChild);					
						kBone.transform.parent = kThisJoint.transform;
						kBone.transform.localPosition = Vector3.zero;
						kBone.transform.localScale = Vector3.one;
						
						// Add to collection
						MeshRenderer kBoneRenderer = kBone.transform.Find("Cube").GetComponent<MeshRenderer>();
						if(kBoneRenderer)
							m_kAllSkeletonBones.Add(kBoneRenderer);
					}
				}
			}
							
			kThisJoint.transform.parent = kNode.transform;

			// Use current transform scale (from armature -might be different if not from armature-) of the parent node
			kThisJoint.transform.localPosition = Vector3.zero;
			
			// Inverting the node's world scale cancels it, so joints keep the prefab's world size
			// whatever the armature scale; for example, a lossyScale of 0.01 gives a local scale
			// of 100.
			m_kNewScale.x = 1.0f / kNode.transform.lossyScale.x;
			m_kNewScale.y = 1.0f / kNode.transform.lossyScale.y;
			m_kNewScale.z = 1.0f / kNode.transform.lossyScale.z;

			kThisJoint.transform.localScale = m_kNewScale;

			MeshRenderer kRenderer = kThisJoint.transform.Find("Sphere").GetComponent<MeshRenderer>();

			if(kRenderer)
			{
				kRenderer.material.SetColor("_Color", m_kSkeletonColors[0]);
				m_kAllSkeletonJoints.Add(kRenderer);
			}
		}

		return iCurrentBoneCount;
	}

	/// <summary>
	/// Enables or disables every joint and bone renderer. kAEEffect is remembered only while the
	/// skeleton is visible and is cleared on hide.
	/// </summary>
	public void SetVisible(bool bVisible, IAEEffectUILogic kAEEffect = null)
	{
		// Joints
		for(int i = 0; i < m_kAllSkeletonJoints.Count; i++)
		{
			m_kAllSkeletonJoints[i].enabled = bVisible;
		}

		// Bones
		for(int i = 0; i < m_kAllSkeletonBones.Count; i++)
		{
			m_kAllSkeletonBones[i].enabled = bVisible;
		}

		m_bIsVisible = bVisible;

		if(!m_bIsVisible)
		{
			m_kCurrentEffectShowingSkeleton = null;
		}
		else
		{
			m_kCurrentEffectShowingSkeleton = kAEEffect;
		}
	}

	public void SetMainSkeletonBasePath(string strRelativeSkeletonPath)
	{
		m_strRelativeSkeletonPath = strRelativeSkeletonPath;
	}
	
	// Use this for initialization
	void Awake ()
	{
		m_strRelativeSkeletonPath = string.Empty;
		m_kCurrentEffectShowingSkeleton = null;
		m_bIsVisible = false;

		m_kAllSkeletonJoints = new List<MeshRenderer>();
		m_kAllSkeletonBones = new List<MeshRenderer>();

		m_kSkeletonColors = new Color[4];

		m_kSkeletonColors[0] = new Color(0.5f, 0.5f, 0.5f, 1.0f);
		m_kSkeletonColors[1] = new Color(1.0f, 0.0f, 0.0f, 1.0f);
		m_kSkeletonColors[2] = new Color(0.1f, 0.5f, 0.1f, 1.0f);
		m_kSkeletonColors[3] = new Color(0.2f, 0.9f, 0.2f, 1.0f);

		// Only direct children of the first Animation found are scanned, and the scan stops at the
		// first child without a Renderer. That child becomes the root only if its name contains
		// "Armature" or "master"; otherwise no skeleton is built.
		Animation kAnimation = transform.GetComponentInChildren<Animation>();

		if(kAnimation)
		{
			for(int i = 0; i < kAnimation.transform.childCount; i++)
			{
				Transform kChild = kAnimation.transform.GetChild(i);
				Renderer kRenderer = kChild.GetComponent<Renderer>();
				
				if(kRenderer == null)
				{
					// Armature could be optional depending on exporter and extra objects
					if(kChild.name.Contains("Armature") || kChild.name.Contains("master"))
					{
						m_kRootNode = kChild;
					}

					break;
				}
			}
		}
		
		// Start creating a full skeleton for editing purposes
		if(m_kRootNode)
		{
			Debug.Log("m_kRootNode: " + AEEditorManager.GetGameObjectPath(m_kRootNode.gameObject));
			CreateSkeleton(m_kRootNode, 0);
		}

		SetVisible(false);
	}

	public string GetRootNodeName()
	{
		if(m_kRootNode != null)
		{
			string strFullBonePath = AEEditorManager.GetGameObjectPath(m_kRootNode.gameObject);
			
			// Paths are made relative to the root node's grandparent, and Substring(1) cuts the
			// separator left at the front.
			string strCharacterCommonPath = AEEditorManager.GetGameObjectPath(m_kRootNode.parent.parent.gameObject);
			
			strFullBonePath = strFullBonePath.Replace(strCharacterCommonPath, string.Empty);

			strFullBonePath = strFullBonePath.Substring(1);

			return strFullBonePath;
		}

		return string.Empty;
	}

	/// <summary>
	/// Example: if the hit Sphere's path is "A/B/Model/Armature/Hips/SkeletonJoint(Clone)/Sphere"
	/// and the root's grandparent path is "A/B", the result is "Model/Armature/Hips". Only the
	/// joint sphere suffix is stripped.
	/// </summary>
	public string GetSelectedBoneName(GameObject kSelectedBone)
	{
		string strFullBonePath = AEEditorManager.GetGameObjectPath(kSelectedBone);

		string strCharacterCommonPath = AEEditorManager.GetGameObjectPath(m_kRootNode.parent.parent.gameObject);

		strFullBonePath = strFullBonePath.Replace(strCharacterCommonPath, string.Empty);

		strFullBonePath = strFullBonePath.Replace("/SkeletonJoint(Clone)/Sphere", string.Empty);

		strFullBonePath = strFullBonePath.Substring(1);

		return strFullBonePath;
	}

	/// <summary>
	/// Returns the text after the last '/', e.g. "Model/Armature/Hips" gives "Hips"; a path without
	/// '/' is returned whole.
	/// </summary>
	public static string GetJustBoneName(string strBonePath)
	{
		string[] strFullSplitted = strBonePath.Split('/');

		return strFullSplitted[strFullSplitted.Length -1];
	}

	// Update is called once per frame
	void Update ()
	{
		// All joints are reset to the idle colour first, so only the one hovered this frame stays
		// red.
		for(int i = 0; i < m_kAllSkeletonJoints.Count; i++)
		{
			m_kAllSkeletonJoints[i].material.SetColor("_Color", m_kSkeletonColors[0]);
		}

		// Hover and picking run only when no GUI object is under the mouse and s_i3DAxisBlocked is
		// -1.
		if(AEGUIMouse.s_kCurrentMouseOverGUIObject == null && AE3DAxis.s_i3DAxisBlocked == -1)
		{
			float fDist = AECameraManager.SharedInstance.m_kCurrentUsingCamera.farClipPlane - AECameraManager.SharedInstance.m_kCurrentUsingCamera.nearClipPlane;

			Ray kRay = AECameraManager.SharedInstance.m_kCurrentUsingCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit kRaycastHit;

			// The ray covers the camera's far-minus-near clip distance and hits only layer 19.
			if(Physics.Raycast(kRay, out kRaycastHit, fDist, 1 << 19))
			{
				// Hits whose names contain "Axis" or "Reset" get neither the highlight nor the
				// selection.
				if(!kRaycastHit.transform.name.Contains("Axis") && !kRaycastHit.transform.name.Contains("Reset"))
				{
					MeshRenderer kMatRenderer = kRaycastHit.transform.GetComponent<MeshRenderer>();

					if(kMatRenderer)
					{
						kMatRenderer.material.SetColor("_Color", m_kSkeletonColors[1]);
					}

					if(Input.GetMouseButtonDown(0))
					{
						string strSkeletonName = transform.name.Replace("(Clone)", string.Empty);

						// Is it part of this skeleton? Could be 2 openscenes with the same model
						if(AEEditorManager.GetGameObjectPath(kRaycastHit.transform.gameObject).Contains(strSkeletonName))
						{
							string strBonePath = m_strRelativeSkeletonPath + GetSelectedBoneName(kRaycastHit.transform.gameObject);

							// With a relative path set, the composed path must also contain this
							// skeleton's name to be accepted; without one, any hit under this
							// object is selected.
							if(m_strRelativeSkeletonPath.Length > 0)
							{
								// only use model with path defined
								if(strBonePath.Contains(strSkeletonName))
								{
									s_strCurrentSelectedBone = strBonePath;
								}
							}
							else
							{
								s_strCurrentSelectedBone = strBonePath;
							}
						}
					}
				}
			}
		}
	}
}
