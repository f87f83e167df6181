/*
 * Builds creature and avatar models at runtime. CreateAnimatorManager loads a prefab from
 * Resources or from an asset bundle and wraps it in an AnimatorManager. It then attaches the AE
 * effect controllers, eye-lid and height components and an optional ground shadow, and swaps
 * element-specific renderers and materials by matching "_Element_" tokens in names.
 * LoadAvatarComplements dresses an avatar that already exists: it instantiates body, weapon, head
 * and overhead prefabs under its Model child and swaps materials tagged with a magic house. Both
 * paths depend on naming conventions: the prefab's folder decides where ActionsData and Materials
 * are looked up, and underscore-delimited tokens decide what is enabled or replaced.
 */
using UnityEngine;

public class CharacterHelper
{
#region ELEMENTS
	/// <summary>
	/// Returns the first configured element whose name appears wrapped in underscores inside the
	/// given name; an empty string means no element token was found. For an element named Water,
	/// "mat_Water_01" yields "Water" but "matWater01" yields empty. The search follows the
	/// configuration index order, so if two element names both match, the lower index wins.
	/// </summary>
	private static string __existsAnElement(string _matName)
	{
		for(int i = 0; i < CreatureConfigurations.Instance.CountElements; i++)
		{
			if (_matName.Contains("_" + CreatureConfigurations.Instance.getElementNameAt(i) + "_"))
				return CreatureConfigurations.Instance.getElementNameAt(i);
		}
		return string.Empty;
	}
#endregion
#region HOUSES OF MAGIC
	/// <summary>
	/// Uses the same underscore-token search over the magic houses. The NO_HOUSE_NAME token is
	/// tried only after every real house, so a name carrying both a real house and that token
	/// reports the real house.
	/// </summary>
	private static string __existsHouseOfMagic(string _magicHouseName)
	{
		for(int i = 0; i < MagicHouseManager.Instance.CountMagicHouses; i++)
		{
			if (_magicHouseName.Contains("_" + MagicHouseManager.Instance.getMagicHouseAt(i).Name + "_"))
				return MagicHouseManager.Instance.getMagicHouseAt(i).Name;
		}
		if(_magicHouseName.Contains("_" + AvatarManager.NO_HOUSE_NAME + "_"))
			return AvatarManager.NO_HOUSE_NAME;
		return string.Empty;
	}
#endregion
	/// <summary>
	/// Chooses the loading source. Without a BundleID the animation path is a Resources path under
	/// Scene/Creatures. With a BundleID it is an asset path inside the bundle under
	/// Assets/Downloadable/Models and needs the .prefab extension. The creature's Element is passed
	/// along so that element-specific parts and materials are picked.
	/// </summary>
	public static AnimatorManager CreateAnimatorManager(CreatureData CreatureData, bool bCreateShadow = true, bool bIsPopupModel = false)
	{		
		string strPath;

		if (string.IsNullOrEmpty(CreatureData.BundleID))
		{
			strPath = "Scene/Creatures/" + CreatureData.AnimationPath;
			return __CreateAnimatorManager(strPath, bCreateShadow, bIsPopupModel, CreatureData.Element);
		}
		else
		{
			strPath = "Assets/Downloadable/Models/" + CreatureData.AnimationPath + ".prefab";
			return __CreateAnimatorManager(strPath, bCreateShadow, bIsPopupModel, CreatureData.Element, CreatureData.BundleID);
		}
	}

	/// <summary>
	/// Overload for callers that already have a Resources path. Passing a null bundle ID sends
	/// every load in the shared builder down the Resources branch. The default empty element skips
	/// the renderer and material swap entirely.
	/// </summary>
	public static AnimatorManager CreateAnimatorManager(string strPath, bool bCreateShadow = true, bool bIsPopupModel = false, string strCreatureElement = "")
	{		
		return __CreateAnimatorManager(strPath, bCreateShadow, bIsPopupModel, strCreatureElement, null);
    }

    /// <summary>
    /// PRIVATE
    /// </summary>
    /// <param name="strPath">The path of the prefab to load (Resource.load)</param>
    /// <param name="bCreateShadow"></param>
    /// <param name="bIsPopupModel"></param>
    /// <param name="strCreatureElement"></param>
    /// <param name="bundleID">If null, it is not an asset bundle. If not null it is.</param>
    private static AnimatorManager __CreateAnimatorManager(string strPath, bool bCreateShadow = true, bool bIsPopupModel = false, string strCreatureElement = "", string bundleID = null)
	{
		GameObject kGOAnimator;
        // Every asset lookup in this method branches on bundleID the same way: bundle loads use
        // the full asset path with its extension, while Resources loads drop the extension.
        if (bundleID != null)
			kGOAnimator = AssetBundles.AssetBundleManagerImpl.Instance.LoadAsset(bundleID, strPath) as GameObject; 
		else
			kGOAnimator = Resources.Load(strPath) as GameObject;

		AnimatorManager kAnimatorManager = new AnimatorManager(kGOAnimator);

		// The controllers go on the Prefab root. Later, the events controller receives the
		// ActionsData and the ground shadow logic, and the decorations controller is triggered
		// only if element ActionsData was found.
		AEEventsController kAEEventsControllerAnimator = kAnimatorManager.Prefab.AddComponent<AEEventsController>();
		AEParticlesController kAEParticlesController    = kAnimatorManager.Prefab.AddComponent<AEParticlesController>();
		AEProjectilesController kAEProjectilesController = kAnimatorManager.Prefab.AddComponent<AEProjectilesController>() as AEProjectilesController;
		AETrailsController kAETrailsController = kAnimatorManager.Prefab.AddComponent<AETrailsController>() as AETrailsController;
        AESceneEffectsController kAESceneEffectsController = kAnimatorManager.Prefab.AddComponent<AESceneEffectsController>() as AESceneEffectsController;
		AEDecorationsController kAEDecorationsController = kAnimatorManager.Prefab.AddComponent<AEDecorationsController>();

		// ActionsData and element Materials are looked up relative to the prefab's folder. For
		// "Scene/Creatures/Foo/Foo" the folder is "Scene/Creatures/Foo", so the base data is
		// expected under "Scene/Creatures/Foo/ActionsData/".
		int iLastFolder              = strPath.LastIndexOf('/');
		string strActionsDataPath    = strPath.Substring(0, iLastFolder);	
	
		ActionsData kActionsData;
		if (bundleID != null)
			kActionsData = AssetBundles.AssetBundleManagerImpl.Instance.LoadAsset(bundleID, strActionsDataPath + "/ActionsData/" + AEEditorManager.c_strActionsDataDataFile + ".asset") as ActionsData;
		else
			kActionsData = (ActionsData)Resources.Load(strActionsDataPath + "/ActionsData/" + AEEditorManager.c_strActionsDataDataFile);

		// The base ActionsData is optional; when the load returns null, the events controller is
		// simply not given any.
		if (kActionsData != null)
			kAEEventsControllerAnimator.SetActionsDataRelated(kActionsData);


        // The prefab must contain a direct child named Model. The height, eye-lid, ground shadow
        // and layer work all target this child.
        GameObject kModel = kAnimatorManager.Prefab.transform.Find("Model").gameObject;
        CharacterHeightModifier kCharacterHeightModifier = kModel.AddComponent<CharacterHeightModifier>();
		CharacterEyeLid kCharacterEyeLid = kModel.AddComponent<CharacterEyeLid>();

		// Every renderer found here casts shadows but receives none.
		Renderer[] kRenderers = kAnimatorManager.Prefab.GetComponentsInChildren<Renderer>();
		
		for(int i = 0; i < kRenderers.Length; i++)
		{
			kRenderers[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
			kRenderers[i].receiveShadows = false;
		}
		
		// The blob ground shadow is created only when a shadow is requested and high-quality
		// shadows are off. With QUALITY_HIGH_SHADOWS true, the prefab stays null and this block
		// does nothing.
		if(bCreateShadow)
		{
			GameObject kGroundShadow = null;
			GameObject kGroundShadowPrefab = null;
			
			if(!GlobalConfiguration.QUALITY_HIGH_SHADOWS)
				kGroundShadowPrefab = Resources.Load("Scene/Decorations/GroundShadows/GroundShadows") as GameObject;
			
			if(kGroundShadowPrefab)
			{
				kGroundShadow = GameObject.Instantiate(kGroundShadowPrefab) as GameObject;

                // The shadow prefab is expected to contain a GroundShadowModifier. That modifier
                // is enabled, and the high-quality variant is disabled if present, so only the
                // simple shadow script runs.
                kGroundShadow.GetComponentInChildren<GroundShadowModifier>().enabled = true;

                GroundShadowModifierHighQuality kGroundScript2 = kGroundShadow.GetComponentInChildren<GroundShadowModifierHighQuality>();
				if (kGroundScript2 != null)
				{
					kGroundScript2.enabled = false;
				}

                // Looks for a bone named Root under Model/<prefab name>/Armature, after removing
                // the "(Clone)" suffix Unity gives instantiated objects. Each step of the path may
                // be missing, and kBoot then stays null.
                Transform kBoot = null;
                string strName = kAnimatorManager.Prefab.name.Replace("(Clone)", string.Empty);
                Transform kEntityTransform = kModel.transform.Find(strName);
                if (kEntityTransform != null)
                {
                    Transform kArmature = kEntityTransform.Find("Armature");
                    if (kArmature != null)
                    {
                        Transform[] kTransforms = kArmature.GetComponentsInChildren<Transform>();
                        if (kTransforms != null)
                        {
                            for (int i = 0; i < kTransforms.Length; i++)
                            {
                                // The name must match exactly, and the first match in hierarchy
                                // order is used.
                                if (kTransforms[i].name.CompareTo("Root") == 0)
                                {
                                    kBoot = kTransforms[i];
                                    break;
                                }
                            }
                        }
                    }
                }

                if (kBoot != null)
                {
                    // A Root bone is passed to the shadow modifier only when one was found;
                    // otherwise the modifier keeps its default behaviour.
                    kGroundShadow.GetComponentInChildren<GroundShadowModifier>().SetIsAttachedToRoot(kBoot);
                }

                // Parenting with worldPositionStays false and then zeroing the local position and
                // rotation puts the shadow at the Model origin, aligned with Model.
                kGroundShadow.transform.SetParent(kModel.transform, false);
                kGroundShadow.transform.localPosition = Vector3.zero;
                kGroundShadow.transform.localRotation = Quaternion.identity;

                // Sizing runs only when the GroundShadowModifier sits on the shadow root itself.
                // Without a BoxCollider on Model, the defaults are a 10 by 1 by 10 box centred at
                // the origin.
                GroundShadowModifier kGroundShadowScript = kGroundShadow.GetComponent<GroundShadowModifier>();
                if ((bool)kGroundShadowScript)
                {
                    BoxCollider kBoxCollider = kModel.GetComponent<BoxCollider>();
                    Vector3 vCenter = Vector3.zero;
                    Vector3 vSize = new Vector3(10f, 1f, 10f);
                    if (kBoxCollider != null)
                    {
                        // The collider's world-space bounds centre is rotated back into Model's
                        // orientation, and its height is zeroed. The centre and size are then
                        // divided by Model's local scale so they are expressed in unscaled Model
                        // space. For example, a size of (4, 2, 6) on a Model scaled by 2 becomes
                        // (2, 1, 3).
                        vCenter = Quaternion.Inverse(kAnimatorManager.Prefab.transform.Find("Model").rotation) * kBoxCollider.bounds.center;
                        vCenter.y = 0f; // Shadow will be height by script.
						vSize = kBoxCollider.bounds.size;
						vCenter.x *= 1f / kModel.transform.localScale.x;
						vCenter.y *= 1f / kModel.transform.localScale.y;
						vCenter.z *= 1f / kModel.transform.localScale.z;
						vSize.x *= 1f / kModel.transform.localScale.x;
						vSize.y *= 1f / kModel.transform.localScale.y;
						vSize.z *= 1f / kModel.transform.localScale.z;

                    }
                    kGroundShadowScript.SetDefaultOffsetAndScale(vCenter, vSize);
					// The events controller is given the shadow script only in this branch, so
					// creatures built without a shadow never receive one.
					kAEEventsControllerAnimator.SetGroundShadowLogic(kGroundShadowScript);
                }
			}
		}
		
		
		// Layer assignment comes after the shadow has been parented under Model, so the shadow is
		// part of the hierarchy passed to setLayer.
		UIUtils.setLayer(kModel, "Models");

		ActionsData kElementActionsData;
        if (bundleID != null)
			kElementActionsData = AssetBundles.AssetBundleManagerImpl.Instance.LoadAsset(bundleID, strActionsDataPath + "/ActionsData/" + AEEditorManager.c_strActionsDataDataFile + "_" + CreatureConfigurations.GetRelatedElement(strCreatureElement) + ".asset") as ActionsData;
		else
        	kElementActionsData = (ActionsData)Resources.Load(strActionsDataPath + "/ActionsData/" + AEEditorManager.c_strActionsDataDataFile + "_" + CreatureConfigurations.GetRelatedElement(strCreatureElement));

		kAEEventsControllerAnimator.SetElementActionsDataRelated(kElementActionsData, CreatureConfigurations.GetRelatedElement(strCreatureElement));

        // Element swapping runs only when an element is given. The renderers are fetched again
        // here, so the set now also includes any ground shadow renderers that were added under
        // Model.
        if (strCreatureElement.Length > 0)
		{
			Renderer[] kAnimationRenderers = kAnimatorManager.Prefab.GetComponentsInChildren<Renderer>();
			
			foreach(Renderer kAnimationRenderer in kAnimationRenderers)
			{
				// Renderers whose names carry the _eyeopen_ or _eyeclose_ tokens are handed to the
				// eye-lid component on Model; a single renderer can match both checks.
				if (kAnimationRenderer.transform.name.Contains("_eyeopen_"))
				{
					kCharacterEyeLid.SetEyeOpenRenderer(kAnimationRenderer);
				}
				if (kAnimationRenderer.transform.name.Contains("_eyeclose_"))
				{
					kCharacterEyeLid.SetEyeCloseRenderer(kAnimationRenderer);
				}
					
				// A renderer whose name carries an element token is shown only when that token
				// equals the creature's related element. Renderers without any token keep their
				// current state. For related element A, parts named "body_A_" and "body_B_" end up
				// enabled and disabled respectively.
				string strEntityElement = __existsAnElement(kAnimationRenderer.transform.name);
				if (strEntityElement != string.Empty)
				{
					if (CreatureConfigurations.GetRelatedElement(strCreatureElement) == strEntityElement)
					{
						kAnimationRenderer.enabled = true;
					}
					else
					{
						kAnimationRenderer.enabled = false;
					}
				}
				
				// Each material whose name has an element token gets that token replaced by the
				// related element and Unity's " (Instance)" suffix removed. The renamed material
				// is then loaded from the Materials folder beside the prefab and cloned; for
				// example, "skin_B_ (Instance)" becomes "skin_A_". When the load fails, the
				// existing material stays in place.
				Material[] mats = kAnimationRenderer.materials;
				
				for(int i = 0; i < mats.Length; i++)
				{
					string strMatElement = __existsAnElement(mats[i].name);
					if (strMatElement != string.Empty)
					{
						string strMatNamePlusElement = mats[i].name.Replace("_" + strMatElement + "_", "_" + CreatureConfigurations.GetRelatedElement(strCreatureElement) + "_");
						strMatNamePlusElement = strMatNamePlusElement.Replace(" (Instance)", string.Empty);

						Material kMat = null;
						Material kRet = null;

						if (bundleID != null)
							kMat = AssetBundles.AssetBundleManagerImpl.Instance.LoadAsset(bundleID, strActionsDataPath + "/Materials/" + strMatNamePlusElement + ".mat") as Material;
						else
						kMat = Resources.Load(strActionsDataPath + "/Materials/" + strMatNamePlusElement) as Material;

						if(kMat != null)
						{
							kRet = Object.Instantiate(kMat) as Material;
						}
						
						if(kRet != null)
						{
							mats[i] = kRet;
						}
					}
				}
				// Renderer.materials hands back an array, so the replacements only take effect
				// once the array is assigned back.
				kAnimationRenderer.materials = mats;
			}
		}
		
		// Decorations are created only when element ActionsData was found, even if base
		// ActionsData was attached earlier.
		if (kElementActionsData != null)
		{
	        kAEDecorationsController.CreateDecorationsFromActionsData();
		}

		return kAnimatorManager;
    }

    /// <summary>
    /// Adds the shader updater to the Model child only once. A later call on the same object leaves
    /// the existing component and its popup and light settings as they were. A null object is
    /// ignored.
    /// </summary>
    public static void PostCreateAnimator(GameObject kAnimatorTemp, bool bIsPopupModel, Transform kLight = null)
	{
		if (kAnimatorTemp != null)
		{
            GameObject kModel = kAnimatorTemp.transform.Find("Model").gameObject;
            if (kModel.GetComponent<RuneguardShadersUpdater>() == null)
            {
                RuneguardShadersUpdater kShadersUpdater = kModel.AddComponent<RuneguardShadersUpdater>();
                kShadersUpdater.SetIsPopupModel(bIsPopupModel, kLight);
			}
		}
	}

    /// <summary>
    /// Searches downward from the requested level for the first prefab that exists, so a level with
    /// no asset falls back to the nearest lower one. Levels below 10 are zero-padded to two digits,
    /// and an optional magic house is appended. For example, path "body_x_lv" with level 3 and
    /// house H tries "body_x_lv03_H", then "body_x_lv02_H", then "body_x_lv01_H". A level of 0 or
    /// less loads nothing and returns null.
    /// </summary>
    private static GameObject CreateAvatarComplement(Transform kParent, string strPath, int iComplementLevel, string strMagicHouse = "")
	{
		GameObject kAvatarComplement = null;
		string strAvatarComplementPath = "";
		GameObject kGoAvatarComplementPrefab = null;
		for(; kGoAvatarComplementPrefab == null && iComplementLevel > 0; iComplementLevel--)
		{
			strAvatarComplementPath = strPath;
			if (iComplementLevel < 10)
			{
				strAvatarComplementPath += "0" + iComplementLevel;
			}
			else
			{
				strAvatarComplementPath += iComplementLevel;
			}
			
			if (strMagicHouse.Length > 0)
			{
				strAvatarComplementPath += "_" + strMagicHouse;
			}

			kGoAvatarComplementPrefab = Resources.Load(strAvatarComplementPath) as GameObject;
		}
		
		if (kGoAvatarComplementPrefab != null)
		{
			Debug.TaggedLog(DebugTags.RESOURCES_TAG, "Create Complement: " + strAvatarComplementPath);
			
			kAvatarComplement = GameObject.Instantiate(kGoAvatarComplementPrefab) as GameObject;
			if (kAvatarComplement != null)
			{
				// The instance takes the parent's layer and is reparented. Its local rotation,
				// scale and position are then reset, so it sits exactly on the parent regardless
				// of where it was instantiated.
				UIUtils.setLayer(kAvatarComplement, LayerMask.LayerToName(kParent.gameObject.layer));
				kAvatarComplement.transform.parent = kParent;
				kAvatarComplement.transform.localRotation = Quaternion.identity;
				kAvatarComplement.transform.localScale = Vector3.one;
				kAvatarComplement.transform.localPosition = Vector3.zero;
			}
		}
		
		return kAvatarComplement;
	}
	
	/// <summary>
	/// Expects an avatar that already has a Model child. Body and weapon are chosen by level, and
	/// head and overhead by index, so strAvatarHead and strAvatarOverHead must parse as integers.
	/// CreateAvatarComplement is never given a magic house here, so the house-specific look comes
	/// only from material swapping.
	/// </summary>
	public static void LoadAvatarComplements(GameObject kAvatar, string strAvatarMagicHouse, string strAvatarGenre, int iAvatarLevel, string strAvatarHead, string strAvatarOverHead, bool bIsPopupModel = false)
	{
		if (kAvatar != null)
		{
			//Body and weapon + Applying magic house
			Transform kModel = kAvatar.transform.Find("Model");
			string strPath = "Scene/Avatar/Complements/Body/body_";
			strPath += strAvatarGenre;
			strPath += "_lv";
			// The body path has the form "Scene/Avatar/Complements/Body/body_<genre>_lv" followed
			// by the padded level.
			GameObject kBody = CreateAvatarComplement(kModel, strPath, iAvatarLevel);
			if ((strAvatarMagicHouse.Length > 0) && (kBody != null))
			{
				//NOTE: Avatars set up by the artists has been done with no magic house specifed in their names
				//so we need to eliminate it.
				int iIndexController = kBody.name.IndexOf("_lv");
				// Instantiated names end in "(Clone)". This removes the five characters starting
				// at "_lv", i.e. "_lv" plus the two level digits, so "body_g_lv03(Clone)" becomes
				// "body_g(Clone)".
				if (iIndexController != -1)
				{
					string strSufix = kBody.name.Substring(iIndexController, 5);
					kBody.name = kBody.name.Replace(strSufix, string.Empty);
				}
				Renderer[] kRenderers = kBody.GetComponentsInChildren<Renderer>();
				
				foreach(Renderer kRenderer in kRenderers)
				{
					// Each material tagged with a magic house has that token swapped for the
					// avatar's house and is reloaded from Complements/Body/Materials as a clone.
					// Materials without a house token, or whose swapped version is missing, are
					// kept. The array is assigned back so the swap takes effect.
					Material[] mats = kRenderer.materials;
					
					for(int i = 0; i < kRenderer.materials.Length; i++)
					{
						string strMagicHouse = __existsHouseOfMagic(kRenderer.materials[i].name);
						if (strMagicHouse != string.Empty)
						{	

							string strMatNamePlusMagicHouse = mats[i].name.Replace("_" + strMagicHouse + "_", "_" + strAvatarMagicHouse + "_");
							
							string strBodyMatPath = "Scene/Avatar/Complements/Body";
							
							strMatNamePlusMagicHouse = strMatNamePlusMagicHouse.Replace(" (Instance)", string.Empty);

							Material kOriginalBodyMaterial = null;

							Material kBodyMaterial = null;

							kOriginalBodyMaterial = Resources.Load(strBodyMatPath + "/Materials/" + strMatNamePlusMagicHouse) as Material;
							if(kOriginalBodyMaterial != null)
							{
								kBodyMaterial = Object.Instantiate(kOriginalBodyMaterial) as Material;
							}																		
							
							if(kBodyMaterial != null)
							{
								mats[i] = kBodyMaterial;
							}
						}
					}
					kRenderer.materials = mats;
				}
			}
			
			strPath = "Scene/Avatar/Complements/Weapon/weapon_";
			strPath += strAvatarGenre;
			strPath += "_lv";
			// The weapon uses the same level fallback and house swap as the body, but reads
			// materials from the Weapon folder.
			GameObject kWeapon = CreateAvatarComplement(kModel, strPath, iAvatarLevel);			
			if ((strAvatarMagicHouse.Length > 0) && (kWeapon != null))
			{
				//NOTE: Avatars set up by the artists has been done with no magic house specifed in their names
				//so we need to eliminate it.
				int iIndexController = kWeapon.name.IndexOf("_lv");
				if (iIndexController != -1)
				{
					string strSufix = kWeapon.name.Substring(iIndexController, 5);
					kWeapon.name = kWeapon.name.Replace(strSufix, string.Empty);
				}
				Renderer[] kRenderers = kWeapon.GetComponentsInChildren<Renderer>();
				
				foreach(Renderer kRenderer in kRenderers)
				{
					Material[] mats = kRenderer.materials;
					
					for(int i = 0; i < kRenderer.materials.Length; i++)
					{
						string strMagicHouse = __existsHouseOfMagic(kRenderer.materials[i].name);
						if (strMagicHouse != string.Empty)
						{	
							
							string strMatNamePlusMagicHouse = mats[i].name.Replace("_" + strMagicHouse + "_", "_" + strAvatarMagicHouse + "_");
							
							string strWeaponMatPath = "Scene/Avatar/Complements/Weapon";
							
							strMatNamePlusMagicHouse = strMatNamePlusMagicHouse.Replace(" (Instance)", string.Empty);

							Material kOriginalWeaponMaterial = null;

							Material kWeaponMaterial = null;

							kOriginalWeaponMaterial = Resources.Load(strWeaponMatPath + "/Materials/" + strMatNamePlusMagicHouse) as Material;
							if(kOriginalWeaponMaterial != null)
							{
								kWeaponMaterial = Object.Instantiate(kOriginalWeaponMaterial) as Material;
							}
							
							if(kWeaponMaterial != null)
							{
								mats[i] = kWeaponMaterial;
							}
						}
					}
					kRenderer.materials = mats;
				}
			}

			// Outside popups, a second weapon instance is created from the same path and level. It
			// is recoloured the same way, given an AvatarFillWeapon component and renamed
			// weapon_fill.
			if (!bIsPopupModel)
			{
				GameObject kWeaponForArm = CreateAvatarComplement(kModel, strPath, iAvatarLevel);
				if (kWeaponForArm)
				{
					if ((strAvatarMagicHouse.Length > 0) && (kWeaponForArm != null))
					{
						Renderer[] kRenderers = kWeaponForArm.GetComponentsInChildren<Renderer>();
						
						foreach(Renderer kRenderer in kRenderers)
						{
							Material[] mats = kRenderer.materials;
							
							for(int i = 0; i < kRenderer.materials.Length; i++)
							{
								string strMagicHouse = __existsHouseOfMagic(kRenderer.materials[i].name);
								if (strMagicHouse != string.Empty)
								{	
									
									string strMatNamePlusMagicHouse = mats[i].name.Replace("_" + strMagicHouse + "_", "_" + strAvatarMagicHouse + "_");
									
									string strWeaponMatPath = "Scene/Avatar/Complements/Weapon";
									
									strMatNamePlusMagicHouse = strMatNamePlusMagicHouse.Replace(" (Instance)", string.Empty);

									Material kOriginalWeaponMaterial = null;
									
									Material kWeaponMaterial = null;

									kOriginalWeaponMaterial = Resources.Load(strWeaponMatPath + "/Materials/" + strMatNamePlusMagicHouse) as Material;
									if(kOriginalWeaponMaterial != null)
									{
										kWeaponMaterial = Object.Instantiate(kOriginalWeaponMaterial) as Material;
									}
									
									if(kWeaponMaterial != null)
									{
										mats[i] = kWeaponMaterial;
									}
								}
							}
							kRenderer.materials = mats;
						}
					}
					
					kWeaponForArm.AddComponent<AvatarFillWeapon>();
					kWeaponForArm.name = "weapon_fill";
				}
			}
			
			strPath = "Scene/Avatar/Complements/Head/head_";
			strPath += strAvatarGenre;
			strPath += "_";
			// Head and overhead put "_" rather than "_lv" before the number, so the parsed index
			// selects the variant, with the same fallback to lower numbers.
			GameObject headGo = CreateAvatarComplement(kModel, strPath, int.Parse(strAvatarHead));
			if (headGo != null)
			{
			//Blinking:
			Transform modelT = headGo.transform.Find("Model");
			CharacterEyeLid kCharacterEyeLid = modelT.gameObject.AddComponent<CharacterEyeLid>();
			
			Renderer[] kAnimationRenderers = modelT.GetComponentsInChildren<Renderer>();
			foreach(Renderer kAnimationRenderer in kAnimationRenderers)
			{
				if (kAnimationRenderer.transform.name.Contains("_eyeopen_"))
				{
					kCharacterEyeLid.SetEyeOpenRenderer(kAnimationRenderer);
				}
				
				if (kAnimationRenderer.transform.name.Contains("_eyeclose_"))
				{
					kCharacterEyeLid.SetEyeCloseRenderer(kAnimationRenderer);
				}
			}
			}
				
			strPath = "Scene/Avatar/Complements/Overhead/overhead_";
			strPath += strAvatarGenre;
			strPath += "_";
			CreateAvatarComplement(kModel, strPath, int.Parse(strAvatarOverHead));
			
			AEEventsController[] kAEEventsControllers = kAvatar.GetComponents<AEEventsController>();
			AEDecorationsController kAEMagicHouseDecorationsController = kAvatar.GetComponent<AEDecorationsController>();
			ActionsData kActionsData = (ActionsData)Resources.Load("Scene/Avatar/ActionsData/" + AEEditorManager.c_strActionsDataDataFile + "_" + strAvatarGenre + "_" + strAvatarMagicHouse);
			if (kActionsData != null)
			{
				for(int i = 0; i < kAEEventsControllers.Length; i++)
				{
					kAEEventsControllers[i].SetActionsDataRelated(kActionsData);
					kAEEventsControllers[i].SetMagicHouseActionsDataRelated(kActionsData, strAvatarMagicHouse);
				}
				kAEMagicHouseDecorationsController.CreateDecorationsFromActionsData();
			}
		}
	}
}
