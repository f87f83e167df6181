/*
 * AvatarFillWeapon animates a fill value on a weapon mesh material to follow the game scene's
 * avatar progress. Awake loads a shared material once, gives the child skinned mesh its own copy
 * with a texture animator, stores the mesh's X/Z bounds in the shader's _ObjectRect and finds the
 * game scene through the UI screen. Update then eases _FillValue toward the current progress with
 * a two-second cubic ease-out tween, restarting from the current tweened value whenever the
 * progress changes mid-fill.
 */
using UnityEngine;

public class AvatarFillWeapon : MonoBehaviour
{
	/// <summary>
	/// Static, so the resource is loaded once for all instances; each renderer receives its own
	/// Instantiate copy, so SetFloat on it affects only that weapon.
	/// </summary>
	private static Material	s_kWeaponFillMaterial = null;
	
	private readonly static string	c_strWeaponFillMaterialPath = "Scene/Avatar/Complements/Weapon/Materials/weapon_energy";
	
	/// <summary>
	/// Starts at opposite extremes so the first vertex sets both bounds; after the scan it holds
	/// (minX, width, minZ, depth). For example, x from -0.5 to 1.5 gives x = -0.5 and y = 2.0.
	/// </summary>
	private Vector4			m_kObjectRect = new Vector4(float.MaxValue, float.MinValue, float.MaxValue, float.MinValue);
	
	private SkinnedMeshRenderer		m_kRelatedSkinnedMesh = null;
	private Scene					m_kGameScene = null;
	
	private MathUtils.Tween			m_kTimeTween;
	
	private float m_fPreviousFillValue = float.MinValue;
	private float m_fTargetFillValue = float.MinValue;
	
	private bool		m_bFillingWeapon = false;
	private readonly float c_fFillTimeDefault = 2.0f;
	
	void Awake()
	{
		if(s_kWeaponFillMaterial == null)
		{
			s_kWeaponFillMaterial = Resources.Load(c_strWeaponFillMaterialPath) as Material;
		}
		
		if(s_kWeaponFillMaterial != null)
		{
			SkinnedMeshRenderer _skinnedMeshRenderer = transform.GetComponentInChildren<SkinnedMeshRenderer>();
			if(_skinnedMeshRenderer != null)
			{
				m_kRelatedSkinnedMesh = _skinnedMeshRenderer;
				
				_skinnedMeshRenderer.material = Instantiate(s_kWeaponFillMaterial) as Material;
				TextureAnimator _texAnim = _skinnedMeshRenderer.gameObject.AddComponent<TextureAnimator>();
				_texAnim.m_bDiffuseSpecific = true;
				
				_texAnim.m_fDiffuseSpeedH = 0.1f;
				_texAnim.m_fDiffuseSpeedV = -0.2f;
				
				Mesh _mesh = _skinnedMeshRenderer.sharedMesh;
				if(_mesh != null)
				{
					float _minX = float.MaxValue;
					float _maxX = float.MinValue;
					float _minZ = float.MaxValue;
					float _maxZ = float.MinValue;
					for(int _j = 0; _j < _mesh.vertexCount; _j++)
					{
						float _currentValueX = _mesh.vertices[_j].x;
						if(_currentValueX < _minX)
							_minX = _currentValueX;
						if(_currentValueX > _maxX)
							_maxX = _currentValueX;
						
						float _currentValueZ = _mesh.vertices[_j].z;
						if(_currentValueZ < _minZ)
							_minZ = _currentValueZ;
						if(_currentValueZ > _maxZ)
							_maxZ = _currentValueZ;
					}
					
					m_kObjectRect.x = _minX;
					m_kObjectRect.y = _maxX - _minX;
					m_kObjectRect.z = _minZ;
					m_kObjectRect.w = _maxZ - _minZ;
					
					_skinnedMeshRenderer.material.SetVector("_ObjectRect", m_kObjectRect);
				}
			}
		}
		
		m_fPreviousFillValue = 0.0f;
		m_fTargetFillValue = float.MinValue;
		
		if(ScreenManager.Instance.exists("UI"))
		{
			GameObject _uiScreenGO = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			ScreenUI _uiScreen = _uiScreenGO.GetComponent<ScreenUI>();
			if(_uiScreen != null)
			{
				m_kGameScene = _uiScreen.GameScene;
			}
		}

		if(m_kRelatedSkinnedMesh != null)
		{
			// The fill starts empty whenever the mesh was found.
			m_kRelatedSkinnedMesh.material.SetFloat("_FillValue", 0.0f);
		}
		
		m_bFillingWeapon = false;
	}
	
	void Update()
	{
		if(m_kGameScene != null && m_kRelatedSkinnedMesh != null)
		{
			// While a fill is running and progress has moved, a new tween starts from the value
			// shown now, so the fill does not jump.
			if(m_bFillingWeapon && m_fTargetFillValue != m_kGameScene.getAvatarProgress())
			{
				m_fPreviousFillValue = m_kTimeTween.Get();
				m_fTargetFillValue = m_kGameScene.getAvatarProgress();
				m_kTimeTween = MathUtils.GetTween(m_fPreviousFillValue, m_fTargetFillValue, c_fFillTimeDefault, false, IEaseFunction.eType.E_CUBIC_OUT); 
			}
			
			// When idle, a tween starts only if progress differs from the last settled value; for
			// example, going from 0 to 0.4 tweens 0 to 0.4 over 2 seconds.
			if(!m_bFillingWeapon && m_fPreviousFillValue != m_kGameScene.getAvatarProgress())
			{
				m_fTargetFillValue = m_kGameScene.getAvatarProgress();
				m_kTimeTween = MathUtils.GetTween(m_fPreviousFillValue, m_fTargetFillValue, c_fFillTimeDefault, false, IEaseFunction.eType.E_CUBIC_OUT); 
				
				m_bFillingWeapon = true;
			}
			
			if(m_bFillingWeapon)
			{
				m_kTimeTween.Update();
				m_kRelatedSkinnedMesh.material.SetFloat("_FillValue", m_kTimeTween.Get());
				// When the tween finishes, the settled value becomes the current progress, so the
				// idle check stays quiet until progress changes again.
				if(m_kTimeTween.IsFinished())
				{
					m_bFillingWeapon = false;
					m_fPreviousFillValue = m_kGameScene.getAvatarProgress();
				}
			}			
		}
	}
}
