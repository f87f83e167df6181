using UnityEngine;
using UnityEngine.UI;
using AssetBundles;

/// <summary>
/// IClassName:
/// Class that manages each item of the spell list on the creature spell screen (non-battle menu.)
/// </summary>
public class ListCreatureSpell : IScrollBoxItem
{
	// Public
	public int SpellIdx
	{
		get { return mSpellIdx; }
	}

	// Private
	private int mSpellIdx;
	private GameObject mGOPassive;

	/// <summary>
	/// Called when created, sets references.
	/// </summary>
	private void Awake()
	{
		// GetComponentsInChildren includes this object itself; if several children are named
		// "PassiveFX", the last one found wins.
		Transform[] aList = gameObject.transform.GetComponentsInChildren<Transform>();
		foreach( Transform t in aList ) {
			if( t.name == "PassiveFX" ) {
				mGOPassive = t.gameObject;
			}
		}
	}

	/// <summary>
	/// Configures a spell from a creature.
	/// </summary>
	/// <param name="_creatureSku">Creature sku from which to do it</param>
	/// <param name="_spell">Spell index</param>
	public void configure( string _creatureSku, int _spell )
    {
		// The index is stored before any check, so SpellIdx reports the requested index even when
		// the creature or spell turns out to be invalid and nothing is drawn.
		mSpellIdx = _spell;

		CreatureData data = CreatureManager.Instance.get( _creatureSku );
		if( data != null && _spell >= 0 && _spell < data.CountSpells ) {
			CreatureData.TCreatureSpell cSpell = data.getSpellAt( _spell );
			if( cSpell != null ) {
				string spellSku = cSpell.Sku;
				if( spellSku != string.Empty && spellSku != null && SpellManager.Instance.existsCreatureSpell( spellSku ) ) {

					GameObject spellBackground = null, spell = null;
					Transform[] tr = GetComponentsInChildren<Transform>();
					foreach( Transform t in tr ) {
						if( t.name == "SpellBackground" ) {
							spellBackground = t.gameObject;
						} else if( t.name == "Spell" ) {
							spell = t.gameObject;
						}
					}

					if( spellBackground != null && spell != null ) {
						// A custom picture replaces the background and the icon is hidden by alpha
						// 0, not disabled, so a reused item keeps it invisible until another call
						// changes it.
						if( cSpell.OverrideSpellImage != null && cSpell.OverrideSpellImage != string.Empty ) {
							
							// Custom pictures come from the creature's asset bundle when one
							// exists, otherwise from Resources under the creature folder; a failed
							// load leaves the texture null.
							string assetBundleId = AssetBundleManagerImpl.Instance.GetAssetBundleIDFromPath( data.FileName );
							if( AssetBundleManagerImpl.Instance.IsAssetBundle( assetBundleId ) ) {

								spellBackground.GetComponent<RawImage>().texture = AssetBundleManagerImpl.Instance.LoadAsset( assetBundleId, "Assets/Downloadable/Models/" + data.FileName + "/UI/Spells/" + cSpell.OverrideSpellImage + ".png" ) as Texture;
							} else {
								spellBackground.GetComponent<RawImage>().texture = Resources.Load( "Scene/Creatures/" + data.FileName + "/UI/Spells/" + cSpell.OverrideSpellImage ) as Texture;
							}

							spell.GetComponent<CanvasGroup>().alpha = 0;
						} else {
							// Without a custom picture the background is chosen by element and the
							// icon by the spell's image path; the icon alpha is set back to 1.
							spellBackground.GetComponent<RawImage>().texture = Resources.Load( "UI/Assets/InGame/In Game Spell/Backgrounds/spell-bg-" + data.Element ) as Texture;
							spell.GetComponent<CanvasGroup>().alpha = 1;
							spell.GetComponent<RawImage>().texture = Resources.Load( "UI/Assets/InGame/In Game Spell/Icons/" + SpellManager.Instance.getCreatureSpellCloned( spellSku ).ImagePath ) as Texture;
						}
					}

					// Passive
					if( mGOPassive != null && mGOPassive.GetComponent<CanvasGroup>() != null ) {
						// Passive marking is skipped entirely when the child or its CanvasGroup is
						// absent.
						mGOPassive.GetComponent<CanvasGroup>().alpha = cSpell.Passive ? 1.0f : 0.0f;
						if( mGOPassive.GetComponent<UIFXRotateTo>() != null ) {
							mGOPassive.GetComponent<UIFXRotateTo>().execute( string.Empty );
						}
					}
				}
			}
		}
    }
    /// <summary>
    /// Sets up this object attributes with passed object attributes.
    /// </summary>
    /// <param name="_go">GameObject to pick the settings from.</param>
    public override void clone( GameObject _go )
    {
    }
    /// <summary>
    /// Translates all texts.
    /// </summary>
    public override void translate()
    {
    }
}
