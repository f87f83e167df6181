/*
 * Drives an editor gizmo whose X, Y, Z and Reset handles are dragged with the mouse to change a
 * normalized offset or rotation kept in static fields. A single instance registers itself in Awake
 * as s_k3DAxis. The static Set3DAxis methods reparent, place and size the gizmo's container around
 * the edited model, a bone, the battle bounds or the path to the current rival. Update then hovers
 * and grabs handles by raycast, turns mouse movement into changes of s_kGlobalPosition or
 * s_kGlobalRotation, clamps them, and writes them into transforms scaled by s_kBaseScale.
 * s_b3DAxisHasChanged is raised by drags and resets, and is cleared here only on deactivation.
 */
using UnityEngine;

public class AE3DAxis : MonoBehaviour {
	//--------------------------public----------------------------------------
	public const int		c_iAE3DAxisLayer				=	512*1024;
	/// <summary>
	/// Base drag speed multiplier; Update halves it when the gizmo is not model-related.
	/// </summary>
	public const float		c_fDefaultModelAroundOffset		=	2.0f;
	/// <summary>
	/// Uniform base scale that Set3DAxisForCameraActive gives a model-related gizmo when the model
	/// has a BoxCollider.
	/// </summary>
	public const float		c_fDefaultModelAroundCameraOffset		=	3.0f;
	//--------------------------variables-------------------------------------
	//3DAxisContainer
	public Transform			m_k3DAxisContainer;
	/// <summary>
	/// Every container renderer except those named with Rotate or Arrow; Update enables or hides
	/// them each frame.
	/// </summary>
	public MeshRenderer[]		m_k3DAxisContainerMeshes;
	//3DAxis
	public Transform			m_k3DAxis;
	/// <summary>
	/// Renderers of AxisX, AxisY, AxisZ and Reset in that order, matching handle indices 0 to 3 in
	/// s_i3DAxisBlocked.
	/// </summary>
	public MeshRenderer[]		m_k3DAxisMeshes;
	/// <summary>
	/// Indices 0-2 are the idle X/Y/Z colors, 3-5 their hover colors, 6 and 7 the idle and hover
	/// colors of Reset.
	/// </summary>
	private Color[]				m_kAxisColors;
	/// <summary>
	/// Scratch vector: the drag delta while a handle is held, then the rotation in degrees at the
	/// end of Update.
	/// </summary>
	private Vector3				m_kOffsetPosition;
	//Global view 3DAxis control variables
	public static AE3DAxis		s_k3DAxis					=	null;
	/// <summary>
	/// Normalized offset: x and z are clamped to [-0.5, 0.5], y to [0, 1], or to [-0.5, 0.5] when
	/// bone-attached.
	/// </summary>
	public static Vector3		s_kGlobalPosition			=	new Vector3 ();
	/// <summary>
	/// Normalized rotation, each component clamped to [-0.5, 0.5] and multiplied by 360 into Euler
	/// degrees, so 0.5 is 180 degrees.
	/// </summary>
	public static Vector3		s_kGlobalRotation			=	new Vector3 ();
	public static bool			s_b3DAxisHasChanged			=	false;
	public static bool			s_bIsActive					=	false;
	public static bool			s_bIsModelRelated			=	false;
	public static bool			s_bIsBoneAttached			=	false;
	public static string		s_strBoneAttachedName		=	string.Empty;
	/// <summary>
	/// Grabbed handle: -1 for none, else 0 X, 1 Y, 2 Z, 3 Reset; it stays set until the left button
	/// is released or the pointer moves over GUI.
	/// </summary>
	public static int			s_i3DAxisBlocked			=	-1;
	/// <summary>
	/// Toggled by R when rotation is available; decides whether drags and Reset act on rotation or
	/// on position.
	/// </summary>
	public bool					m_bRotationMode;
	private static bool			s_bRotationAvailable		=	false;
	private MeshRenderer		m_k3DAxisRotateMesh;
	public GameObject			m_kCubeRotation;
	public MeshRenderer			m_kCubeRotationArrow;
	/// <summary>
	/// Scale given to the container every frame; this component's transform gets its reciprocal
	/// unless bone-attached.
	/// </summary>
	public Vector3				s_kBaseScale;
	//------------------------------------------------------------------------

	public static void Set3DAxisForCameraActive(bool bActive,Vector3 kInitPosition,bool bIsModelRelated=true)
	{
		// Camera variant of Set3DAxisActive: it leaves rotation state alone, never attaches to a
		// bone, and sizes a model-related gizmo to a fixed 3 units. s_k3DAxis must be set by Awake
		// first.
		s_bIsActive					=	bActive;
		s_bIsModelRelated			=	bIsModelRelated;
		s_bIsBoneAttached			=	false;
		for (int i = 0; i < s_k3DAxis.m_k3DAxisContainerMeshes.Length; i++)
		{
			s_k3DAxis.m_k3DAxisContainerMeshes[i].enabled = bActive;
		}
		s_kGlobalPosition = kInitPosition;
		if (bActive)
		{
			if (bIsModelRelated)
			{
				// Unparenting and zeroing rotation before reparenting with worldPositionStays
				// false leaves the container aligned to the Model child with identity local
				// rotation.
				s_k3DAxis.m_k3DAxisContainer.SetParent (null,false);
				s_k3DAxis.m_k3DAxisContainer.rotation			=	Quaternion.identity;
				s_k3DAxis.m_k3DAxisContainer.localRotation		=	Quaternion.identity;;
				s_k3DAxis.m_k3DAxisContainer.SetParent (AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.Find("Model"),false);
				s_k3DAxis.m_k3DAxisContainer.localPosition = s_kGlobalPosition;
				// With a BoxCollider the position moves to its center; without one kInitPosition
				// stays and s_kBaseScale keeps its previous value.
				BoxCollider kModelCollider = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentInChildren<BoxCollider>();
				if (kModelCollider != null)
				{
					s_k3DAxis.m_k3DAxisContainer.localPosition = kModelCollider.center;
					Vector3 kDefaultScale = new Vector3(AE3DAxis.c_fDefaultModelAroundCameraOffset,AE3DAxis.c_fDefaultModelAroundCameraOffset,AE3DAxis.c_fDefaultModelAroundCameraOffset);
					s_k3DAxis.s_kBaseScale = kDefaultScale;
				}
			}
			else
			{
				s_k3DAxis.m_k3DAxisContainer.SetParent (null,false);
				s_k3DAxis.m_k3DAxisContainer.localPosition = Vector3.zero;
				s_k3DAxis.m_k3DAxisContainer.rotation			=	Quaternion.identity;
				// Not model-related: the container takes the Model's world rotation and is
				// centered on and sized to the battle bounds.
				s_k3DAxis.m_k3DAxisContainer.localRotation		= AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.Find("Model").rotation;
				s_k3DAxis.m_k3DAxisContainer.localPosition		= ActionsManager.SharedInstance.GetBattleBounds ().center;
				Vector3 kBoundSize				=	ActionsManager.SharedInstance.GetBattleBounds ().size;
				s_k3DAxis.s_kBaseScale			=	kBoundSize;
			}
		}
		else
		{
			// Deactivation clears the change flag and detaches the container from whatever it
			// followed.
			s_b3DAxisHasChanged = false;
			s_k3DAxis.m_k3DAxisContainer.SetParent (null,false);
		}
	}

	public static void Set3DAxisActive(bool bActive
		,Vector3 kInitPosition
		,bool bIsModelRelated=true
		,bool bIsBoneAttached=false
		,bool bRotationAvailable=false
		,Vector3 kInitRotation=new Vector3()
		)
	{
		// Every call turns rotation mode off and hides the rotation meshes; R in Update can bring
		// them back only if bRotationAvailable is true.
		s_bRotationAvailable		=	bRotationAvailable;
		s_k3DAxis.m_k3DAxisRotateMesh.enabled = false;
		s_k3DAxis.m_kCubeRotationArrow.enabled = false;
		s_k3DAxis.m_bRotationMode = false;

		s_bIsActive					=	bActive;
		s_bIsModelRelated			=	bIsModelRelated;
		s_bIsBoneAttached			=	bIsBoneAttached;
		for (int i = 0; i < s_k3DAxis.m_k3DAxisContainerMeshes.Length; i++)
		{
			s_k3DAxis.m_k3DAxisContainerMeshes[i].enabled = bActive;
		}
		s_kGlobalPosition			=	kInitPosition;
		// Rotation is overwritten too, so a call with the default kInitRotation resets it to zero.
		s_kGlobalRotation = kInitRotation;
		if (bActive)
		{
			if(s_bIsBoneAttached)
			{
				// Remembers the bone so Update can reattach when the skeleton selection changes.
				s_strBoneAttachedName			=	AEModelSkeleton.s_strCurrentSelectedBone;
				SetAxisToSelectedBone();
			}
			else
			{
				if (bIsModelRelated)
				{
					s_k3DAxis.m_k3DAxisContainer.SetParent (null,false);
					s_k3DAxis.m_k3DAxisContainer.rotation			=	Quaternion.identity;
					s_k3DAxis.m_k3DAxisContainer.localRotation		=	Quaternion.identity;;
					s_k3DAxis.m_k3DAxisContainer.SetParent (AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.Find("Model"),false);
					s_k3DAxis.m_k3DAxisContainer.localPosition = s_kGlobalPosition;
					BoxCollider kModelCollider = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentInChildren<BoxCollider>();
					if (kModelCollider != null)
					{
						s_k3DAxis.m_k3DAxisContainer.localPosition = kModelCollider.center;
						// A model-related gizmo covers twice the collider size; only a negative x
						// is made positive.
						Vector3 kDefaultScale = kModelCollider.size * 2.0f;
						if (kDefaultScale.x<0.0f)
						{
							kDefaultScale.x *= -1.0f;
						}
						s_k3DAxis.s_kBaseScale = kDefaultScale;
					}
				}
				else
				{
					s_k3DAxis.m_k3DAxisContainer.SetParent (null,false);
					s_k3DAxis.m_k3DAxisContainer.localPosition = Vector3.zero;
					s_k3DAxis.m_k3DAxisContainer.rotation			=	Quaternion.identity;
					s_k3DAxis.m_k3DAxisContainer.localRotation		= AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.Find("Model").rotation;
					// Otherwise the gizmo is stretched from the current action's starting position
					// to the current rival. Example: start (0,0,0), rival (0,0,10) gives length
					// 10, base scale (particle X, particle Y, 10), a rotation facing +z and a
					// center of (0,0,5) before y is replaced. With no controller or action, the
					// scale is left unchanged.
					AEEventsController pController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEEventsController>();
					if (pController!=null)
					{
						AEEventsController.AETimeLineAction pCurrentAction = pController.GetCurrentPlayingAction();
						if (pCurrentAction!=null)
						{
							Vector3 kStartPos			=	pCurrentAction.m_kStartingPosition;
							Vector3 kRivalPos			=	AEEditorManager.SharedInstance.m_pRivals[AEEditorManager.SharedInstance.m_iCurrentRivalIndex].transform.position;
							Vector3 kDir				=	kRivalPos-kStartPos;
							float	kDirMag				=	kDir.magnitude;
							s_k3DAxis.s_kBaseScale			=	new Vector3(AEEffectParticle2D.s_fDefaultParticleSpaceX,AEEffectParticle2D.s_fDefaultParticleSpaceY,kDirMag);
							kDir.Normalize();
							Quaternion kTransRotation	=	Quaternion.identity;
							// When start and rival coincide the normalized direction is zero, so
							// identity is kept instead of calling LookRotation.
							if (kDir!=Vector3.zero)
							{
								kTransRotation		=	Quaternion.LookRotation(kDir);
							}
							s_k3DAxis.m_k3DAxisContainer.localRotation			=	Quaternion.identity;
							s_k3DAxis.m_k3DAxisContainer.rotation				=	kTransRotation;
							Vector3 kWorldPos			=	kStartPos;
							kWorldPos					+=	kDir*(kDirMag*0.5f);
							// Height is fixed at half the particle space height above the model's
							// local y, whatever the start and rival heights are.
							kWorldPos.y					=	AEEffectParticle2D.s_fDefaultParticleSpaceY*0.5f+AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.localPosition.y;
							s_k3DAxis.m_k3DAxisContainer.position							=	kWorldPos;
						}
					}
				}
			}		
		}
		else
		{
			s_b3DAxisHasChanged = false;
			s_k3DAxis.m_k3DAxisContainer.SetParent (null,false);
		}
	}

	public static void SetAxisToSelectedBone()
	{
		// Parents the container at the origin of the transform found by s_strBoneAttachedName
		// under the Model child, and does nothing if either lookup fails. The base scale is the
		// reciprocal of the bone's lossy scale: lossy (2,2,2) gives (0.5,0.5,0.5), so the
		// container ends up near unit world scale.
		Transform pModel			=	AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.Find("Model");
		if (pModel)
		{
			Transform pHead		=	pModel.Find(s_strBoneAttachedName);
			if (pHead)
			{
				s_k3DAxis.m_k3DAxisContainer.SetParent(null,false);
				s_k3DAxis.m_k3DAxisContainer.rotation			=	Quaternion.identity;
				s_k3DAxis.m_k3DAxisContainer.localRotation		=	Quaternion.identity;;
				s_k3DAxis.m_k3DAxisContainer.SetParent (pHead,false);
				s_k3DAxis.m_k3DAxisContainer.localPosition		=	Vector3.zero;
				Vector3 kLossyScale		=	pHead.lossyScale;
				kLossyScale.x			=	1.0f/kLossyScale.x;
				kLossyScale.y			=	1.0f/kLossyScale.y;
				kLossyScale.z			=	1.0f/kLossyScale.z;
				s_k3DAxis.s_kBaseScale	=	kLossyScale;
			}
		}
	}

	/// <summary>
	/// Re-applies the current state so that the non-model-related branch recomputes the path to the
	/// newly selected rival. Rotation availability is passed as false, and the default argument
	/// resets rotation to zero.
	/// </summary>
	public static void UpdateAxisRival()
	{
		if (s_k3DAxis!=null)
		{
			Set3DAxisActive(s_bIsActive
				,s_kGlobalPosition
				,s_bIsModelRelated
				,s_bIsBoneAttached
				,false
				);
		}
	}

	public void RecoverLayer()
	{
		// Puts the container on the EditorAxis layer through UIUtils.setLayer; does nothing while
		// the container reference is null.
		if (m_k3DAxisContainer!=null)
		{
			UIUtils.setLayer(m_k3DAxisContainer.gameObject, "EditorAxis");
		}
	}
	
	void Awake()
	{
		// Registered first because the Set3DAxisActive call at the end reads everything through
		// s_k3DAxis; a later instance replaces it.
		s_k3DAxis								=	this;
		s_k3DAxis.s_kBaseScale					=	new Vector3(1.0f,1.0f,1.0f);
		// Handles are found by fixed hierarchy paths, so renaming any of these objects breaks
		// Awake.
		m_k3DAxis								=	GameObject.Find("3DAxisContainer/3DAxis").transform;
		m_k3DAxisMeshes							=	new MeshRenderer[4];
		m_k3DAxisMeshes[0]						=	GameObject.Find("3DAxisContainer/3DAxis/AxisX").transform.GetComponent<MeshRenderer> ();
		m_k3DAxisMeshes[1]						=	GameObject.Find("3DAxisContainer/3DAxis/AxisY").transform.GetComponent<MeshRenderer> ();
		m_k3DAxisMeshes[2]						=	GameObject.Find("3DAxisContainer/3DAxis/AxisZ").transform.GetComponent<MeshRenderer> ();
		m_k3DAxisMeshes[3]						=	GameObject.Find("3DAxisContainer/3DAxis/Reset").transform.GetComponent<MeshRenderer> ();
		m_k3DAxisContainer						=	GameObject.Find("3DAxisContainer").transform;
		MeshRenderer[] akMeshes					=	m_k3DAxisContainer.GetComponentsInChildren<MeshRenderer> ();
		// Sized for exactly two renderers whose names contain Rotate or Arrow; any other count
		// leaves null slots or throws IndexOutOfRangeException.
		m_k3DAxisContainerMeshes				=	new MeshRenderer[akMeshes.Length-2];
		int iIndex								=	0;
		for (int i = 0; i < akMeshes.Length; i++)
		{
			if (!akMeshes[i].name.Contains("Rotate") && !akMeshes[i].name.Contains("Arrow"))
			{
				m_k3DAxisContainerMeshes[iIndex] = akMeshes[i];
				iIndex++;
			}
		}
		m_kAxisColors							=	new Color[10];
		m_kAxisColors[0]						=	new Color(	0.6f,0.2f,0.2f,1.0f);
		m_kAxisColors[1]						=	new Color(	0.2f,0.6f,0.2f,1.0f);
		m_kAxisColors[2]						=	new Color(	0.2f,0.2f,0.6f,1.0f);
		m_kAxisColors[3]						=	new Color(	1.0f,0.5f,0.5f,1.0f);
		m_kAxisColors[4]						=	new Color(	0.5f,1.0f,0.5f,1.0f);
		m_kAxisColors[5]						=	new Color(	0.5f,0.5f,1.0f,1.0f);
		m_kAxisColors[6]						=	new Color(	0.5f,0.5f,0.5f,1.0f);
		m_kAxisColors[7]						=	new Color(	0.9f,0.9f,0.9f,1.0f);
		m_kAxisColors[8]						=	new Color(	0.2f,0.6f,0.6f,0.5f);
		m_kAxisColors[9]						=	new Color(	0.6f,1.0f,1.0f,1.0f);

		m_k3DAxisRotateMesh						=	GameObject.Find("3DAxisContainer/3DAxis/Rotate").GetComponent<MeshRenderer>();
		m_k3DAxisRotateMesh.enabled = false;
		m_kCubeRotation							=	GameObject.Find("3DAxisContainer/3DAxis/RotateCube");
		m_kCubeRotationArrow					=	m_kCubeRotation.transform.Find("Arrow").GetComponent<MeshRenderer>();
		m_kCubeRotationArrow.enabled = false;
		m_bRotationMode							=	false;
		m_kOffsetPosition						=	new Vector3();
		// Starts inactive, with meshes hidden and the container detached.
		Set3DAxisActive(false,Vector3.zero,true);
	}
	
	void Update()
	{
		#region Add key event to show different controls
		// R works only after a Set3DAxisActive call with bRotationAvailable true.
		if (s_bRotationAvailable && Input.GetKeyDown(KeyCode.R))
		{
			m_bRotationMode = !m_bRotationMode;
			m_k3DAxisRotateMesh.enabled = m_bRotationMode;
			m_kCubeRotationArrow.enabled = m_bRotationMode;
		}
		#endregion
		#region Update bone attached axis if bone is changed
		// Reattaches when the skeleton selection changes while bone-attached.
		if (s_bIsBoneAttached && s_strBoneAttachedName!=AEModelSkeleton.s_strCurrentSelectedBone)
		{
			s_strBoneAttachedName		=	AEModelSkeleton.s_strCurrentSelectedBone;
			SetAxisToSelectedBone();
		}
		#endregion

		#region Hide 3d squares in cinematic mode
		// Runs every frame and overrides the enabling done by the Set methods: a cinematic camera
		// hides every handle, otherwise visibility follows s_bIsActive.
		if (AECameraManager.SharedInstance.m_eCurrentCameraType == AECameraManager.ECameraType.E_CAMERA_CINEMATIC)
		{
			for (int i = 0; i < m_k3DAxisMeshes.Length; i++)
			{
				m_k3DAxisMeshes[i].enabled = false;
			}
			for (int i = 0; i < m_k3DAxisContainerMeshes.Length; i++)
			{
				m_k3DAxisContainerMeshes[i].enabled = false;
			}
		}
		else
		{
			for (int i = 0; i < m_k3DAxisMeshes.Length; i++)
			{
				m_k3DAxisMeshes[i].enabled = s_bIsActive;
			}
			for (int i = 0; i < m_k3DAxisContainerMeshes.Length; i++)
			{
				m_k3DAxisContainerMeshes[i].enabled = s_bIsActive;
			}
		}
		#endregion

		#region Update relation scale of axis
		// The camera relation scale both speeds up dragging and multiplies the handle size at the
		// end of Update.
		float fRelationScale			=	AECameraManager.SharedInstance.GetCameraRelationScale ();
		#endregion

		// Handle interaction is skipped while the pointer is over a GUI object; the else branch
		// also drops any grab and restores idle colors.
		if (AEGUIMouse.s_kCurrentMouseOverGUIObject==null)
		{
			if (AECameraManager.SharedInstance.m_kCurrentUsingCamera!=null)
			{
				// Ray length is the camera's far plane distance minus its near plane distance.
				float	fDistance		=	AECameraManager.SharedInstance.m_kCurrentUsingCamera.farClipPlane-AECameraManager.SharedInstance.m_kCurrentUsingCamera.nearClipPlane;
				Ray		kRay			=	AECameraManager.SharedInstance.m_kCurrentUsingCamera.ScreenPointToRay (Input.mousePosition);
				// No grab: restore idle colors, highlight the hovered handle, and grab it while
				// the left button is held. A hit on another collider in the layer leaves iIndex at
				// -1, so nothing is grabbed.
				if (s_i3DAxisBlocked == -1)
				{
					m_k3DAxisMeshes[0].material.color			=	m_kAxisColors[0];
					m_k3DAxisMeshes[1].material.color			=	m_kAxisColors[1];
					m_k3DAxisMeshes[2].material.color			=	m_kAxisColors[2];
					m_k3DAxisMeshes[3].material.color			=	m_kAxisColors[6];
					RaycastHit kHitInfo;
					if (Physics.Raycast(kRay, out kHitInfo, fDistance, c_iAE3DAxisLayer))
					{
						int iIndex					=	-1;
						if (kHitInfo.transform.name == "AxisX")
						{
							m_k3DAxisMeshes[0].material.color			=	m_kAxisColors[3];
							iIndex						=	0;
						}
						else if (kHitInfo.transform.name == "AxisY")
						{
							m_k3DAxisMeshes[1].material.color			=	m_kAxisColors[4];
							iIndex						=	1;
						}
						else if (kHitInfo.transform.name == "AxisZ")
						{
							m_k3DAxisMeshes[2].material.color			=	m_kAxisColors[5];
							iIndex						=	2;
						}
						else if (kHitInfo.transform.name == "Reset")
						{
							m_k3DAxisMeshes[3].material.color			=	m_kAxisColors[7];
							iIndex						=	3;
						}
						if (Input.GetMouseButton (0))
						{
							s_i3DAxisBlocked					=	iIndex;
						}
					}
				}
				else
				{
					m_kOffsetPosition					=	Vector3.zero;
					bool	bResetPosition				=	false;
					// Delta is mouse axis × 3 × relation scale × deltaTime × speed. Example: Mouse
					// X 0.5, relation scale 1, deltaTime 0.02 and model-related speed 2 give
					// 0.5*3*0.02*2 = 0.06; not model-related gives 0.03.
					float	fMouseAxisX					=	Input.GetAxis ("Mouse X")*(fRelationScale*3.0f);//Base offset scale=1.0
					float	fMouseAxisY					=	Input.GetAxis ("Mouse Y")*(fRelationScale*3.0f);//Base offset scale=1.0
					float	fSpeedPlus					=	c_fDefaultModelAroundOffset;
					if (!s_bIsModelRelated)
					{
						fSpeedPlus						*=	0.5f;
					}
					fMouseAxisX							*=	Time.deltaTime*fSpeedPlus;
					fMouseAxisY							*=	Time.deltaTime*fSpeedPlus;
					// X and Z both follow horizontal mouse movement and Y follows vertical; Reset
					// zeroes position or rotation depending on the mode.
					if (s_i3DAxisBlocked == 0)
					{
						m_kOffsetPosition.x				=	fMouseAxisX;
					}
					else if (s_i3DAxisBlocked == 2)
					{
						m_kOffsetPosition.z				=	fMouseAxisX;
					}
					else if (s_i3DAxisBlocked == 1)
					{
						m_kOffsetPosition.y				=	fMouseAxisY;
					}
					else if (s_i3DAxisBlocked == 3)
					{
						bResetPosition					=	true;
					}
					if (bResetPosition)
					{
						if (m_bRotationMode)
						{
							s_kGlobalRotation				=	Vector3.zero;
						}
						else
						{
							s_kGlobalPosition				=	Vector3.zero;
						}
						s_b3DAxisHasChanged				=	true;
					}
					else
					{
						if (m_bRotationMode)
						{
							s_kGlobalRotation += m_kOffsetPosition;
						}
						else
						{
							s_kGlobalPosition				+=	m_kOffsetPosition;
						}
						// The change flag rises only for a nonzero delta or a reset, so holding a
						// handle still marks no change.
						if (m_kOffsetPosition!=Vector3.zero)
						{
							s_b3DAxisHasChanged			=	true;
						}
					}
					// The grab ends on release, after this frame's delta has been applied.
					if (Input.GetMouseButtonUp(0))
					{
						s_i3DAxisBlocked				=	-1;
					}
				}
			}
		}
		else
		{
			s_i3DAxisBlocked					=	-1;
			m_k3DAxisMeshes[0].material.color			=	m_kAxisColors[0];
			m_k3DAxisMeshes[1].material.color			=	m_kAxisColors[1];
			m_k3DAxisMeshes[2].material.color			=	m_kAxisColors[2];
			m_k3DAxisMeshes[3].material.color			=	m_kAxisColors[6];
		}
		// Clamping runs every frame, including on values set from outside. Example: a position x
		// of 0.7 becomes 0.5, and a non-bone y of -0.2 becomes 0.
		if (m_bRotationMode)
		{
			if (s_kGlobalRotation.x < -0.5f)
			{
				s_kGlobalRotation.x = -0.5f;
			}
			if (s_kGlobalRotation.x >  0.5f)
			{
				s_kGlobalRotation.x =  0.5f;
			}
			if (s_kGlobalRotation.y < -0.5f)
			{
				s_kGlobalRotation.y = -0.5f;
			}
			if (s_kGlobalRotation.y >  0.5f)
			{
				s_kGlobalRotation.y =  0.5f;
			}
			if (s_kGlobalRotation.z < -0.5f)
			{
				s_kGlobalRotation.z = -0.5f;
			}
			if (s_kGlobalRotation.z >  0.5f)
			{
				s_kGlobalRotation.z =  0.5f;
			}
		}
		else
		{
			if (s_kGlobalPosition.x < -0.5f)
			{
				s_kGlobalPosition.x = -0.5f;
			}
			if (s_kGlobalPosition.x >  0.5f)
			{
				s_kGlobalPosition.x =  0.5f;
			}
			if (s_kGlobalPosition.z < -0.5f)
			{
				s_kGlobalPosition.z = -0.5f;
			}
			if (s_kGlobalPosition.z >  0.5f)
			{
				s_kGlobalPosition.z =  0.5f;
			}
			if (!s_bIsBoneAttached)
			{
				if (s_kGlobalPosition.y < 0.0f)
				{
					s_kGlobalPosition.y = 0.0f;
				}
				if (s_kGlobalPosition.y >  1.0f)
				{
					s_kGlobalPosition.y =  1.0f;
				}
			}
			else
			{
				if (s_kGlobalPosition.y < -0.5f)
				{
					s_kGlobalPosition.y = -0.5f;
				}
				if (s_kGlobalPosition.y >  0.5f)
				{
					s_kGlobalPosition.y =  0.5f;
				}
			}
		}

		//Base size of 3d axis
		if (!s_bIsBoneAttached)
		{
			// A non-bone y in [0, 1] is shifted by -0.5, so every component lands in [-0.5, 0.5];
			// a bone-attached y already has that range.
			s_k3DAxis.transform.localPosition = new Vector3(s_kGlobalPosition.x,s_kGlobalPosition.y-0.5f,s_kGlobalPosition.z);
		}
		else
		{
			s_k3DAxis.transform.localPosition = new Vector3(s_kGlobalPosition.x,s_kGlobalPosition.y,s_kGlobalPosition.z);
		}
		// Rotation is stored as fractions of a turn: 0.25 becomes 90 degrees on the rotation cube.
		m_kOffsetPosition				=	s_kGlobalRotation*360.0f;
		s_k3DAxis.m_kCubeRotation.transform.localRotation	=	Quaternion.Euler(m_kOffsetPosition);
		// The container takes the base scale and this transform its reciprocal: base (4,2,1) gives
		// (0.25,0.5,1). A bone-attached gizmo uses a fixed 0.75 instead.
		s_k3DAxis.m_k3DAxisContainer.localScale				=	s_k3DAxis.s_kBaseScale;
		if (!s_bIsBoneAttached)
		{
			s_k3DAxis.transform.localScale = new Vector3(1.0f/s_k3DAxis.s_kBaseScale.x,1.0f/s_k3DAxis.s_kBaseScale.y,1.0f/s_k3DAxis.s_kBaseScale.z)*1.0f;
		}
		else
		{
			s_k3DAxis.transform.localScale = Vector3.one*0.75f;
		}
		//Relation Scale
		m_k3DAxis.localScale		*=	fRelationScale;
	}
}
