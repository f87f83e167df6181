/*
 * Renders a top-down shadow of registered objects into a texture and lays that texture on a ground
 * mesh that follows the terrain. ComputeShadowMesh collects each object's skinned renderers and
 * materials and centres and sizes the camera and ground mesh over the group. It then drapes the
 * mesh vertices onto ground colliders by raycasting and creates a fresh render texture for the
 * child MeshRenderer. Each Update swaps the models to shadow materials and the shadow layer,
 * renders the camera by hand, then puts back their materials and layers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
///This Component adds a shadow blob under the gameObjects added with AddGameObjectToRender function.
/// </summary>
public class GroundShadowModifierHighQuality : MonoBehaviour
{
	/// <summary>
	/// Like the filter and renderer below, this is the first such component found on this object or
	/// its children in Awake.
	/// </summary>
	private Camera m_kShadowCamera;
	private MeshFilter m_kShadowMeshFilter;
	private MeshRenderer m_kMeshRenderer;
	private RenderTexture m_kRenderTexture;
	public List<GameObject> m_ObjectsToRender = new List<GameObject>();
	/// <summary>
	/// Built from m_ObjectsToRender only when ComputeShadowMesh runs, so objects added later take
	/// no part in the shadow until it runs again.
	/// </summary>
	private List<TModelToRenderInfo> m_ModelsToRender = new List<TModelToRenderInfo>();		//<Object reference, shader layer, shader layer ID, subtransforms of the object>
	private Vector3 m_kNewPosition = Vector3.zero;
	
	
	/// <summary>
	/// ComputeShadowMesh flips this flag. When the flag was off, the call turns it on and Update
	/// runs it again 30 frames later, and that second run turns it off. A call made while the flag
	/// is on turns it off and cancels the pending run.
	/// </summary>
	private bool firstTime = false;
	private int framesToCompute = 0;
	
	void Awake()
	{		
		m_kShadowMeshFilter = transform.GetComponentInChildren<MeshFilter>();
		m_kShadowCamera = transform.GetComponentInChildren<Camera>();
		m_kMeshRenderer = transform.GetComponentInChildren<MeshRenderer>();
	}
	
	void OnApplicationPause( bool pauseStatus )
	{
		if( enabled )
		{
			ComputeShadowMesh();
		}
	}
	
	public void AddGameObjectToRender( GameObject go )
	{
		if( !m_ObjectsToRender.Contains( go ) )
		{
			m_ObjectsToRender.Add(go);
		}
	}
	
	
	public void RemoveGameObjectToRender( GameObject go )
	{
		m_ObjectsToRender.Remove( go );
	}
	
	public void ClearObjectsToRender( )
	{
		m_ObjectsToRender.Clear();
	}
	
	/// <summary>
	/// Needs Awake to have found the camera and mesh filter, and every registered object must have
	/// a BoxCollider on itself.
	/// </summary>
	public void ComputeShadowMesh(  )
	{
		firstTime = !firstTime;
		framesToCompute = 30;
		
		m_ModelsToRender.Clear();
		List<BoxCollider> objectColliders = new List<BoxCollider>();

		Vector3 shadowBoxCenter = Vector3.zero;
		Material shadowMaterial = Resources.Load<Material>("Scene/Decorations/GroundShadows/Materials/GroundShadowsRenderer");
		for( int i=0; i<m_ObjectsToRender.Count; ++i )
		{
			GameObject kGameObject = m_ObjectsToRender[i];
			TModelToRenderInfo kModelInfo = new TModelToRenderInfo();
			Vector4 kShadowData = Vector4.zero;
			// x and z stay zero here, and Update refills this vector each frame.
			kShadowData.y = kGameObject.GetComponent<BoxCollider>().bounds.center.y;
			kShadowData.w = kGameObject.GetComponent<BoxCollider>().bounds.size.y;
			kModelInfo.iLayerID = kGameObject.layer;
			kModelInfo.strLayer = LayerMask.LayerToName(kGameObject.layer);
			kModelInfo.kGameObject = kGameObject;
			kModelInfo.kMeshRenderersArr = kGameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
			kModelInfo.kSubTransformsCache = new Transform[kModelInfo.kMeshRenderersArr.Length];
			kModelInfo.kUsedMaterials = new Material[kModelInfo.kMeshRenderersArr.Length];
			kModelInfo.kShadowMaterials = new Material[kModelInfo.kMeshRenderersArr.Length];
			for(int j = 0; j < kModelInfo.kMeshRenderersArr.Length; ++j)
			{
				kModelInfo.kSubTransformsCache[j] = kModelInfo.kMeshRenderersArr[j].transform;
				kModelInfo.kUsedMaterials[j] = kModelInfo.kMeshRenderersArr[j].material;
				
				// Each skinned renderer gets its own copy of the shadow material, so the
				// per-object _ShadowInfo values don't overwrite each other.
				kModelInfo.kShadowMaterials[j] = Object.Instantiate( shadowMaterial ) as Material;
				kModelInfo.kShadowMaterials[j].SetVector( "_ShadowInfo", kShadowData );
			}
			
			m_ModelsToRender.Add(kModelInfo);
			
			// The search includes the object itself, so this is its own collider when it has one.
			// Its position adds to the running sum that is averaged into the group centre.
			BoxCollider boxCol = kModelInfo.kGameObject.GetComponentInChildren<BoxCollider>();
			shadowBoxCenter += boxCol.transform.position;
			objectColliders.Add(boxCol);
			
			
			//Set the shadow layer
			UIUtils.setLayer( kGameObject, GlobalConstants.LAYER_GROUND_SHADOW, null, GlobalConstants.LAYER_GROUND_SHADOW_ID, true );
		}
		
		float m = 0.0f;
		float newMaxDist = 0.0f;
		if( m_ObjectsToRender.Count > 0 )
		{
			shadowBoxCenter /= (float)m_ObjectsToRender.Count;
	
			for(int i = 0; i < objectColliders.Count; ++i)
			{
				BoxCollider boxCol = objectColliders[i];
				
				// The view radius is the largest distance from the centre to a collider's bounds
				// plus that collider's diagonal. For example, a nearest-bounds distance of 2 with
				// a size of (1,2,2) gives 2+3=5.
				newMaxDist = Mathf.Max( Mathf.Sqrt(boxCol.bounds.SqrDistance(shadowBoxCenter)) + boxCol.size.magnitude, newMaxDist);
				
			}
		
			GameObject o = GameObject.Find( "Arena/Light_ambient" );
			Vector3 lightDir = Vector3.zero;
			if( o != null )
			{
				lightDir = o.transform.forward;
			}
			else
			{
				// Fallback direction (1,-1,1), which points down and diagonally.
				lightDir = Vector3.one;
				lightDir.y *= -1;
			}
			
			transform.position = shadowBoxCenter;
			
			m_kShadowCamera.transform.forward = lightDir;
			// Puts the camera 7 units back along the light direction, in the parent's local space.
			m_kShadowCamera.transform.localPosition = -7 * m_kShadowCamera.transform.forward;
			m_kShadowCamera.orthographicSize = newMaxDist;
			
			// Turns the ground mesh only about the vertical axis, so its long z side lines up with
			// where the light falls.
			m_kShadowMeshFilter.gameObject.transform.rotation = Quaternion.Euler( 0, m_kShadowCamera.transform.rotation.eulerAngles.y, 0 );

			Vector3 scale = Vector3.one;
			scale.x = 2 * m_kShadowCamera.orthographicSize;
			//si el vector de luz es vertical el objeto ser?infinitamente grande en z y no se ve nada ahi va esta chapucilla para compensar errores de punto flotante:
			if( Mathf.Abs( lightDir.y ) > 0.001 )
			{
				// The light's footprint on the ground grows by |dir|/|dir.y|. With the fallback
				// (1,-1,1) that is √3/1, so z is about 1.73 times x. With a unit forward vector of
				// y=-0.5, z is twice x.
				scale.z = scale.x * lightDir.magnitude / Mathf.Abs( lightDir.y );
			}
			m_kShadowMeshFilter.gameObject.transform.localScale = scale;
		}
		// Reading mesh rather than sharedMesh gives this object its own mesh copy, so the draping
		// leaves other users of the asset unchanged.
		Vector3[] vertices = m_kShadowMeshFilter.mesh.vertices;


		for(int i=0; i<vertices.Length; i++)
		{
			Vector3 scaledVertices = vertices[i];
			// Turns each local vertex into a world offset by scaling and rotating it. The offset
			// is taken from the root's position, not from the mesh object's own local position.
			scaledVertices.x = scaledVertices.x * m_kShadowMeshFilter.gameObject.transform.localScale.x;
			scaledVertices.y = scaledVertices.y * m_kShadowMeshFilter.gameObject.transform.localScale.y;
			scaledVertices.z = scaledVertices.z * m_kShadowMeshFilter.gameObject.transform.localScale.z;
			
			scaledVertices = m_kShadowMeshFilter.gameObject.transform.rotation * scaledVertices;
			
			m_kNewPosition.x = transform.position.x + scaledVertices.x;
			m_kNewPosition.y = transform.position.y + scaledVertices.y;
			m_kNewPosition.z = transform.position.z + scaledVertices.z;
			
			//Lanzar rayos para deformar
 			m_kNewPosition.y += 1000;
			// Starts 1000 units up and casts 2000 down, so ground up to 1000 units below the
			// vertex is found.
			Ray ray = new Ray(m_kNewPosition, 4 * Vector3.down);
			RaycastHit hit;
			
			if(Physics.Raycast(ray, out hit, 2000, GlobalConstants.LAYER_GROUND_COLLIDER))
			{
				Vector3 hitPoint = ray.GetPoint(hit.distance);
				Debug.DrawLine(ray.origin, hitPoint, Color.green, 0.5f);
				// Turns the hit height back into the root's local scale and lifts it 0.05 so it
				// sits above the ground. Vertices with no hit keep their old height.
				vertices[i].y = ((hitPoint.y - transform.position.y)* 1/transform.lossyScale.y) + 0.05f;
			}

			
		}
		m_kShadowMeshFilter.mesh.vertices = vertices;
		// Needed after moving vertices so culling uses the draped shape.
		m_kShadowMeshFilter.mesh.RecalculateBounds();
		
		// A new texture is made on every call and the previous one is released first.
		if( m_kRenderTexture != null )
		{
			// Detached before release so the camera never holds a destroyed target.
			m_kShadowCamera.targetTexture = null;
			m_kRenderTexture.Release();
			Destroy( m_kRenderTexture );
		}
		m_kRenderTexture = new RenderTexture( 1024, 1024, 8);
		m_kRenderTexture.autoGenerateMips = false;
		// Two half-float channels.
		m_kRenderTexture.format = RenderTextureFormat.RGHalf;
		m_kRenderTexture.antiAliasing = 1;
		m_kRenderTexture.filterMode = FilterMode.Bilinear;
		
		m_kShadowCamera.targetTexture = m_kRenderTexture;
		if (m_kMeshRenderer)
		{
			m_kMeshRenderer.material.SetFloat("_HeightAlpha" , m*0.4f);
			
			m_kMeshRenderer.material.SetFloat("_TextureW" , 1.0f);
			m_kMeshRenderer.material.SetFloat("_TextureH" , 1.0f);
			m_kMeshRenderer.material.SetTexture("_MainTex", m_kRenderTexture );
			
		}
	}
	
	void Update()
	{
		if(firstTime)
		{
			// Counts down the 30 frames set by ComputeShadowMesh, which then runs once more and
			// clears the flag.
			framesToCompute--;
			if(framesToCompute <= 0)
				ComputeShadowMesh();
		}
		
		//Intercambiar por el shader de GroundShadow en cada mesh renderer
		for( int i=m_ModelsToRender.Count-1; i >= 0; --i )
		{
			TModelToRenderInfo kModelInfo = m_ModelsToRender[i];
			if( kModelInfo.kGameObject == null )
			{
				//El objeto ya no existe por que se destruyó la escena por ejemplo.
				m_ObjectsToRender.Remove(kModelInfo.kGameObject);
				m_ModelsToRender.Remove(kModelInfo);
				continue;
			}
			//actualizar shadow data
			Vector4 kShadowData = m_kShadowMeshFilter.gameObject.transform.position;
			kShadowData.y = kModelInfo.kGameObject.GetComponent<BoxCollider>().bounds.center.y;
			kShadowData.w = kModelInfo.kGameObject.GetComponent<BoxCollider>().bounds.size.y;
			
			for(int j=0; j < kModelInfo.kMeshRenderersArr.Length; ++j)
			{
				SkinnedMeshRenderer kMeshRenderer = kModelInfo.kMeshRenderersArr[j];
				// The shadow material copy and shadow layer must be set before Render so the
				// manual render draws the shadow form.
				kMeshRenderer.material = kModelInfo.kShadowMaterials[j];
				kMeshRenderer.material.SetVector( "_ShadowInfo", kShadowData );
			}
			
			//Set the shadow layer
			UIUtils.setLayer( kModelInfo.kGameObject, GlobalConstants.LAYER_GROUND_SHADOW, kModelInfo.kSubTransformsCache, GlobalConstants.LAYER_GROUND_SHADOW_ID, true );
		}
		
		//Render
		m_kShadowCamera.Render();
		//Intercambiar los materiales a los materiales originales
		for(int i=0; i<m_ModelsToRender.Count; ++i)
		{
			// Put back right after rendering, so the rest of the frame sees the original materials
			// and layers.
			TModelToRenderInfo kModelInfo = m_ModelsToRender[i];
			for(int j=0; j < kModelInfo.kMeshRenderersArr.Length; ++j)
			{
				SkinnedMeshRenderer kMeshRenderer = kModelInfo.kMeshRenderersArr[j];
				kMeshRenderer.material = kModelInfo.kUsedMaterials[j];
			}
			
			//Put everiting in his previous layer
			UIUtils.setLayer( kModelInfo.kGameObject, kModelInfo.strLayer, kModelInfo.kSubTransformsCache, kModelInfo.iLayerID, true );
		}
		
	}
	
	
	/// <summary>
	/// Holds one registered object with parallel arrays indexed by renderer, keeping its transform,
	/// original material and shadow material together, plus the layer to restore.
	/// </summary>
	private struct TModelToRenderInfo
	{
		public string strLayer;
		public int iLayerID;
		public GameObject kGameObject;
		public SkinnedMeshRenderer[] kMeshRenderersArr;
		public Transform[] kSubTransformsCache;
		public Material[] kUsedMaterials;
		public Material[] kShadowMaterials;
	}
}
