/*
 * Shows the selected creature's basic stat bars. configure places a CreatureStatsPanel prefab
 * under the child "CreatureBasicMainStatsAnchor" with eight single-value bars. setCreatureSku and
 * translate forward to it and do nothing until configure has created it.
 */
using UnityEngine;
public class ScreenCharacterManagementRightPanel : MonoBehaviour{
	private GameObject mGOBasicStats = null;

	public ScreenCharacterManagementRightPanel(){}
	public void setCreatureSku(string _creatureSku){
		if(mGOBasicStats!=null && mGOBasicStats.GetComponent<CreatureStatsPanel>()!=null){
			// Rune bonuses are shown as increments on top of the base values.
			mGOBasicStats.GetComponent<CreatureStatsPanel>().setValues(_creatureSku,true,IStatBarType.eIncrementType.E_RUNE_AS_INCREMENT);
		}
	}

	public void configure(){
		Transform[] vTransforms = this.gameObject.GetComponentsInChildren<Transform>();
		for(int i=0;i<vTransforms.Length;i++){
			if(vTransforms[i].name == "CreatureBasicMainStatsAnchor"){
				// A new panel is created for each anchor found, so a second configure call adds
				// another copy and the field keeps the newest one.
				mGOBasicStats = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Panels/CreatureStatsPanel"));
				mGOBasicStats.GetComponent<CreatureStatsPanel>().setUp (
					false,
					-1,
					new IStatBarType[]{
						new StatBarTypeLife(IStatBarType.eStatBarType.E_SINGLE),
						new StatBarTypeAttack(IStatBarType.eStatBarType.E_SINGLE),
						new StatBarTypeDefense(IStatBarType.eStatBarType.E_SINGLE),
						new StatBarTypeSpeed(IStatBarType.eStatBarType.E_SINGLE),
						new StatBarTypeCriticalProbability(IStatBarType.eStatBarType.E_SINGLE),
						new StatBarTypeCriticalDamage(IStatBarType.eStatBarType.E_SINGLE),
						new StatBarTypeAccuracy(IStatBarType.eStatBarType.E_SINGLE),
						new StatBarTypeResistance(IStatBarType.eStatBarType.E_SINGLE),
					});
				mGOBasicStats.transform.SetParent(vTransforms[i],false);
			}
		}
	}

	public void translate(){
		if(mGOBasicStats!=null && mGOBasicStats.GetComponent<CreatureStatsPanel>()!=null){
			mGOBasicStats.GetComponent<CreatureStatsPanel>().translate();
		}
	}
}
