using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one evolution line, base through up to two evolutions, each with a category badge and
/// arrows between them, and a glow on the creature given.
/// </summary>
public class UIScrollListFilterTypeCreatureEvolution : UIScrollListFilterTypeCreature {

	private string mSku = null;

	//------------------------------------------------------------------------//
	// CREATION																  //
	//------------------------------------------------------------------------//
	private UIScrollListFilterTypeCreatureEvolution() {
	}

	public UIScrollListFilterTypeCreatureEvolution(
		string _sku, bool _inverse, CreatureStats.eMode _mode) : base() {

		mSku = _sku;
		mManagerQuests = ManagerQuests.getThis();
		mInverse = _inverse;
		mMode = _mode;
	}

	//------------------------------------------------------------------------//
	// ASYNC OPERATIONS														  //
	//------------------------------------------------------------------------//
	/// <summary>
	/// Finds the base sku.
	/// </summary>
	/// <returns>The base sku.</returns>
	/// <param name="_sku">Sku.</param>
	private string __findBaseSku(string _sku) {
		for(int i = 0; i < CreatureManager.Instance.Count; i++) {
			CreatureData creature = CreatureManager.Instance.getBaseCreatureAt(i);
			if(creature.EvolutionSkus.Contains(_sku)) {
				return __findBaseSku(creature.Sku);
			}
		}
		return _sku;
	}

	/// <summary>
	/// Finds the evolution skus.
	/// </summary>
	/// <returns>The evolution skus.</returns>
	/// <param name="sku">Sku.</param>
	private List<string> __findEvolutionSkus(string _baseSku) {
		List<string> result = new List<string>();
		if(_baseSku != null && _baseSku != string.Empty) {

			// Add base creature.
			result.Add(_baseSku);

			// Check first and second evolution.
			CreatureData creature = CreatureManager.Instance.get(_baseSku);
			if(creature != null && creature.FirstEvolutionSku != null && creature.FirstEvolutionSku != string.Empty) {
				result.Add(creature.FirstEvolutionSku);
				_baseSku = creature.FirstEvolutionSku;
			}

			// Check second evolution.
			creature = CreatureManager.Instance.get(_baseSku);
			if(creature != null && creature.FirstEvolutionSku != null && creature.FirstEvolutionSku != string.Empty) {
				result.Add(creature.FirstEvolutionSku);
			}
		}

		return result;
	}

	/// <summary>
	/// Fills the specified box.
	/// </summary>
	/// <param name="_box">Box.</param>
	/// <param name="_selected">Selected.</param>
	public override IEnumerator fill(ScrollBox _box, int _selected) {

		mSelected = _selected;
		mLoaded = false;

		if(_box != null) {

			// Get current creature.
			CreatureData currentCreature = CreatureManager.Instance.get(mSku);
			if(currentCreature != null) {

				// Get base creature.
				string baseSku = __findBaseSku(currentCreature.Sku);

				// Get evolution creatures.
				List<string> evolutionSkus = __findEvolutionSkus(baseSku);
				if(evolutionSkus != null) {

					// Make inverse if necessary.
					if(mInverse) {
						evolutionSkus.Reverse();
					}

					// Go trough all evolution skus.
					for(int i = 0; i < evolutionSkus.Count; ++i) {
					
						// Get prefab.
						GameObject prefab = Resources.Load<GameObject>("UI/Prefabs/Lists/ListCreatureCircularCardVertical");

						// Get category badge.
						GameObject category = null;
						switch(mInverse ? i + 3 - evolutionSkus.Count : i) {

							// Badges go by position: with mInverse the list runs elite first, so
							// position 0 takes the elite badge and position 2 the baby badge, and a
							// shorter line is shifted so its last card is at position 2.
							case 0: {
									if(mInverse) {
										category = Resources.Load<GameObject>("UI/Prefabs/Lists/CreatureCategoryArt/EliteCreature");
									} else {
										category = Resources.Load<GameObject>("UI/Prefabs/Lists/CreatureCategoryArt/BabyCreature");
									}
								}
								break;

							case 1: {
									category = Resources.Load<GameObject>("UI/Prefabs/Lists/CreatureCategoryArt/CoreCreature");
								}
								break;

							case 2: {
									if(mInverse) {
										category = Resources.Load<GameObject>("UI/Prefabs/Lists/CreatureCategoryArt/BabyCreature");
									} else {
										category = Resources.Load<GameObject>("UI/Prefabs/Lists/CreatureCategoryArt/EliteCreature");
									}
								}
								break;

						}

						// Create instance.
						if(prefab != null) {

							// Create base instance.
							GameObject instance = Instantiate(prefab) as GameObject;
							instance.GetComponent<ListCreatureCircularCard>().setUp(evolutionSkus[i], mMode, false, false);
							// Cards and arrows go into the box interleaved in order, so arrows sit
							// between consecutive cards.
							_box.add(instance, true);

							// Badge.
							if(category != null) {

								// Attach badge.
								GameObject badge = Instantiate(category) as GameObject;
								badge.GetComponent<CreatureCategory>().setUp(evolutionSkus[i]);
								badge.transform.SetParent(instance.transform, false);
								// Puts the badge in the card's bottom-right corner: half the card
								// width less half the badge width, and the same for height
								// downwards.
								badge.transform.localPosition = new Vector3((instance.GetComponent<RectTransform>().rect.width * 0.5f) - (badge.GetComponent<RectTransform>().rect.width * 0.5f), (-instance.GetComponent<RectTransform>().rect.height * 0.5f) + (badge.GetComponent<RectTransform>().rect.height * 0.5f), 0.0f);
								UIUtils.uiTrigger(string.Empty, badge);

								// Disable clicks on badges.
								CanvasGroup canvasGroup = badge.GetComponent<CanvasGroup>();
								canvasGroup.interactable = false;
								canvasGroup.blocksRaycasts = false;

								// Check glow on card.
								if(evolutionSkus[i] == currentCreature.Sku) {

									// Set as selected.
									GameObject glow = new GameObject();
									RawImage image = glow.AddComponent<RawImage>();
									image.color = UIUtils.hexStrtoColor("00fff7");
									image.texture = Resources.Load("UI/Assets/FX/circular-glow") as Texture;
									glow.transform.SetParent(instance.transform, false);
									// As first sibling the glow draws behind the card's own
									// graphics.
									glow.transform.SetAsFirstSibling();
									image.SetNativeSize();

									// Disable clicks on badges.
									canvasGroup = glow.AddComponent<CanvasGroup>();
									canvasGroup.interactable = false;
									canvasGroup.blocksRaycasts = false;
								}

								// Evolution arrow?
								if(i < evolutionSkus.Count - 1) {

									// Crea la flecha indicadora.
									GameObject evolveArrow = Resources.Load<GameObject>("UI/Prefabs/Lists/CreatureCategoryArt/EvolveArrowIndicator");
									if(evolveArrow != null) {

										// Create base instance.
										GameObject arrowInstance = Instantiate(evolveArrow) as GameObject;
										_box.add(arrowInstance, true);
									}
								}
							}
						}
					}

				}
			}
		}

		mLoaded = true;
		yield return null;
	}
}
