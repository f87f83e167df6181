/*
 * Builds and drives animated props. CreateAnimatedObject equips an instantiated model in place
 * with the AE controller components, an optional ground shadow and a render layer. create looks up
 * a definition by sku, loads the prefab and its ActionsData from Resources, equips the prefab
 * through CreateAnimatedObject and parents it under this object. Playback is then delegated to
 * ActionsManager on that stored model: idle starts an action, Updating polls it and clean clears
 * it.
 */
using UnityEngine;

public class AnimatedObject : MonoBehaviour
{
	private GameObject mObject;
	private AnimatedObjectData mData;

	/// <summary>
	/// True while ActionsManager reports an action currently playing on the stored model.
	/// </summary>
	public bool Updating
	{
		get
		{
			return (ActionsManager.SharedInstance.GetCurrentPlayingAction(mObject, null) != null);
		}
	}

	/// <summary>
	/// Returns the same object it was given, or null for null input. The object must have a direct
	/// child named "Model", which receives the height modifier, optional shadow and layer.
	/// </summary>
	public static GameObject CreateAnimatedObject(GameObject pGO, ActionsData kActionsData, string strLayer, bool bCreateShadow = true)
	{
		GameObject animatedGO = null;
		if (pGO != null)
		{
			animatedGO = pGO;
			AEEventsController controller = animatedGO.AddComponent<AEEventsController>();
			animatedGO.AddComponent<AEParticlesController>();
			animatedGO.AddComponent<AEProjectilesController>();
			animatedGO.AddComponent<AETrailsController>();
			animatedGO.AddComponent<AEDecorationsController>();
			animatedGO.AddComponent<AESceneEffectsController>();
			if (kActionsData != null)
			{
				controller.SetActionsDataRelated(kActionsData);
			}
			GameObject modelGameObject = animatedGO.transform.Find("Model").gameObject;
			CharacterHeightModifier heightModifier = modelGameObject.AddComponent<CharacterHeightModifier>();
			heightModifier.IsCreature = false;
			if (bCreateShadow)
			{
				GameObject shadow = null;
				GameObject shadowPrefab = null;
				// The shadow prefab is loaded only when high-quality shadows are off; with the
				// flag on, no shadow is made.
				if (!GlobalConfiguration.QUALITY_HIGH_SHADOWS)
				{
					shadowPrefab = (GameObject)Resources.Load("Scene/Decorations/GroundShadows/GroundShadows");
				}
				if (shadowPrefab)
				{
					shadow = Object.Instantiate<GameObject>(shadowPrefab);
					shadow.GetComponentInChildren<GroundShadowModifier>().enabled = true;
					if (shadow.GetComponentInChildren<GroundShadowModifierHighQuality>() != null)
					{
						shadow.GetComponentInChildren<GroundShadowModifierHighQuality>().enabled = false;
					}
					shadow.transform.SetParent(modelGameObject.transform, false);
					shadow.transform.localPosition = Vector3.zero;
					shadow.transform.localRotation = Quaternion.identity;
					GroundShadowModifier shadowModifier = shadow.GetComponent<GroundShadowModifier>();
					if (shadowModifier)
					{
						BoxCollider collider = modelGameObject.GetComponent<BoxCollider>();
						// Dividing by the Model's local scale undoes that scale for a shadow
						// parented under the Model. For example, a bounds width of 4 at scale 2
						// becomes 2. The centre's height is forced to zero.
						Vector3 center = collider ? animatedGO.transform.rotation * collider.bounds.center : Vector3.zero;
						center.y = 0f;
						Vector3 size = collider ? collider.bounds.size : Vector3.zero;
						center.x *= 1f / modelGameObject.transform.localScale.x;
						center.y *= 1f / modelGameObject.transform.localScale.y;
						center.z *= 1f / modelGameObject.transform.localScale.z;
						size.x *= 1f / modelGameObject.transform.localScale.x;
						size.y *= 1f / modelGameObject.transform.localScale.y;
						size.z *= 1f / modelGameObject.transform.localScale.z;
						// A missing collider leaves the bounds unread and takes the fallback size.
						if (collider)
						{
							shadowModifier.SetDefaultOffsetAndScale(center, size);
						}
						else
						{
							shadowModifier.SetDefaultOffsetAndScale(Vector3.zero, new Vector3(10f, 1f, 10f));
						}
						controller.SetGroundShadowLogic(shadowModifier);
					}
				}
			}
			UIUtils.setLayer(modelGameObject, strLayer, null, -1, false);
		}
		return animatedGO;
	}

	/// <summary>
	/// Does nothing, leaving the model null, when the sku is unknown or the prefab fails to load.
	/// The model is built without a shadow and on the "Models" layer.
	/// </summary>
	public void create(string _sku)
	{
		if (AnimatedObjectCollection.Instance.exists(_sku))
		{
			this.mData = AnimatedObjectCollection.Instance.get(_sku);
			GameObject prefab = Resources.Load("Scene/Objects/" + this.mData.AnimationPath) as GameObject;
			ActionsData kActionsData = (ActionsData)Resources.Load("Scene/Objects/" + this.mData.FileName + "/ActionsData/" + AEEditorManager.c_strActionsDataDataFile);
			if (prefab != null)
			{
				this.mObject = CreateAnimatedObject(Object.Instantiate<GameObject>(prefab), kActionsData, "Models", false);
				this.mObject.transform.SetParent(base.transform, false);
			}
		}
	}

	/// <summary>
	/// True when _go is this object or any descendant, found by walking up from _go through its
	/// parents.
	/// </summary>
	public bool contains(GameObject _go)
	{
		if (_go != null)
		{
			for (Transform ancestor = _go.transform; ancestor != null; ancestor = ancestor.parent)
			{
				if (ancestor == base.transform)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void idle(float _offset = 0)
	{
		this.__playAction("ACTION_IDLE", false, _offset);
	}

	/// <summary>
	/// Clears actions on the event controller that CreateAnimatedObject attached to the model.
	/// </summary>
	public void clean()
	{
		if (this.mObject != null)
		{
			this.mObject.GetComponent<AEEventsController>().CleanActions();
		}
	}

	private void __playAction(string _action, bool _critical, float _offset = 0)
	{
		ActionsManager.SharedInstance.PlayAction(this.mObject, _action, _critical, 1f, _offset, false, false, -1, "{}");
	}
}
