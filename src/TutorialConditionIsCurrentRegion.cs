/*
 * Checks whether the region currently in view matches a given region sku. The region is read from
 * the map detail screen if it is present, otherwise from the level being played in ScreenUI.
 */
using UnityEngine;

internal class TutorialConditionIsCurrentRegion : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isCurrentRegion";

	//------------------------------------------------------------------
	private string _regionSku;
	
	//------------------------------------------------------------------
	public TutorialConditionIsCurrentRegion(string regionSku)
	{
		_regionSku = regionSku;
	}
	
	//------------------------------------------------------------------
	public override bool IsMet()
	{
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null)
		{
			ScreenMapDetail mapUI = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenMapDetail>();
			// The map screen takes priority: if it is present, its selected region decides and
			// ScreenUI is not checked.
			if(mapUI != null)
			{
				return mapUI.SelectedRegionSku.Equals(_regionSku);
			}
			
			ScreenUI gameUI = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenUI>();
			if(gameUI != null)
			{
				string levelSku = gameUI.GameScene.CurrentSceneConfig.LevelSku;
				// A level that belongs to no region gives false instead of a comparison.
				if(LevelManager.Instance.getRegionWithLevel(levelSku) != null)
				{
					return LevelManager.Instance.getRegionWithLevel(levelSku).Sku == _regionSku;
				}
			}
		}
		return false;
	}
}
