/*
 * Represents one entry in the left panel's type list, showing a rune type's icon, its count of
 * unengraved runes, and its translated name and bonus. configure resolves the type by index, fills
 * the icon and count by child name, and keeps the name and bonus text objects for translate. When
 * no rune of the type is free, it greys the entry through UIImageModifier. reload repeats
 * configure with the stored index, and the left panel reads RuneType when the entry is tapped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenCharacterRunesListRuneFilterItem : IScrollBoxItem {

	private RuneManager.TRuneType mRuneTypeStr = null;
	private int mRuneType = -1;
	private GameObject mGORuneTypeText = null;
	private GameObject mGORuneBonus = null;

	public int RuneType { get { return mRuneType; } }
	public RuneManager.TRuneType RuneTypeStr { get { return mRuneTypeStr; } }

	public void configure( int _runeType ){
		mRuneType = _runeType;
		mRuneTypeStr = RuneManager.Instance.getTypeAt( mRuneType );

		if( mRuneTypeStr != null )
		{
			Transform[] childs = gameObject.GetComponentsInChildren< Transform >();
			foreach( Transform t in childs ) 
			{
				if( t.name == "Icon" )
				{ 
					t.GetComponent< RawImage >().texture = (Texture) Resources.Load( "UI/Assets/Icons/icon-glyph-" + mRuneTypeStr.IconName );
				}
				else if( t.name == "Text" )
				{
					t.GetComponent< Text >().text = RuneManager.Instance.countOfTypeNotEngraved( mRuneTypeStr.Sku ).ToString();
				}
				else if( t.name == "RuneType" )
				{
					mGORuneTypeText = t.gameObject;
				}
				else if( t.name == "Bonus" )
				{
					mGORuneBonus = t.gameObject;
				}
			}
		}

		if( GetComponent< UIImageModifier >() != null ){
			GetComponent< UIImageModifier >().AddToImageResources( gameObject );
			// The normal state requires at least one unengraved rune, the same test the left panel
			// uses before it opens a type.
			GetComponent< UIImageModifier >().SetState( RuneManager.Instance.countOfTypeNotEngraved( mRuneTypeStr.Sku ) > 0 ? UIImageModifier.EImageState.E_IMAGE_NORMAL : UIImageModifier.EImageState.E_IMAGE_DISABLED, false, false );
		}

		translate();
	}

	public override void clone( GameObject _go ){
	}

	public void reload() {
		configure( mRuneType );
	}

	public override void translate()
	{
		if( mRuneTypeStr != null )
		{
			if( mGORuneTypeText != null ){
				mGORuneTypeText.GetComponent< Text >().text = TranslationsManager.Instance.get( mRuneTypeStr.Name );
			}
			if( mGORuneBonus != null ){
				mGORuneBonus.GetComponent< Text >().text = TranslationsManager.Instance.get( mRuneTypeStr.BonusAsText );
			}
		}
	}
}
