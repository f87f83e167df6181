/*
 * Drapes a shadow mesh over the ground beneath a model and sizes it from the model's data. Awake
 * takes the child mesh, copies its vertices and asks for ten updates. Update spends that count at
 * one ForceMeshUpdate per frame. Each pass raycasts every vertex down to the ground layer and
 * stores the hit height in the shared vertex array. It then restores the default local offset,
 * rotation and scale, with the scale widened by the model's shadow scales.
 */
using UnityEngine;

public class GroundShadowModifier : MonoBehaviour
{
	AEEventsController	m_kEventsController = null;
	GameObject			m_kModelGO = null;
	GameObject			m_kModelMeshGO = null;
	
	Mesh				m_kShadowMesh = null;
	
	Vector3				m_kDefaultOffset;
	Quaternion			m_kDefaultRotation;
	Vector3				m_kDefaultScale;
	
	Vector4				m_kNewPosition = new Vector3();
	
	int					m_bMeshUpdateNeeded = 0;

	MeshRenderer		m_kMeshRenderer;

	Vector3				m_kAttachedRootOffset;
	bool				m_bIsAttachedToRoot;
	Transform			m_kRootNode;

	RenderTexture		m_kRenderTexture = null;

	const int			c_iDefaultShadowFrameSkip = 2;
	const float			c_fDefaultShadowTextureScale = 3.0f;

	int					m_iShadowFrameSkip = 0;

	Vector3[]			m_kMeshVertices;

	bool				m_bIsActive = true;

	public void SetMeshUpdateNeeded()
	{
		// This assigns rather than adds, so repeated calls reset the budget to ten frames of
		// ForceMeshUpdate instead of stacking it.
		m_bMeshUpdateNeeded = 10;
	}

	public void SetActive(bool bActive)
	{
		m_bIsActive = bActive;

		if (m_kMeshRenderer != null)
		{
			m_kMeshRenderer.enabled = m_bIsActive;
		}
	}

	public void SetIsAttachedToRoot(Transform kRootNode)
	{
		m_bIsAttachedToRoot = true;
		m_kRootNode = kRootNode;
	}

	void ForceMeshUpdate()
	{
		// The controller is looked up on the grandparent only until one is found. Without one the
		// pass does nothing, but Update still spends the frame.
		if (m_kEventsController == false)
		{
			if (transform.parent && transform.parent.parent)
			{
				m_kEventsController = transform.parent.parent.GetComponent<AEEventsController>();
			}
		}
		
		if (m_kEventsController)
		{
			// At y 200 or above the pass is skipped and the counter is raised, which cancels the
			// decrement in Update so the update retries every frame.
			if (transform.position.y < 200)
            {
				float fComponentHeight = 0;
				float fShadowXScale = 1;
				float fShadowZScale = 1;
				
				if (m_kEventsController && m_kEventsController.m_kActionsData != null)
				{
					// Example: a default height of half MAX_CREATURE_HEIGHT gives 0.5, so
					// _HeightAlpha becomes 0.2 and both shadow scales grow by 0.5.
					fComponentHeight = m_kEventsController.m_kActionsData.m_fModelDefaultHeight / GlobalConstants.MAX_CREATURE_HEIGHT;
					
					if (fComponentHeight < 0.0f)
					{
						fComponentHeight = 0.0f;
					}
					
					fShadowXScale = m_kEventsController.m_kActionsData.m_fModelShadowXScale + fComponentHeight;
					fShadowZScale = m_kEventsController.m_kActionsData.m_fModelShadowZScale + fComponentHeight;
				}
				
				if (m_kMeshRenderer)
				{
					m_kMeshRenderer.material.SetFloat("_HeightAlpha", fComponentHeight * 0.4f);
				}
				
				for (int i = 0; i < m_kMeshVertices.Length; i++)
				{
					Vector3 meshComponentPos = Vector3.zero;
					meshComponentPos = transform.rotation * m_kMeshVertices[i];

					// Builds the world point above the vertex from the current transform, which
					// needs a parent. The ray starts 500 units higher and reaches 3000, so ground
					// down to about 2500 below the shadow is found.
					m_kNewPosition.x = transform.position.x + meshComponentPos.x * transform.localScale.x * transform.parent.lossyScale.x;
					m_kNewPosition.y = transform.position.y + meshComponentPos.y;
					m_kNewPosition.z = transform.position.z + meshComponentPos.z * transform.localScale.z * transform.parent.lossyScale.z;
					m_kNewPosition.y += 500;

					Ray kDirectionRay = new Ray(m_kNewPosition, Vector3.down);
				
					RaycastHit kDirectionRayHit;
					
					if (Physics.Raycast(kDirectionRay, out kDirectionRayHit, 3000, GlobalConstants.LAYER_GROUND_COLLIDER))
					{
						Vector3 pointGround = kDirectionRay.GetPoint(kDirectionRayHit.distance);

						// Converts the hit back to the mesh's local height and adds 0.05 to lift
						// the shadow off the ground. Example: ground 1 unit above with a lossy y
						// scale of 2 gives 0.55. A vertex whose ray misses keeps its previous
						// height.
						m_kMeshVertices[i].y = (pointGround.y-transform.position.y)*(1.0f/transform.lossyScale.y) + 0.05f;
					}
				}

				m_kShadowMesh.vertices = m_kMeshVertices;
				m_kShadowMesh.RecalculateBounds();

				m_kNewPosition = m_kDefaultScale;
				m_kNewPosition.x *= fShadowXScale;
				m_kNewPosition.y = 1.0f;
				m_kNewPosition.z *= fShadowZScale;

				transform.localPosition = m_kDefaultOffset;
				transform.localRotation = m_kDefaultRotation;
				transform.localScale = m_kNewPosition;
			}
			else
			{
				m_bMeshUpdateNeeded++;
			}
		}
	}
	
	public void  SetDefaultOffsetAndScale(Vector3 kOffset, Vector3 kScale)
	{
		// Requires a parent, which becomes the model. The object carrying the Animation found
		// under it supplies the default rotation; if none is found, the rotation is left as it
		// was.
		m_kModelGO = transform.parent.gameObject;
		
		if (m_kModelGO != null)
		{
			// Storing Default Data
		}
		
		Animation kModelAnimation = m_kModelGO.GetComponentInChildren<Animation>();
		
		if (kModelAnimation != null)
		{
			m_kModelMeshGO = kModelAnimation.transform.gameObject;
		}
		
		m_kDefaultOffset = kOffset;
		
		if (m_kModelMeshGO != null)
		{
			m_kDefaultRotation = m_kModelMeshGO.transform.rotation;
		}
		
		m_kDefaultScale.x = kScale.x;
		m_kDefaultScale.y = 1.0f;
		m_kDefaultScale.z = kScale.z;
		
		SetMeshUpdateNeeded();


		UpdateCameraShadow();
	}

	public void UpdateCameraShadow() {
	}

	void OnDestroy()
	{
		if (QualitySettingsManager.GetInstance() != null)
		{
			QualitySettingsManager.SharedInstance.UnRegistryGroundShadowModifier(this);
		}

		// Clears the shared light reference so that the next Update on any instance looks it up
		// again.
		s_kMainSceneDirectionalLight = null;
	}

	void Awake ()
    {
		m_kAttachedRootOffset = new Vector3();

		m_kShadowMesh = transform.GetComponentInChildren<MeshFilter> ().mesh;
		m_kMeshVertices = m_kShadowMesh.vertices;
		m_kMeshRenderer = transform.GetComponentInChildren<MeshRenderer>();

		m_kDefaultOffset = Vector3.zero;
		m_kDefaultScale = new Vector3(10, 1, 10);

		SetMeshUpdateNeeded();

		// Self-Registry of the Ground Shadow to the QualitySettings Manager
		QualitySettingsManager.SharedInstance.RegistryGroundShadowModifier(this);
	}

	void Update ()
    {
        if (s_kMainSceneDirectionalLight == null)
        {
            s_kMainSceneDirectionalLight = GameObject.Find("Arena/Light_ambient");
        }

		if (m_bMeshUpdateNeeded > 0)
		{
			ForceMeshUpdate();
			
			m_bMeshUpdateNeeded--;
		}

		if (m_bIsAttachedToRoot)
		{
			// Keeps the local x and y but takes z from the root's local z times its lossy z scale,
			// so the shadow follows the root along that axis.
			m_kAttachedRootOffset.x = transform.localPosition.x;
			m_kAttachedRootOffset.y = transform.localPosition.y;
			m_kAttachedRootOffset.z = m_kRootNode.localPosition.z*m_kRootNode.lossyScale.z;

			transform.localPosition = m_kAttachedRootOffset;
		}
	}

	static GameObject s_kMainSceneDirectionalLight = null;
}
