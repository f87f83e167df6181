/*
 * Keeps the renderer materials replaced by ghost effects and reapplies them in one call, then
 * starts a fresh list so the same materials are not reapplied twice.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Scene	// Retains all FX methods
{
	#region UGLY_METHODS
	List<ModelsUtils.MaterialToRenderer> savedMaterials = new List<ModelsUtils.MaterialToRenderer>();
	public void __restoreMaterials()								
	{
		if (savedMaterials != null)
		{
			ModelsUtils.setMaterialsToObjects(savedMaterials);
			savedMaterials = new List<ModelsUtils.MaterialToRenderer>();
		}
	}
	#endregion
}
