/*
 * Applies per-state brightness, contrast, saturation, tint, blur and stencil treatments to the UI
 * graphics under a GameObject by swapping their materials and shaders and writing shader
 * properties. A hierarchy walk collects the Image, RawImage and Text components a modifier owns. A
 * state change picks a material for each and records which materials need values, and
 * RefreshVisualsInternal later writes them. Static registries shared by all instances rank
 * modifiers by hierarchy position, so only the highest blur group may use the blur shader and each
 * stencil modifier gets its own reference. Most work is flagged and done in Update, and material
 * work runs only in play mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Awake, Update and OnDestroy also run in the editor, but the material and visual work below
/// returns early unless Application.isPlaying, so in edit mode these calls mostly maintain the
/// static registries and the Animator.
/// </summary>
[ExecuteInEditMode]
public class UIImageModifier : MonoBehaviour
{
	/// <summary>
	/// The integer value of each state indexes m_kImageStateConfigs, so this order must match the
	/// serialized config array; Awake sizes its default array from the number of names here.
	/// </summary>
	public enum EImageState
	{
		E_IMAGE_DISABLED,
		E_IMAGE_SELECTED,
		E_IMAGE_BLUR,
		E_IMAGE_NORMAL,
		E_IMAGE_STENCIL
	}

	/// <summary>
	/// Settings for one state. The constructor's brightness, contrast and saturation of 1 produce
	/// the identity colour matrix in RefreshVisualsInternal.
	/// </summary>
	[System.Serializable]
	public class ImageStateConfig
	{
		public float m_fBrightness;
		public float m_fContrast;
		public float m_fSaturation;
		public Color m_kTintColor;
		public float m_fBlurSize;

		public ImageStateConfig()
		{
			m_fBrightness = 1.0f;
			m_fContrast = 1.0f;
			m_fSaturation = 1.0f;
			m_fBlurSize = 0;
			m_kTintColor = Color.black;
		}
	}

	/// <summary>
	/// Opaque black serves as the neutral tint. Awake and the animator reset assign it, and an
	/// animated tint equal to it ends the tint override.
	/// </summary>
	private static readonly Color s_kDefaultBlackColor = new Color(0f, 0f, 0f, 1f);
	/// <summary>
	/// RefreshVisuals sets the countdown to this value, so RefreshVisualsInternal runs on this many
	/// consecutive Update calls.
	/// </summary>
	private static readonly int MIN_REFRESH_UPDATES = 2;

	/// <summary>
	/// Blur-state modifiers grouped by the hierarchy key built in CheckAdditionBlurEffect. Only the
	/// group with the largest key gets m_bCanUseBlurEffect set true.
	/// </summary>
	private static Dictionary<int, List<UIImageModifier>> s_kBlurImageModifiers;
	private static Shader s_kImageModifier = null;
	private static Shader s_kImageModifierCanvas3D = null;
	private static Shader s_kImageBlur = null;
	/// <summary>
	/// Key of the group currently allowed to blur. 0 means none, since every real key includes a
	/// depth of at least 3.
	/// </summary>
	private static int s_iBlurImageModifierCurrentlyUsed = 0;
	/// <summary>
	/// Set when the state becomes blur. Update registers the modifier in s_kBlurImageModifiers on
	/// its next run and then clears the flag.
	/// </summary>
	private bool m_bCheckAdditionBlurEffect;
	/// <summary>
	/// Whether this instance may use the blur shader. It is written by the ranking in
	/// CheckAndSetBiggestBlurEffects and by the quality check in Awake.
	/// </summary>
	private bool m_bCanUseBlurEffect;
	/// <summary>
	/// Stencil-state modifiers grouped by the same hierarchy key; CheckAndReorderStencils numbers
	/// them in key order.
	/// </summary>
	private static Dictionary<int, List<UIImageModifier>> s_kStencilImageModifiers;
	private static Material s_kDefaultUIMaterial = null;
	/// <summary>
	/// Last stencil reference handled by ProcessStencilValue. The int.MaxValue start makes the
	/// first call always apply.
	/// </summary>
	private int m_bStencilProcessed = int.MaxValue;
	private int m_iStencilMainValue;
	private int m_iStencilChildValue;
	/// <summary>
	/// State pushed by a parent's recursive SetState; ProcessImageMaterials chooses between it and
	/// m_eImageState.
	/// </summary>
	private UIImageModifier.EImageState m_eSecondaryImageState;
	/// <summary>
	/// Graphics owned by this modifier, filled by RefreshImageResources and AddToImageResources.
	/// Every use of this list and m_kListOfImagesTemp happens under m_kListOfImagesMutex.
	/// </summary>
	private List<MaskableGraphic> m_kListOfImages;
	private Material m_kNormalStencilMainMaterial;
	private Material m_kNormalStencilChildMaterial;
	/// <summary>
	/// Created once from the default UI material and shared by all of this modifier's graphics in
	/// non-normal, transitioning or animated states, so values written to it reach all of them at
	/// once.
	/// </summary>
	private Material m_kClonedMaterial;
	/// <summary>
	/// Set when ProcessStencilValue changes the stencil values; Update reprocesses materials and
	/// clears it.
	/// </summary>
	private bool m_bNeedToProcessMaterials;
	private ImageStateConfig m_kCurrentImageStateConfig;
	/// <summary>
	/// Countdown of Update calls that still have to run RefreshVisualsInternal.
	/// </summary>
	private int m_bNeedToRefreshVisuals;

	/// <summary>
	/// Materials whose values RefreshVisualsInternal writes, each mapped to whether it is a stencil
	/// main material. A full ProcessImageMaterialsInternal pass clears it, while partial passes
	/// only add to it.
	/// </summary>
	private Dictionary<Material, bool> m_kToUpdateMaterials = new Dictionary<Material, bool>();
	/// <summary>
	/// Scratch lists for keys to delete after enumerating a registry, because removing from a
	/// Dictionary inside its own foreach throws.
	/// </summary>
	private List<int> m_kToRemoveBlurKeys = new List<int>();
	private List<int> m_kToRemoveStencilKeys = new List<int>();

	/// <summary>
	/// Transition progress from 0 to 1, used as the interpolation factor in init + diff * delta.
	/// </summary>
	private float m_fProgressiveStateDelta;
	private bool m_bIsDoingProgressiveState;
	/// <summary>
	/// Created only for timed transitions. Update reads it each frame and drops it once its delta
	/// reaches 1.
	/// </summary>
	private DeltaTimer m_kProgressiveStateTimer;

	[HideInInspector]
	[SerializeField]
	protected EImageState m_eImageState = EImageState.E_IMAGE_NORMAL;
	/// <summary>
	/// Target state of the running transition.
	/// </summary>
	private UIImageModifier.EImageState m_eImageStateProgressive = EImageState.E_IMAGE_NORMAL;
	[HideInInspector]
	[SerializeField]
	private ImageStateConfig[] m_kImageStateConfigs;
	/// <summary>
	/// Scratch list for hierarchy searches. While it is non-empty, ProcessImageMaterials handles
	/// only these graphics, as a partial pass.
	/// </summary>
	private List<MaskableGraphic> m_kListOfImagesTemp = new List<MaskableGraphic>();
	/// <summary>
	/// Each collected button's interactable value as first seen, so leaving the disabled state
	/// re-enables only buttons that were interactable.
	/// </summary>
	private Dictionary<Button, bool> m_kInteractableButtonsState = new Dictionary<Button, bool>();
	/// <summary>
	/// Lock object taken around every use of the two image lists.
	/// </summary>
	private Object m_kListOfImagesMutex = new Object();

	[HideInInspector]
	[SerializeField]
	public RuntimeAnimatorController m_kAnimator;
	/// <summary>
	/// True when ChangeAnimator added the Animator itself, so that OnDestroy may remove it in edit
	/// mode.
	/// </summary>
	private bool m_bAnimatorSet;
	private Animator m_kAnimatorComponent;
	private CanvasGroup m_kParentCanvasGroup;
	/// <summary>
	/// Last parent CanvasGroup alpha the animator logic reacted to. Starting at 0 makes the first
	/// alpha of 1 trigger a reset.
	/// </summary>
	private float m_fPreviousParentCanvasGroupAlpha = 0;

	/// <summary>
	/// Public values polled by Update. A change against the matching m_Previous copy turns on an
	/// m_bUpdateAnimated flag, which overrides the state config in RefreshVisualsInternal until the
	/// value is back to neutral (1, or opaque black for the tint).
	/// </summary>
	public Color m_AnimatedTint;
	public float m_AnimatedBrightness;
	public float m_AnimatedContrast;
	public float m_AnimatedSaturation;

	private Color m_PreviousAnimatedTint;
	private float m_PreviousAnimatedBrightness;
	private float m_PreviousAnimatedContrast;
	private float m_PreviousAnimatedSaturation;

	/// <summary>
	/// Override flags. Any of them also makes a normal-state graphic use the cloned material, so
	/// the override has somewhere to be written.
	/// </summary>
	private bool m_bUpdateAnimatedB;
	private bool m_bUpdateAnimatedC;
	private bool m_bUpdateAnimatedS;
	private bool m_bUpdateAnimatedTint;

	/// <summary>
	/// Makes RefreshImageResources collect graphics only once unless forced.
	/// </summary>
	private bool m_bFirstTime = true;

	/// <summary>
	/// Start values, deltas to the target and last interpolated values of a transition. The Current
	/// values let a new transition begin where the previous one stopped.
	/// </summary>
	private class ProgressiveConfig
	{
		public float m_fBrightnessInit;
		public float m_fContrastInit;
		public float m_fSaturationInit;
		public Color m_kTintColorInit;
		public float m_fBlurSizeInit;
		public float m_fBrightnessDiff;
		public float m_fContrastDiff;
		public float m_fSaturationDiff;
		public Color m_kTintColorDiff;
		public float m_fBlurSizeDiff;
		public float m_fBrightnessCurrent;
		public float m_fContrastCurrent;
		public float m_fSaturationCurrent;
		public Color m_kTintColorCurrent;
		public float m_fBlurSizeCurrent;
	}

	/// <summary>
	/// Reused for every transition rather than allocated per call.
	/// </summary>
	private ProgressiveConfig m_kCachedProgressiveState = new ProgressiveConfig();

	/// <summary>
	/// Finds the object named by the second path segment with GameObject.Find and its child named
	/// by the third segment, and returns their sibling indices with the segment count as depth.
	/// Returns false when the path has fewer than three segments or either object is missing,
	/// leaving the unresolved outputs at -1.
	/// </summary>
	private bool GetUIGOInfo(GameObject pGO, out int iBaseGOSibling, out int iUIBaseGOSibling, out int iDepth)
	{
		string sGOPath = CaletyUtils.GetGameObjectPath(pGO);
		iBaseGOSibling = -1;
		iUIBaseGOSibling = -1;
		iDepth = -1;
		string[] splittedPath = sGOPath.Split('/');
		if (splittedPath != null && splittedPath.Length >= 3)
		{
			GameObject kBaseGO = GameObject.Find(splittedPath[1]);
			if (kBaseGO != null)
			{
				iBaseGOSibling = kBaseGO.transform.GetSiblingIndex();
				Transform kUIBaseGOTransform = kBaseGO.transform.Find(splittedPath[2]);
				if (kUIBaseGOTransform != null)
				{
					iUIBaseGOSibling = kUIBaseGOTransform.gameObject.transform.GetSiblingIndex();
					iDepth = splittedPath.Length;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Sets m_bCanUseBlurEffect on every modifier in the group with this key and rewrites their
	/// material values. A key that is not registered does nothing.
	/// </summary>
	private void SetBlurEffectsEnabled(int iBlurEffectsOrder, bool bEnabled)
	{
		if (s_kBlurImageModifiers.ContainsKey(iBlurEffectsOrder))
		{
			List<UIImageModifier> kModifiers = s_kBlurImageModifiers[iBlurEffectsOrder];
			for (int i = 0; i < kModifiers.Count; i++)
			{
				if (bEnabled)
					kModifiers[i].m_bCanUseBlurEffect = true;
				else
					kModifiers[i].m_bCanUseBlurEffect = false;
				kModifiers[i].RefreshVisualsInternal();
			}
		}
	}

	/// <summary>
	/// Drops destroyed modifiers and empty groups from the blur registry, then moves the blur
	/// permission to the group with the largest key. Example: with groups keyed 1050629 and
	/// 2099206, only the second may blur; once it empties, the first is enabled.
	/// </summary>
	private void CheckAndSetBiggestBlurEffects()
	{
		int iBiggest = 0;

		m_kToRemoveBlurKeys.Clear();
		if (s_kBlurImageModifiers != null)
		{
			foreach (KeyValuePair<int, List<UIImageModifier>> kPair in s_kBlurImageModifiers)
			{
				List<UIImageModifier> kModifiers = kPair.Value;
				for (int i = kModifiers.Count - 1; i >= 0; i--)
				{
					// Unity's overloaded equality makes destroyed components compare equal to
					// null, so this prunes modifiers whose objects are gone.
					if (kModifiers[i] == null)
					{
						kModifiers.RemoveAt(i);
					}
					if (kModifiers.Count == 0)
					{
						m_kToRemoveBlurKeys.Add(kPair.Key);
					}
				}
			}
			// Keys are removed only after the enumeration above has finished.
			for (int i = 0; i < m_kToRemoveBlurKeys.Count; i++)
			{
				s_kBlurImageModifiers.Remove(m_kToRemoveBlurKeys[i]);
			}
			m_kToRemoveBlurKeys.Clear();

			foreach (KeyValuePair<int, List<UIImageModifier>> kPair in s_kBlurImageModifiers)
			{
				if (kPair.Key > iBiggest)
				{
					iBiggest = kPair.Key;
				}
			}
			if (iBiggest != s_iBlurImageModifierCurrentlyUsed)
			{
				SetBlurEffectsEnabled(s_iBlurImageModifierCurrentlyUsed, false); // Deactivate inefficent image modifier top blur.
				SetBlurEffectsEnabled(iBiggest, true); // Activate most efficient image modifier top blur.
				s_iBlurImageModifierCurrentlyUsed = iBiggest;
			}
		}
	}

	/// <summary>
	/// Adds the modifier to its blur group unless it is already there, then reranks the groups.
	/// Nothing happens when GetUIGOInfo fails.
	/// </summary>
	private void CheckAdditionBlurEffect(UIImageModifier kScript)
	{
		if (kScript != null && kScript.gameObject != null)
		{
			int iBaseGOSibling = -1;
			int iUIBaseGOSibling = -1;
			int iDepth = -1;
			if (GetUIGOInfo(kScript.gameObject, out iBaseGOSibling, out iUIBaseGOSibling, out iDepth))
			{
				// Packs the root sibling index from bit 20 up, the second-level sibling index from
				// bit 10 and the depth below that, so key order follows root order, then
				// second-level order, then depth. Example: root 1, second level 2, depth 5 gives
				// 1048576 + 2048 + 5 = 1050629.
				int iKey = (iBaseGOSibling << 20) + (iUIBaseGOSibling << 10) + (iDepth);
				bool bContinue = true;
				if (s_kBlurImageModifiers != null)
				{
					if (!s_kBlurImageModifiers.ContainsKey(iKey))
					{
						s_kBlurImageModifiers[iKey] = new List<UIImageModifier>();
					}
					else
					{
						if (s_kBlurImageModifiers[iKey].Contains(kScript))
						{
							bContinue = false;
						}
					}
					if (bContinue)
					{
						s_kBlurImageModifiers[iKey].Add(kScript);
						CheckAndSetBiggestBlurEffects();
					}
				}
			}
		}
	}

	/// <summary>
	/// Removes the modifier from its blur group. Ranking is redone only when the group becomes
	/// empty, because otherwise the largest key cannot change.
	/// </summary>
	private void CheckRemoveBlurEffect(UIImageModifier kScript)
	{
		if (kScript != null && kScript.gameObject != null)
		{
			int iBaseGOSibling = -1;
			int iUIBaseGOSibling = -1;
			int iDepth = -1;
			if (GetUIGOInfo(kScript.gameObject, out iBaseGOSibling, out iUIBaseGOSibling, out iDepth))
			{
				int iKey = (iBaseGOSibling << 20) + (iUIBaseGOSibling << 10) + (iDepth);
				bool bContinue = true;
				if (s_kBlurImageModifiers != null)
				{
					if (!s_kBlurImageModifiers.ContainsKey(iKey))
					{
						bContinue = false;
					}
					else if (!s_kBlurImageModifiers[iKey].Contains(kScript))
					{
						bContinue = false;
					}
					if (bContinue)
					{
						s_kBlurImageModifiers[iKey].Remove(kScript);
						if (s_kBlurImageModifiers[iKey].Count == 0)
						{
							s_kBlurImageModifiers.Remove(iKey);
							CheckAndSetBiggestBlurEffects();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Stores the stencil reference for this modifier. As a stencil owner, both values take the
	/// reference; as a descendant, only the child value does and the main value becomes 0.
	/// Repeating the last value is ignored, and any change is applied by the next Update through
	/// m_bNeedToProcessMaterials.
	/// </summary>
	private void ProcessStencilValue(int iStencilRefValue, bool isMainStencil)
	{
		if (m_bStencilProcessed != iStencilRefValue)
		{
			if (isMainStencil)
			{
				m_iStencilMainValue = iStencilRefValue;
				m_iStencilChildValue = iStencilRefValue;
			}
			else
			{
				m_iStencilMainValue = 0;
				m_iStencilChildValue = iStencilRefValue;
			}

			m_bNeedToProcessMaterials = true;
			m_bStencilProcessed = iStencilRefValue;
		}
	}

	/// <summary>
	/// Cleans the stencil registry, then hands out references 1, 2, 3 and so on to stencil
	/// modifiers in ascending key order. Each one's descendant non-stencil modifiers get the same
	/// value as a child reference. Example: a group with one modifier followed by a group with two
	/// yields references 1, 2 and 3.
	/// </summary>
	private void CheckAndReorderStencils()
	{
		m_kToRemoveStencilKeys.Clear();
		if (s_kStencilImageModifiers != null)
		{
			foreach (KeyValuePair<int, List<UIImageModifier>> kPair in s_kStencilImageModifiers)
			{
				List<UIImageModifier> kModifiers = kPair.Value;
				for (int i = kModifiers.Count - 1; i >= 0; i--)
				{
					if (kModifiers[i] == null)
					{
						kModifiers.RemoveAt(i);
					}
					if(kModifiers.Count == 0)
					{
						m_kToRemoveStencilKeys.Add(kPair.Key);
					}
				}
			}
			for (int i = 0; i < m_kToRemoveStencilKeys.Count; i++)
			{
				s_kStencilImageModifiers.Remove(m_kToRemoveStencilKeys[i]);
			}
			m_kToRemoveStencilKeys.Clear();

			// Dictionary enumeration order is not sorted, so the keys are copied and sorted to
			// make the numbering follow hierarchy order.
			int[] arrKeys = new int[s_kStencilImageModifiers.Count];
			s_kStencilImageModifiers.Keys.CopyTo(arrKeys, 0);
			System.Array.Sort<int>(arrKeys);

			int iStencilValue = 0;
			for (int i = 0; i < arrKeys.Length; i++)
			{
				List<UIImageModifier> kModifiers = s_kStencilImageModifiers[arrKeys[i]];
				for (int j = 0; j < kModifiers.Count; j++)
				{
					iStencilValue++;
					kModifiers[j].ProcessStencilValue(iStencilValue, true);
					// Includes inactive descendants as well as the stencil owner itself; the state
					// test skips the owner while it is in the stencil state.
					UIImageModifier[] uiModifiers = kModifiers[j].GetComponentsInChildren<UIImageModifier>(true);
					if (uiModifiers != null)
					{
						for (int k = 0; k < uiModifiers.Length; k++)
						{
							if (uiModifiers[k] != this && uiModifiers[k].GetState() != EImageState.E_IMAGE_STENCIL)
							{
								uiModifiers[k].ProcessStencilValue(iStencilValue, false);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Registers the modifier in its stencil group unless it is already present, then renumbers
	/// every stencil reference.
	/// </summary>
	private void CheckAdditionStencil(UIImageModifier kScript)
	{
		if (kScript != null && kScript.gameObject != null)
		{
			int iBaseGOSibling = -1;
			int iUIBaseGOSibling = -1;
			int iDepth = -1;
			if (GetUIGOInfo(kScript.gameObject, out iBaseGOSibling, out iUIBaseGOSibling, out iDepth))
			{
				int iKey = (iBaseGOSibling << 20) + (iUIBaseGOSibling << 10) + (iDepth);
				bool bContinue = true;
				if (s_kStencilImageModifiers != null)
				{
					if (!s_kStencilImageModifiers.ContainsKey(iKey))
					{
						s_kStencilImageModifiers[iKey] = new List<UIImageModifier>();
					}
					else
					{
						if (s_kStencilImageModifiers[iKey].Contains(kScript))
						{
							bContinue = false;
						}
					}
					if (bContinue)
					{
						s_kStencilImageModifiers[iKey].Add(kScript);
						CheckAndReorderStencils();
					}
				}
			}
		}
	}

	/// <summary>
	/// Unregisters the modifier; renumbering happens only when its group becomes empty.
	/// </summary>
	private void CheckRemoveStencil(UIImageModifier kScript)
	{
		if (kScript != null && kScript.gameObject != null)
		{
			int iBaseGOSibling = -1;
			int iUIBaseGOSibling = -1;
			int iDepth = -1;
			if (GetUIGOInfo(kScript.gameObject, out iBaseGOSibling, out iUIBaseGOSibling, out iDepth))
			{
				int iKey = (iBaseGOSibling << 20) + (iUIBaseGOSibling << 10) + (iDepth);
				bool bContinue = true;
				if (s_kStencilImageModifiers != null)
				{
					if (!s_kStencilImageModifiers.ContainsKey(iKey))
					{
						bContinue = false;
					}
					else if (!s_kStencilImageModifiers[iKey].Contains(kScript))
					{
						bContinue = false;
					}
					if (bContinue)
					{
						s_kStencilImageModifiers[iKey].Remove(kScript);
						if (s_kStencilImageModifiers[iKey].Count == 0)
						{
							s_kStencilImageModifiers.Remove(iKey);
							CheckAndReorderStencils();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes stencil, blur, tint and colour matrix values into each material recorded in
	/// m_kToUpdateMaterials, touching only properties its shader declares. During a transition each
	/// value is interpolated from m_kCachedProgressiveState and stored back as its Current value;
	/// otherwise the current state config is used. Animated overrides replace both.
	/// </summary>
	private void RefreshVisualsInternal()
	{
		if (Application.isPlaying)
		{
			foreach(KeyValuePair<Material, bool> kUpdatePair in m_kToUpdateMaterials)
			{
				Material kMaterial = kUpdatePair.Key;
				bool bMain = kUpdatePair.Value;
				if(kMaterial != null)
				{
					// Stencil main materials use the main reference; every other material switches
					// to the child reference below.
					int iStencilMVVal = m_iStencilMainValue;
					if (bMain)
					{
						if (kMaterial.HasProperty("_StencilCompMio"))
						{
							kMaterial.SetFloat("_StencilCompMio", 6f);
						}
						
						if (kMaterial.HasProperty("_StencilOpMio"))
						{
							kMaterial.SetFloat("_StencilOpMio", 2f); //REPLACE on Main
						}
					}
					else
					{
						if (kMaterial.HasProperty("_StencilCompMio"))
						{
							kMaterial.SetFloat("_StencilCompMio", 4f);
						}
						
						if (kMaterial.HasProperty("_StencilOpMio"))
						{
							kMaterial.SetFloat("_StencilOpMio", 0f); //KEEP on Child
						}

						iStencilMVVal = m_iStencilChildValue;
					}
					
					if (kMaterial.HasProperty("_StencilMio"))
					{
						kMaterial.SetFloat("_StencilMio", iStencilMVVal);
					}
						
					// Example: a transition from blur size 0 to 3 at delta 0.5 writes 1.5.
					if (kMaterial.HasProperty("_BlurSize"))
					{
						if (m_bIsDoingProgressiveState)
						{
							m_kCachedProgressiveState.m_fBlurSizeCurrent = m_kCachedProgressiveState.m_fBlurSizeInit + (m_kCachedProgressiveState.m_fBlurSizeDiff * m_fProgressiveStateDelta);
							kMaterial.SetFloat("_BlurSize", m_kCachedProgressiveState.m_fBlurSizeCurrent);
						}
						else
						{
							kMaterial.SetFloat("_BlurSize", m_kCurrentImageStateConfig.m_fBlurSize);
						}
					}

					bool bUseCustomMatrix = false;
					// The matrix is built for any shader exposing at least one of these three
					// properties, and it is written to _ColorSpaceMtx.
					if (kMaterial.HasProperty("_BrightnessVal") || kMaterial.HasProperty("_ContrastVal") || kMaterial.HasProperty("_SaturationVal"))
					{
						bUseCustomMatrix = true;
					}

					if (kMaterial.HasProperty("_TintAdditiveColor"))
					{
						if (m_bIsDoingProgressiveState)
						{
							m_kCachedProgressiveState.m_kTintColorCurrent = m_kCachedProgressiveState.m_kTintColorInit + (m_kCachedProgressiveState.m_kTintColorDiff * m_fProgressiveStateDelta);
							kMaterial.SetColor("_TintAdditiveColor", m_kCachedProgressiveState.m_kTintColorCurrent);
						}
						else
						{
							kMaterial.SetColor("_TintAdditiveColor", m_kCurrentImageStateConfig.m_kTintColor);
						}

						// The animated tint replaces the value just written. Once the animated
						// tint is back to opaque black, the flag is cleared after this write.
						if(m_bUpdateAnimatedTint)
						{
							kMaterial.SetColor("_TintAdditiveColor", m_AnimatedTint);
							if(m_AnimatedTint == s_kDefaultBlackColor)
							{
								m_bUpdateAnimatedTint = false;
							}
						}
					}

					if(bUseCustomMatrix)
					{
						float fBrightness = 0.0f;
						// Example: NORMAL brightness 1 moving to SELECTED brightness 1.3 at delta
						// 0.5 gives 1.15.
						if(m_bIsDoingProgressiveState)
						{
							m_kCachedProgressiveState.m_fBrightnessCurrent = m_kCachedProgressiveState.m_fBrightnessInit + (m_kCachedProgressiveState.m_fBrightnessDiff * m_fProgressiveStateDelta);
							fBrightness = m_kCachedProgressiveState.m_fBrightnessCurrent;
						}
						else
						{
							fBrightness = m_kCurrentImageStateConfig.m_fBrightness;
						}

						if(m_bUpdateAnimatedB)
						{
							fBrightness = m_AnimatedBrightness;
							if(m_AnimatedBrightness == 1.0f)
							{
								m_bUpdateAnimatedB = false;
							}
						}
						
						float fContrast = 0.0f;
						if(m_bIsDoingProgressiveState)
						{
							m_kCachedProgressiveState.m_fContrastCurrent = m_kCachedProgressiveState.m_fContrastInit + (m_kCachedProgressiveState.m_fContrastDiff * m_fProgressiveStateDelta);
							fContrast = m_kCachedProgressiveState.m_fContrastCurrent;
						}
						else
						{
							fContrast = m_kCurrentImageStateConfig.m_fContrast;
						}

						if(m_bUpdateAnimatedC)
						{
							fContrast = m_AnimatedContrast;
							if(m_AnimatedContrast == 1.0f)
							{
								m_bUpdateAnimatedC = false;
							}
						}

						float fSaturation = 0.0f;
						if(m_bIsDoingProgressiveState)
						{
							m_kCachedProgressiveState.m_fSaturationCurrent = m_kCachedProgressiveState.m_fSaturationInit + (m_kCachedProgressiveState.m_fSaturationDiff * m_fProgressiveStateDelta);
							fSaturation = m_kCachedProgressiveState.m_fSaturationCurrent;
						}
						else
						{
							fSaturation = m_kCurrentImageStateConfig.m_fSaturation;
						}
						
						if(m_bUpdateAnimatedS)
						{
							fSaturation = m_AnimatedSaturation;
							if(m_AnimatedSaturation == 1.0f)
							{
								m_bUpdateAnimatedS = false;
							}
						}
						
						// Per-channel weights that sum to 1.0. Each is scaled by 1 - saturation
						// and combined with a diagonal term equal to saturation.
						float rwgt = 0.3086f;
						float gwgt = 0.6094f;
						float bwgt = 0.0820f;
						
						float fAdditiveB = fBrightness - 1.0f;
						float fSaturationComplement = 1.0f - fSaturation;
						
						float fR = fSaturationComplement * rwgt;
						float fG = fSaturationComplement * gwgt;
						float fB = fSaturationComplement * bwgt;
						
						// Contrast scales every colour term and adds (1 - contrast) / 2 to the
						// offset row, and brightness adds brightness - 1 there as well. Example:
						// SELECTED defaults (1.3, 1.2, 1) give a diagonal of 1.2, zero
						// off-diagonal terms and offsets of -0.1 + 0.3 = 0.2.
						float fContrastAdditive = (1.0f - fContrast) * 0.5f;
						
						// With brightness, contrast and saturation all at 1, this is the identity
						// matrix. With the DISABLED defaults, row 0 holds 0.3086 three times, row
						// 1 holds 0.6094, row 2 holds 0.0820, and brightness 0.8 puts -0.2 in each
						// offset.
						Matrix4x4 kCustomMatrix = new Matrix4x4();
						kCustomMatrix.m00 = fContrast * (fR + fSaturation);
						kCustomMatrix.m01 = fContrast * fR;
						kCustomMatrix.m02 = fContrast * fR;
						kCustomMatrix.m03 = 0;
						kCustomMatrix.m10 = fContrast * fG;
						kCustomMatrix.m11 = fContrast * (fG + fSaturation);
						kCustomMatrix.m12 = fContrast * fG;
						kCustomMatrix.m13 = 0;
						kCustomMatrix.m20 = fContrast * fB;
						kCustomMatrix.m21 = fContrast * fB;
						kCustomMatrix.m22 = fContrast * (fB + fSaturation);
						kCustomMatrix.m23 = 0;
						kCustomMatrix.m30 = fContrastAdditive + fAdditiveB;
						kCustomMatrix.m31 = fContrastAdditive + fAdditiveB;
						kCustomMatrix.m32 = fContrastAdditive + fAdditiveB;
						kCustomMatrix.m33 = 1;
						
						kMaterial.SetMatrix("_ColorSpaceMtx", kCustomMatrix);
					}
				}
			}
		}
	}

	/// <summary>
	/// Depth-first walk that appends Image, RawImage and Text components from kTransform and its
	/// descendants. A transform carrying a different UIImageModifier is skipped along with its
	/// whole subtree, so each modifier owns graphics only down to the next nested modifier.
	/// </summary>
	private void SearchForImages(UIImageModifier kOriginalScript, Transform kTransform, ref List<MaskableGraphic> kMaskableGraphics)
	{
		if (kTransform != null)
		{
			bool bSearchChilds = true;
			UIImageModifier kScript = kTransform.GetComponent<UIImageModifier>();
			if (kScript != null && kScript != kOriginalScript)
			{
				bSearchChilds = false;
			}
			if (bSearchChilds)
			{
				Image[] arrImages = kTransform.GetComponents<Image>();
				if (arrImages != null)
				{
					kMaskableGraphics.AddRange(arrImages);
				}
				RawImage[] arrRawImages = kTransform.GetComponents<RawImage>();
				if (arrRawImages != null)
				{
					kMaskableGraphics.AddRange(arrRawImages);
				}
				Text[] arrTexts = kTransform.GetComponents<Text>();
				if (arrTexts != null)
				{
					kMaskableGraphics.AddRange(arrTexts);
				}
				if (kTransform.childCount > 0)
				{
					for (int i = 0; i < kTransform.childCount; i++)
					{
						Transform kChild = kTransform.GetChild(i);
						SearchForImages(kOriginalScript, kChild, ref kMaskableGraphics);
					}
				}
			}
		}
	}

	/// <summary>
	/// Chooses the effective state, then gives each graphic a material and records which materials
	/// need values. A full pass clears that record and leaves the stencil and blur registries when
	/// the state no longer needs them; a partial pass keeps both. Does nothing for an empty list or
	/// a missing config array.
	/// </summary>
	private void ProcessImageMaterialsInternal(ref List<MaskableGraphic> kImages, bool bUseSecondary, bool bPartial)
	{
		if (!bPartial)
		{
			m_kToUpdateMaterials.Clear();
		}

		if (kImages != null && kImages.Count > 0 && m_kImageStateConfigs != null)
		{
			UIImageModifier.EImageState eStateToUse = m_eImageState;
			if (bUseSecondary)
			{
				eStateToUse = m_eSecondaryImageState;
			}

			// A transition towards blur uses the blur config and materials from its very start.
			if (m_bIsDoingProgressiveState && m_eImageStateProgressive == EImageState.E_IMAGE_BLUR)
			{
				eStateToUse = EImageState.E_IMAGE_BLUR;
			}

			// The config array needs an entry for every state's integer value.
			m_kCurrentImageStateConfig = m_kImageStateConfigs[(int)eStateToUse];

			if (!bPartial)
			{
				if (eStateToUse != UIImageModifier.EImageState.E_IMAGE_STENCIL)
				{
					CheckRemoveStencil(this);
				}
				if (eStateToUse != UIImageModifier.EImageState.E_IMAGE_BLUR)
				{
					CheckRemoveBlurEffect(this);
				}
			}

			// Re-enabling is blocked while the state is disabled and while a transition towards
			// disabled is running.
			bool bEnableButtons = true;
			if (eStateToUse == UIImageModifier.EImageState.E_IMAGE_DISABLED || (m_bIsDoingProgressiveState && m_eImageStateProgressive == UIImageModifier.EImageState.E_IMAGE_DISABLED))
			{
				bEnableButtons = false;
			}

			for (int i = 0; i < kImages.Count; i++)
			{
				MaskableGraphic kImage = kImages[i];
				if (kImage == null)
				{
					continue;
				}

				// Buttons are only re-enabled here, never disabled, and only when they were
				// interactable at collection time.
				Button kButton = kImage.transform.GetComponent<Button>();
				if (kButton != null 
				    && m_kInteractableButtonsState.ContainsKey(kButton))
				{
					if (bEnableButtons && m_kInteractableButtonsState[kButton])
					{
						kButton.interactable = bEnableButtons;
					}
				}

				Material kMaterialToUpdate = null;
				bool bUseStencilMaterial = false;
				bool bUseDefaultMaterial = true;
				bool bIs3DCanvasImage = false;
				bool bBlurEffectRendered = false;
				if(kImage.material != null)
				{
					// Graphics whose material name contains Canvas3DMat keep that material;
					// outside the blur state they only receive the Canvas3D shader below.
					if((kImage.material).name.Contains("Canvas3DMat"))
					{
						bBlurEffectRendered = true;
					}
				}

				if (!bBlurEffectRendered)
				{
					if (eStateToUse == UIImageModifier.EImageState.E_IMAGE_NORMAL)
					{
						// In the normal state, the cloned material is needed only while a
						// transition or an animated override is writing values.
						if (m_bIsDoingProgressiveState
						    || m_bUpdateAnimatedB
						    || m_bUpdateAnimatedC
						    || m_bUpdateAnimatedS
						    || m_bUpdateAnimatedTint)
						{
							if (m_kClonedMaterial == null)
							{
								m_kClonedMaterial = Instantiate<Material>(s_kDefaultUIMaterial);
								m_kClonedMaterial.shader = s_kImageModifier;
							}
							kImage.material = m_kClonedMaterial;
							kMaterialToUpdate = kImage.material;
						}
						else
						{
							// Otherwise a normal graphic takes a stencil material when stencil
							// references are set, or goes back to the shared default material with
							// nothing to write.
							if (m_iStencilMainValue != 0 || m_iStencilChildValue != 0)
							{
								bUseStencilMaterial = true;
							}
							else
							{
								kImage.material = s_kDefaultUIMaterial;
								bUseDefaultMaterial = false;
							}
						}
					}
					else if (eStateToUse == UIImageModifier.EImageState.E_IMAGE_STENCIL)
					{
						bUseStencilMaterial = true;
					}
					else
					{
						// Disabled, selected and blur states always use the cloned material.
						if (m_kClonedMaterial == null)
						{
							m_kClonedMaterial = Instantiate<Material>(s_kDefaultUIMaterial);
							m_kClonedMaterial.shader = s_kImageModifier;
						}
						kImage.material = m_kClonedMaterial;
						kMaterialToUpdate = kImage.material;
					}
				}
				else
				{
					bIs3DCanvasImage = true;
				}

				// A graphic counts as stencil main when its own GameObject carries a modifier in
				// the stencil state, and other stencil graphics get the child material. Each
				// material is instantiated once per modifier from Resources.
				bool bIsStencilMain = false;
				if (bUseStencilMaterial)
				{
					UIImageModifier kScript = kImage.transform.GetComponent<UIImageModifier>();
					if(kScript != null)
					{
						if (kScript.GetState() == EImageState.E_IMAGE_STENCIL)
						{
							bIsStencilMain = true;
						}
					}
					if (bIsStencilMain)
					{
						if (m_kNormalStencilMainMaterial == null)
						{
							m_kNormalStencilMainMaterial = Instantiate<Material>(Resources.Load<Material>("Materials/UI/UI-StencilMain"));
						}
						kImage.material = m_kNormalStencilMainMaterial;
					}
					else
					{
						if (m_kNormalStencilChildMaterial == null)
						{
							m_kNormalStencilChildMaterial = Instantiate<Material>(Resources.Load<Material>("Materials/UI/UI-StencilChild"));
						}
						kImage.material = m_kNormalStencilChildMaterial;
					}
					kMaterialToUpdate = kImage.material;
				}
				else if (bUseDefaultMaterial)
				{
					if(eStateToUse == EImageState.E_IMAGE_BLUR)
					{
						// Only a graphic whose GameObject carries a UIImageModifier gets the blur
						// shader, and only while this modifier holds the blur permission. Every
						// other graphic gets the modifier shader.
						if(m_bCanUseBlurEffect)
						{
							if(kImage.transform.GetComponent<UIImageModifier>())
							{
								kImage.material.shader = s_kImageBlur;
							}
							else
							{
								kImage.material.shader = s_kImageModifier;
							}
						}
						else
						{
							kImage.material.shader = s_kImageModifier;
						}
					}
					else if(bIs3DCanvasImage)
					{
						kImage.material.shader = s_kImageModifierCanvas3D;
					}
					else
					{
						kImage.material.shader = s_kImageModifier;
					}
					kMaterialToUpdate = kImage.material;
				}

				// A material shared by several graphics is recorded once and keeps the stencil
				// flag of the first graphic that used it.
				if(kMaterialToUpdate != null && !m_kToUpdateMaterials.ContainsKey(kMaterialToUpdate))
				{
					m_kToUpdateMaterials[kMaterialToUpdate] = bIsStencilMain;
				}
			}
		}
	}
	
	/// <summary>
	/// Decides whether the parent-supplied secondary state or this modifier's own state wins, then
	/// runs the material pass. The secondary state is used except when this modifier is disabled
	/// and the secondary is not, when the pair is normal and selected in either order, or when this
	/// modifier is blurred. Example: own DISABLED with secondary SELECTED keeps DISABLED.
	/// </summary>
	private void ProcessImageMaterials(bool bPartialUpdate = false)
	{
		if(Application.isPlaying)
		{
			bool bUseSecondary = true;
			if (m_eImageState == UIImageModifier.EImageState.E_IMAGE_DISABLED 
			    && m_eSecondaryImageState != UIImageModifier.EImageState.E_IMAGE_DISABLED)
			{
				bUseSecondary = false;
			}
			if (m_eImageState == UIImageModifier.EImageState.E_IMAGE_NORMAL
			    && m_eSecondaryImageState == UIImageModifier.EImageState.E_IMAGE_SELECTED)
			{
				bUseSecondary = false;				
			}
			if (m_eImageState == UIImageModifier.EImageState.E_IMAGE_SELECTED
			    && m_eSecondaryImageState == UIImageModifier.EImageState.E_IMAGE_NORMAL)
			{
				bUseSecondary = false;				
			}
			if (m_eImageState == UIImageModifier.EImageState.E_IMAGE_BLUR)
			{
				bUseSecondary = false;
			}

			lock (m_kListOfImagesMutex)
			{
				// A non-empty temp list means AddToImageResources is adding graphics, so only
				// those are processed and existing records are kept. That caller already holds
				// this lock, and Monitor lets the same thread take it again.
				if(m_kListOfImagesTemp.Count > 0)
				{
					ProcessImageMaterialsInternal(ref m_kListOfImagesTemp, bUseSecondary, true);
				}
				else
				{
					ProcessImageMaterialsInternal(ref m_kListOfImages, bUseSecondary, bPartialUpdate);
				}
			}
		}
	}

	/// <summary>
	/// Used on descendants by a recursive SetState. Without bForceState only the secondary state
	/// changes, so ProcessImageMaterials can still let the descendant's own state win. It cancels
	/// any running transition and does not register in the stencil or blur registries.
	/// </summary>
	private void SetStateInternal(EImageState eState, bool bForceState = false)
	{
		m_bIsDoingProgressiveState = false;
		if (bForceState)
		{
			m_eImageState = eState;
			m_eSecondaryImageState = eState;
		}
		else
		{
			m_eSecondaryImageState = eState;
		}

		ProcessImageMaterials();
		RefreshVisuals();
	}
	
	/// <summary>
	/// Starts a transition on a descendant. Preparing the cached values first lets
	/// PrepareCachedProgressiveState see whether a transition was already running.
	/// </summary>
	private void SetStateProgressiveInternal(EImageState eState, int iTransitionMillis = -1)
	{
		PrepareCachedProgressiveState(eState, iTransitionMillis);
		
		m_fProgressiveStateDelta = 0f;
		m_bIsDoingProgressiveState = true;
		m_eImageStateProgressive = eState;
		if (m_eImageStateProgressive == EImageState.E_IMAGE_BLUR)
		{
			m_bCheckAdditionBlurEffect = true;
		}
		ProcessImageMaterials(true);
		RefreshVisuals();
	}

	/// <summary>
	/// Uses an Animator already on the GameObject; failing that, it keeps one found earlier, and
	/// failing that, it adds one and marks it as added. It then assigns m_kAnimator as the
	/// controller.
	/// </summary>
	public void ChangeAnimator()
	{
		Animator animator = GetComponent<Animator>();
		if(animator != null)
		{
			m_kAnimatorComponent = animator;
		}
		
		if(m_kAnimatorComponent == null)
		{
			m_kAnimatorComponent = gameObject.AddComponent<Animator>();
			m_bAnimatorSet = true;
		}
		
		m_kAnimatorComponent.runtimeAnimatorController = m_kAnimator;
	}
	
	/// <summary>
	/// Fills the start values and deltas of a transition to eState. If one is already running, the
	/// new one starts from the last interpolated values; otherwise it starts from the config of the
	/// current state. A timer is started only when iTransitionMillis is given; with -1 the caller
	/// drives progress through UpdateProgressiveState.
	/// </summary>
	private void PrepareCachedProgressiveState(EImageState eState, int iTransitionMillis = -1)
	{
		if (m_bIsDoingProgressiveState)
		{
			ImageStateConfig kEndConfig = m_kImageStateConfigs[(int)eState];
			
			m_kCachedProgressiveState.m_fBlurSizeInit = m_kCachedProgressiveState.m_fBlurSizeCurrent;
			m_kCachedProgressiveState.m_fBrightnessInit = m_kCachedProgressiveState.m_fBrightnessCurrent;
			m_kCachedProgressiveState.m_fContrastInit = m_kCachedProgressiveState.m_fContrastCurrent;
			m_kCachedProgressiveState.m_fSaturationInit = m_kCachedProgressiveState.m_fSaturationCurrent;
			m_kCachedProgressiveState.m_kTintColorInit = m_kCachedProgressiveState.m_kTintColorCurrent;
			
			m_kCachedProgressiveState.m_fBlurSizeDiff = kEndConfig.m_fBlurSize - m_kCachedProgressiveState.m_fBlurSizeInit;
			m_kCachedProgressiveState.m_fBrightnessDiff = kEndConfig.m_fBrightness - m_kCachedProgressiveState.m_fBrightnessInit;
			m_kCachedProgressiveState.m_fContrastDiff = kEndConfig.m_fContrast - m_kCachedProgressiveState.m_fContrastInit;
			m_kCachedProgressiveState.m_fSaturationDiff = kEndConfig.m_fSaturation - m_kCachedProgressiveState.m_fSaturationInit;
			m_kCachedProgressiveState.m_kTintColorDiff = kEndConfig.m_kTintColor - m_kCachedProgressiveState.m_kTintColorInit;
		}
		else
		{
			ImageStateConfig kInitConfig = m_kImageStateConfigs[(int)m_eImageState];
			ImageStateConfig kEndConfig = m_kImageStateConfigs[(int)eState];
			
			m_kCachedProgressiveState.m_fBlurSizeInit = kInitConfig.m_fBlurSize;
			m_kCachedProgressiveState.m_fBrightnessInit = kInitConfig.m_fBrightness;
			m_kCachedProgressiveState.m_fContrastInit = kInitConfig.m_fContrast;
			m_kCachedProgressiveState.m_fSaturationInit = kInitConfig.m_fSaturation;
			m_kCachedProgressiveState.m_kTintColorInit = kInitConfig.m_kTintColor;

			m_kCachedProgressiveState.m_fBlurSizeDiff = kEndConfig.m_fBlurSize - kInitConfig.m_fBlurSize;
			m_kCachedProgressiveState.m_fBrightnessDiff = kEndConfig.m_fBrightness - kInitConfig.m_fBrightness;
			m_kCachedProgressiveState.m_fContrastDiff = kEndConfig.m_fContrast - kInitConfig.m_fContrast;
			m_kCachedProgressiveState.m_fSaturationDiff = kEndConfig.m_fSaturation - kInitConfig.m_fSaturation;
			m_kCachedProgressiveState.m_kTintColorDiff = kEndConfig.m_kTintColor - kInitConfig.m_kTintColor;
		}

		if (iTransitionMillis != -1)
		{
			if (m_kProgressiveStateTimer == null)
			{
				m_kProgressiveStateTimer = new DeltaTimer(false);
			}
			m_kProgressiveStateTimer.Start(iTransitionMillis, false);
		}
	}

	/// <summary>
	/// Records a button's interactable value only the first time the button is seen, so later
	/// passes never overwrite the original.
	/// </summary>
	private void CheckImageButtons(MaskableGraphic kImage)
	{
		Button kButton = kImage.transform.GetComponent<Button>();
		if (kButton != null
		    && !m_kInteractableButtonsState.ContainsKey(kButton))
		{
			m_kInteractableButtonsState[kButton] = kButton.interactable;
		}
	}

	/// <summary>
	/// Adds graphics found under kGO, stopping at nested modifiers, that are not yet owned,
	/// processes only those as a partial pass and requests a refresh. If kGO or a descendant
	/// carries a modifier outside the stencil state, it receives this modifier's child stencil
	/// reference once the lock is released.
	/// </summary>
	public void AddToImageResources(GameObject kGO)
	{
		if (Application.isPlaying)
		{
			UIImageModifier kSelfScript = kGO.GetComponentInChildren<UIImageModifier>();
			lock (m_kListOfImagesMutex)
			{
				m_kListOfImagesTemp.Clear();
				SearchForImages(this, kGO.transform, ref m_kListOfImagesTemp);
				if (m_kListOfImagesTemp.Count > 0)
				{
					for (int i = 0; i < m_kListOfImagesTemp.Count; i++)
					{
						if (!m_kListOfImages.Contains(m_kListOfImagesTemp[i]))
						{
							m_kListOfImages.Add(m_kListOfImagesTemp[i]);
							CheckImageButtons(m_kListOfImagesTemp[i]);
						}
					}
					// A stencil owner renumbers so that modifiers under the new graphics receive
					// child references.
					if (m_eImageState == EImageState.E_IMAGE_STENCIL)
					{
						CheckAndReorderStencils();
					}
					ProcessImageMaterials();
					RefreshVisuals();
					// Clearing the temp list ends partial processing for later calls.
					m_kListOfImagesTemp.Clear();
				}
			}
			if (kSelfScript != null && kSelfScript.GetState() != EImageState.E_IMAGE_STENCIL)
			{
				kSelfScript.ProcessStencilValue(m_iStencilChildValue, false);
			}
		}
	}
	
	/// <summary>
	/// Removes the graphics under kGO from this modifier's list and forgets their buttons' recorded
	/// state. Nothing happens when kGO or one of its descendants carries a UIImageModifier.
	/// </summary>
	public void RemoveFromImageResources(GameObject kGO)
	{
		if (Application.isPlaying)
		{
			UIImageModifier kSelfScript = kGO.GetComponentInChildren<UIImageModifier>();
			if (kSelfScript == null)
			{
				lock (m_kListOfImagesMutex)
				{
					m_kListOfImagesTemp.Clear();
					SearchForImages(this, kGO.transform, ref m_kListOfImagesTemp);
					if (m_kListOfImagesTemp.Count > 0)
					{
						for (int i = 0; i < m_kListOfImagesTemp.Count; i++)
						{
							if (m_kListOfImages.Contains(m_kListOfImagesTemp[i]))
							{
								int iIndex = m_kListOfImages.IndexOf(m_kListOfImagesTemp[i]);
								Button kButton = m_kListOfImagesTemp[i].transform.GetComponent<Button>();
								if (kButton != null
								    && m_kInteractableButtonsState.ContainsKey(kButton))
								{
									m_kInteractableButtonsState.Remove(kButton);
								}
								m_kListOfImages.RemoveAt(iIndex);
							}
						}
						m_kListOfImagesTemp.Clear();
					}
				}
			}
		}
	}

	/// <summary>
	/// Collects the graphics this modifier owns on the first play-mode call or when forced,
	/// appending them to the list. It resets all recorded button states and records each collected
	/// button again.
	/// </summary>
	public void RefreshImageResources(bool bForceRefresh = false)
	{
		if (Application.isPlaying)
		{
			if (m_bFirstTime || bForceRefresh)
			{
				lock (m_kListOfImagesMutex)
				{
					if (m_kListOfImages == null)
					{
						m_kListOfImages = new List<MaskableGraphic>();
					}

					m_kListOfImagesTemp.Clear();
					m_kInteractableButtonsState.Clear();
					SearchForImages(this, transform, ref m_kListOfImagesTemp);
					if (m_kListOfImagesTemp.Count > 0)
					{
						m_kListOfImages.AddRange(m_kListOfImagesTemp);
						for (int i = 0; i < m_kListOfImagesTemp.Count; i++)
						{
							CheckImageButtons(m_kListOfImagesTemp[i]);
						}
						m_kListOfImagesTemp.Clear();
					}
				}
				
				m_bFirstTime = false;
			}
		}
	}

	/// <summary>
	/// Only requests work: Update rewrites material values on the next MIN_REFRESH_UPDATES calls,
	/// so several requests within one frame cost a single refresh.
	/// </summary>
	public void RefreshVisuals()
	{
		m_bNeedToRefreshVisuals = MIN_REFRESH_UPDATES;
	}

	/// <summary>
	/// Sets the transition progress, and at 1 or more finishes through SetState with the target
	/// state, which also reprocesses materials. With bRecursive the same progress goes to active
	/// descendant modifiers, which react only if they are transitioning themselves.
	/// </summary>
	public void UpdateProgressiveState(float fDelta, bool bRecursive = false)
	{
		if (m_bIsDoingProgressiveState)
		{
			m_fProgressiveStateDelta = fDelta;
			if (m_fProgressiveStateDelta >= 1f)
			{
				// SetState has already cleared m_bIsDoingProgressiveState by the time the
				// following lines run.
				SetState(m_eImageStateProgressive);
				m_fProgressiveStateDelta = 0f;
				m_bIsDoingProgressiveState = false;
			}
			// Update visuals.
			RefreshVisuals();
			if (bRecursive)
			{
				UIImageModifier[] arrUiModifiers = GetComponentsInChildren<UIImageModifier>();
				if (arrUiModifiers != null)
				{
					for (int i = 0; i < arrUiModifiers.Length; i++)
					{
						if (this != arrUiModifiers[i])
						{
							arrUiModifiers[i].UpdateProgressiveState(fDelta);
						}
					}
				}
			}
		}
	}

	public EImageState GetState()
	{
		return m_eImageState;
	}

	/// <summary>
	/// Returns the stored config instance, so changing its fields changes this modifier's settings
	/// for that state. Returns null when no config array exists.
	/// </summary>
	public ImageStateConfig GetImageStateConfig(EImageState eState)
	{
		if (m_kImageStateConfigs != null)
		{
			return m_kImageStateConfigs[(int)eState];
		}
		return null;
	}

	/// <summary>
	/// Sets both the own and secondary state, cancels any transition and reprocesses every graphic.
	/// Stencil registration happens at once, while blur registration waits for the next Update.
	/// With bRecursive, active descendant modifiers get the state through SetStateInternal, which
	/// without bForceState only sets their secondary state; the stencil state is never propagated.
	/// </summary>
	public void SetState(EImageState eState, bool bRecursive = false, bool bForceState = false)
	{
		m_eImageState = eState;
		m_eSecondaryImageState = eState;
		if (m_eImageState == UIImageModifier.EImageState.E_IMAGE_STENCIL)
		{
			CheckAdditionStencil(this);
		}
		else if (m_eImageState == EImageState.E_IMAGE_BLUR)
		{
			m_bCheckAdditionBlurEffect = true;
		}
		m_bIsDoingProgressiveState = false;
		ProcessImageMaterials();
		RefreshVisuals();
		
		if (bRecursive && m_eImageState != EImageState.E_IMAGE_STENCIL)
		{
			UIImageModifier[] arrUiModifiers = GetComponentsInChildren<UIImageModifier>();
			if (arrUiModifiers != null)
			{
				for (int i = 0; i < arrUiModifiers.Length; i++)
				{
					if (this != arrUiModifiers[i])
					{
						arrUiModifiers[i].SetStateInternal(eState, bForceState);
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts a transition to eState while keeping m_eImageState unchanged until
	/// UpdateProgressiveState reaches 1. The material pass is partial, so registries and recorded
	/// materials are kept. Descendants get the same transition and duration unless eState is
	/// stencil.
	/// </summary>
	public void SetStateProgressive(EImageState eState, bool bRecursive = false, int iTransitionMillis = -1)
	{
		PrepareCachedProgressiveState(eState, iTransitionMillis);
		
		m_fProgressiveStateDelta = 0f;
		m_eImageStateProgressive = eState;
		// This tests the current state, not the target state.
		if (m_eImageState == EImageState.E_IMAGE_STENCIL)
		{
			CheckAdditionStencil(this);
		}
		else if (m_eImageStateProgressive == EImageState.E_IMAGE_BLUR)
		{
			m_bCheckAdditionBlurEffect = true;
		}
		
		m_bIsDoingProgressiveState = true;
		ProcessImageMaterials(true);
		RefreshVisuals();
		
		if (bRecursive && eState != EImageState.E_IMAGE_STENCIL)
		{
			UIImageModifier[] arrUiModifiers = GetComponentsInChildren<UIImageModifier>();
			if (arrUiModifiers != null)
			{
				for (int i = 0; i < arrUiModifiers.Length; i++)
				{
					if (this != arrUiModifiers[i])
					{
						arrUiModifiers[i].SetStateProgressiveInternal(eState, iTransitionMillis);
					}
				}
			}
		}
	}
	
	// MONOBEHAVIOUR'S METHODS

	void Awake()
	{
		// Shaders, registries and the default material are static: loaded once and shared by all
		// instances.
		if (s_kImageModifier == null)
		{
			s_kImageModifier = Resources.Load<Shader>("Shaders/UI/Menus/UI-ImageModifier");
		}

		if (s_kImageModifierCanvas3D == null)
		{
			s_kImageModifierCanvas3D = Resources.Load<Shader>("Shaders/UI/Menus/UI-ImageModifierCanvas3D");
		}

		if (s_kImageBlur == null)
		{
			s_kImageBlur = Resources.Load<Shader>("Shaders/UI/Menus/UI-ImageBlur");
		}

		if (s_kBlurImageModifiers == null)
		{
			s_kBlurImageModifiers = new Dictionary<int, List<UIImageModifier>>();
		}
		if (s_kStencilImageModifiers == null)
		{
			s_kStencilImageModifiers = new Dictionary<int, List<UIImageModifier>>();
		}
		
		if (s_kDefaultUIMaterial == null)
		{
			s_kDefaultUIMaterial = Resources.Load<Material>("Materials/UI/Default");
		}

		// Animated values start at neutral with overrides off, so nothing is overridden until
		// Update sees a change.
		m_AnimatedTint = m_PreviousAnimatedTint = Color.black;
		m_AnimatedTint.a = m_PreviousAnimatedTint.a = 1f;
		m_AnimatedBrightness = m_PreviousAnimatedBrightness = 1f;
		m_AnimatedContrast = m_PreviousAnimatedContrast = 1f;
		m_AnimatedSaturation = m_PreviousAnimatedSaturation = 1f;
		
		m_bUpdateAnimatedB = m_bUpdateAnimatedC = m_bUpdateAnimatedS = false;
		m_bUpdateAnimatedTint = false;

		m_iStencilMainValue = 0;
		m_iStencilChildValue = 0;
		
		m_bIsDoingProgressiveState = false;
		
		m_eSecondaryImageState = m_eImageState;

		// Default configs are built only when none were serialized.
		if (m_kImageStateConfigs == null)
		{
			int iImgStateCount = System.Enum.GetNames(typeof(EImageState)).Length;
			m_kImageStateConfigs = new ImageStateConfig[iImgStateCount];
			for (int i = 0; i < iImgStateCount; i++)
			{
				m_kImageStateConfigs[i] = new ImageStateConfig();
			}
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_NORMAL].m_kTintColor = s_kDefaultBlackColor;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_NORMAL].m_fBrightness = 1f;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_NORMAL].m_fContrast = 1f;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_NORMAL].m_fSaturation = 1f;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_NORMAL].m_fBlurSize = 0f;

			// DISABLED keeps contrast 1, drops saturation to 0 and brightness to 0.8, which gives
			// the grey matrix worked out in RefreshVisualsInternal.
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_DISABLED].m_kTintColor = new Color(0f, 0f, 0f, 0.549f);
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_DISABLED].m_fBrightness = 0.8f;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_DISABLED].m_fContrast = 1f;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_DISABLED].m_fSaturation = 0f;

			m_kImageStateConfigs[(int)EImageState.E_IMAGE_SELECTED].m_kTintColor = s_kDefaultBlackColor;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_SELECTED].m_fBrightness = 1.3f;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_SELECTED].m_fContrast = 1.2f;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_SELECTED].m_fSaturation = 1f;

			m_kImageStateConfigs[(int)EImageState.E_IMAGE_BLUR].m_kTintColor = s_kDefaultBlackColor;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_BLUR].m_fBrightness = 1f;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_BLUR].m_fContrast = 1f;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_BLUR].m_fSaturation = 1f;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_BLUR].m_fBlurSize = 3f;

			m_kImageStateConfigs[(int)EImageState.E_IMAGE_STENCIL].m_kTintColor = s_kDefaultBlackColor;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_STENCIL].m_fBrightness = 1f;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_STENCIL].m_fContrast = 1f;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_STENCIL].m_fSaturation = 1f;
			m_kImageStateConfigs[(int)EImageState.E_IMAGE_STENCIL].m_fBlurSize = 0f;
		}

		// A stencil or blur state loaded from serialized data is registered here, because SetState
		// is not called for it.
		if (m_eImageState == EImageState.E_IMAGE_STENCIL)
		{
			CheckAdditionStencil(this);
		}

		if(m_eImageState == EImageState.E_IMAGE_BLUR)
		{
			m_bCanUseBlurEffect = true;
			m_bCheckAdditionBlurEffect = true;
			if(QualitySettingsManager.SharedInstance.GetSavedPerformanceConfiguration() < 1) // Minor quality.
			{ // Blur effect is relatively expensive so, is just going to be used if performance configuration is enought.
				m_bCanUseBlurEffect = false;
			}
		}

		if(m_kAnimator != null)
		{
			ChangeAnimator();
		}

		// Collects graphics, then writes the values directly instead of waiting for Update.
		RefreshImageResources (false);
		ProcessImageMaterials ();
		RefreshVisualsInternal ();
	}

	/// <summary>
	/// Leaves both registries, then SetState(NORMAL) restores the graphics' materials in play mode
	/// before a final value write. An Animator that ChangeAnimator added is destroyed only outside
	/// play mode.
	/// </summary>
	void OnDestroy()
	{
		if(m_bAnimatorSet)
		{
			if(!Application.isPlaying)
			{
				if(m_kAnimatorComponent != null)
				{
					DestroyImmediate(m_kAnimatorComponent);
				}
			}
		}

		CheckRemoveBlurEffect(this);
		CheckRemoveStencil(this);
		SetState(EImageState.E_IMAGE_NORMAL);
		RefreshVisualsInternal();
	}

	/// <summary>
	/// On resume, requests a refresh and runs Update at once, so values are rewritten without
	/// waiting a frame.
	/// </summary>
	void OnApplicationPause(bool bPause)
	{
		if(!bPause)
		{
			RefreshVisuals();
			Update();
		}
	}

	/// <summary>
	/// Performs deferred work in this order: material reprocessing after stencil changes, detection
	/// of animated value changes, the animator reset driven by the parent CanvasGroup, timed
	/// transition progress, deferred blur registration, and finally the refresh countdown. Anything
	/// flagged earlier in the same call is therefore written in that call.
	/// </summary>
	void Update()
	{
		if (m_bNeedToProcessMaterials)
		{
			ProcessImageMaterials(true);
			RefreshVisuals();
			m_bNeedToProcessMaterials = false;
		}

		// Any difference from the last seen value turns the override on; RefreshVisualsInternal
		// turns it off once the value is back to 1.
		if(m_AnimatedBrightness != m_PreviousAnimatedBrightness)
		{
			m_PreviousAnimatedBrightness = m_AnimatedBrightness;
			m_bUpdateAnimatedB = true;
			RefreshVisuals();
		}
		if(m_AnimatedContrast != m_PreviousAnimatedContrast)
		{
			m_PreviousAnimatedContrast = m_AnimatedContrast;
			m_bUpdateAnimatedC = true;
			RefreshVisuals();
		}
		if(m_AnimatedSaturation != m_PreviousAnimatedSaturation)
		{
			m_PreviousAnimatedSaturation = m_AnimatedSaturation;
			m_bUpdateAnimatedS = true;
			RefreshVisuals();
		}
		if(m_AnimatedTint != m_PreviousAnimatedTint)
		{
			m_PreviousAnimatedTint = m_AnimatedTint;
			m_bUpdateAnimatedTint = true;
			RefreshVisuals();
		}

		if(m_kAnimatorComponent != null)
		{
			if(m_kParentCanvasGroup == null)
			{
				// GetComponentsInParent starts with this GameObject, so the first entry on another
				// GameObject is the nearest ancestor CanvasGroup. The search repeats each frame
				// until one is found.
				CanvasGroup[] arrParents = transform.GetComponentsInParent<CanvasGroup>();
				if(arrParents != null)
				{
					for(int i=0; i<arrParents.Length; i++)
					{
						if(gameObject != arrParents[i].gameObject)
						{
							m_kParentCanvasGroup = arrParents[i];
							break;
						}
					}
				}
			}
			if(m_kParentCanvasGroup != null)
			{
				// The animator's State parameter is set back to 1 whenever it reads 0.
				if(m_kAnimatorComponent.isInitialized && m_kAnimatorComponent.GetInteger("State") == 0)
				{
					m_kAnimatorComponent.SetInteger("State", 1);
				}
				// When the parent group becomes fully opaque, the animator gets State 0 and is
				// rebound, and the animated values and overrides are reset so that the next
				// refresh writes neutral values. On the next frame State returns to 1. Dropping
				// back to alpha 0 from 1 arms this reset again.
				if(m_kParentCanvasGroup.alpha == 1f && m_fPreviousParentCanvasGroupAlpha != m_kParentCanvasGroup.alpha)
				{
					m_fPreviousParentCanvasGroupAlpha = m_kParentCanvasGroup.alpha;
					m_kAnimatorComponent.SetInteger("State", 0);
					m_kAnimatorComponent.Rebind();
					m_AnimatedTint = m_PreviousAnimatedTint = Color.black;
					m_AnimatedTint.a = m_PreviousAnimatedTint.a = 1f;
					m_AnimatedBrightness = m_PreviousAnimatedBrightness = 1f;
					m_AnimatedContrast = m_PreviousAnimatedContrast = 1f;
					m_AnimatedSaturation = m_PreviousAnimatedSaturation = 1f;
					m_bUpdateAnimatedB = m_bUpdateAnimatedC = m_bUpdateAnimatedS = true;
					m_bUpdateAnimatedTint = true;
					RefreshVisuals();
				}
				else if(m_kParentCanvasGroup.alpha == 0f && m_fPreviousParentCanvasGroupAlpha == 1f)
				{
					m_fPreviousParentCanvasGroupAlpha = 0f;
				}
			}
		}

		// The timer's linear delta drives the transition. Once it reaches 1,
		// UpdateProgressiveState has finished the transition and the timer is dropped.
		if (m_kProgressiveStateTimer != null)
		{
			float fDelta = m_kProgressiveStateTimer.GetDelta(CustomEase.EaseType.linear_01);
			UpdateProgressiveState(fDelta);
			if (fDelta >= 1.0f)
			{
				m_kProgressiveStateTimer = null;
			}
		}

		// Blur registration flagged by SetState, SetStateProgressive or Awake happens here, once.
		if (m_bCheckAdditionBlurEffect)
		{
			CheckAdditionBlurEffect(this);
			m_bCheckAdditionBlurEffect = false;
		}
		
		// Example: one RefreshVisuals call sets the countdown to 2, so this Update and the next
		// one both write values.
		if (m_bNeedToRefreshVisuals > 0)
		{
			RefreshVisualsInternal();
			m_bNeedToRefreshVisuals--;
		}
	}
}
