/*
 * Swaps a model's renderers onto a shared ghost shader and records enough of each material's prior
 * state to undo the swap later. changeToGhost picks which parts of the object's "Model" child are
 * affected, and __setGhostShader swaps the shaders and builds the records. The list it returns is
 * meant to be kept and passed back to setMaterialsToObjects, which restores the saved shader,
 * `_Color` and `_FresnelGhostScale`. Both directions flag the nearest RuneguardShadersUpdater so
 * it refreshes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ModelsUtils
{
	//------------------------------------------------------------------------//
	public struct MaterialToRenderer
	{
		public Renderer renderer;
		public Material material;
		public Shader shader;

		public RuneguardShadersUpdater shadersUpdater;
		public Color defaultColor;

		public float defaultFresnelGhostScale;
	}
	//------------------------------------------------------------------------//
	private static Shader mGhostShader = null;

    //------------------------------------------------------------------------//
    public static List<MaterialToRenderer> changeToGhost(GameObject _go, bool isAvatar = true)
    {
		List<MaterialToRenderer> list = new List<MaterialToRenderer>();

		Debug.Log("Changing materials to transform = " + (_go != null ? _go.name : "null"));

		if (mGhostShader == null)
		{
			mGhostShader = Resources.Load("Shaders/Models/Models Ghost Summon") as Shader;
		}

        if (_go != null)
        {
            // Only the child named exactly "Model" is searched; with no such child or a null
            // object, an empty list is returned.
            Transform modelTransform = _go.transform.Find("Model");

            if (modelTransform != null)
            {
                // The result includes modelTransform itself, but its own parent is not
                // modelTransform, so the parent test below keeps only direct children.
                Transform[] arr = modelTransform.GetComponentsInChildren<Transform>();

                if (isAvatar)
                {
                    foreach (Transform tr in arr)
                    {
                        if (tr.parent == modelTransform)
                        {
                            // The four prefixes cannot match the same name, so each direct child
                            // is processed at most once.
                            if (tr.name.StartsWith("body_"))
                            {
                                list.AddRange(__setGhostShader(tr.gameObject, mGhostShader));
                            }

                            if (tr.name.StartsWith("head_"))
                            {
                                list.AddRange(__setGhostShader(tr.gameObject, mGhostShader));
                            }

                            if (tr.name.StartsWith("overhead_"))
                            {
                                list.AddRange(__setGhostShader(tr.gameObject, mGhostShader));
                            }

                            if (tr.name.StartsWith("weapon_"))
                            {
                                list.AddRange(__setGhostShader(tr.gameObject, mGhostShader));
                            }
                        }
                    }
                }
                else
                {
					// For non-avatars, every renderer under the whole model is considered instead
					// of only the prefixed parts.
					list.AddRange(__setGhostShader(modelTransform.gameObject, mGhostShader));
                }
            }
        }

		return list;
    }
    //------------------------------------------------------------------------//
	private static List<MaterialToRenderer> __setGhostShader(GameObject _go, Shader _ghostShader)
    {
		List<MaterialToRenderer> list = new List<MaterialToRenderer>();

		if (_go != null)
		{
			Renderer[] arr = _go.GetComponentsInChildren<Renderer>();
			
			for (int i = 0; i < arr.Length; ++i)
			{
				// Ground shadows, particle renderers and the animated diffuse shader keep their
				// look while the model is ghosted.
				if(arr[i].transform.parent != null && arr[i].transform.parent.name.Contains("GroundShadows"))
                {
					continue;
                }

				if (arr[i].GetType() == typeof(ParticleSystemRenderer))
				{
					continue;
				}

				if (arr[i].material.shader.name.Equals("Runeguard/Models/Models Difuse Animated"))
				{
					continue;
				}

				// Renderers whose shader name does not start with "Runeguard" are left untouched
				// and get no record.
				if (arr[i].material.shader.name.StartsWith("Runeguard"))
				{
					MaterialToRenderer mr = new MaterialToRenderer();
					mr.renderer = arr[i];
					mr.material = arr[i].material;
					mr.shader = arr[i].material.shader;

					// Looks on the object's children first, then on the object's direct parent; it
					// may stay null, in which case no refresh is requested.
					mr.shadersUpdater = _go.GetComponentInChildren<RuneguardShadersUpdater>();
					if (mr.shadersUpdater == null && _go.transform.parent != null)
					{
						mr.shadersUpdater = _go.transform.parent.GetComponent<RuneguardShadersUpdater>();
					}

					if (mr.renderer.material.HasProperty("_Color"))
					{
						Color color = mr.renderer.material.GetColor("_Color");
						mr.defaultColor = color;
                    }

					if (mr.renderer.material.HasProperty("_FresnelGhostScale"))
					{
						mr.defaultFresnelGhostScale = mr.renderer.material.GetFloat("_FresnelGhostScale");
					}

					list.Add(mr);

					// The swap happens only after the original shader, colour and scale have been
					// stored, so the record holds pre-ghost values.
					arr[i].material.shader = _ghostShader;

					if(mr.shadersUpdater != null)
					{
						mr.shadersUpdater.SetNeedToUpdateForced(true);
					}
				}
			}
		}

		return list;
    }
	//------------------------------------------------------------------------//
	public static void setMaterialsToObjects(List<MaterialToRenderer> data)
	{
		// Restores each record in list order; records with a destroyed or missing material are
		// skipped, and an empty list does nothing.
		for (int i = 0; i < data.Count; ++i)
		{
			MaterialToRenderer mtr = data[i];

			if (mtr.material != null)
			{
				mtr.material.shader = mtr.shader;

				if (mtr.material.HasProperty("_Color"))
				{
					mtr.material.SetColor("_Color", mtr.defaultColor);
				}
				if (mtr.material.HasProperty("_FresnelGhostScale"))
				{
					mtr.material.SetFloat("_FresnelGhostScale", mtr.defaultFresnelGhostScale);
				}

				if (mtr.shadersUpdater != null)
				{
					mtr.shadersUpdater.SetNeedToUpdateForced(true);
				}
			}
		}
	}
	//------------------------------------------------------------------------//

}
