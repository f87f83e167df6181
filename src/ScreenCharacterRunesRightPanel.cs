/*
 * Runs the right panel, which shows the runes engraved on one creature in slots grouped by shape,
 * shows the creature's rune bonus, and reports taps on filled slots. configure builds, for each
 * shape name, a list of slot rune objects and a parallel list of skus, and it finds the bonus
 * widgets. setCreatureSku stores the creature and calls reload, which empties and hides every
 * slot, refills them from the creature's rune holes and shows either bonus stats or the no-bonus
 * text. Update checks each press against the slots and sends a filled slot's sku to the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ScreenCharacterRunesRightPanel : MonoBehaviour {

	/// <summary>
	/// Both dictionaries are keyed by shape name and aligned by index: mSkus[k][i] holds the sku
	/// shown in mGOShapes[k][i], or an empty string for a free slot.
	/// </summary>
	private Dictionary< string, List< GameObject > > mGOShapes = null;
	private Dictionary< string, List< string > > mSkus = null;

	private GameObject mGOTextNoBonus = null;
	private GameObject mGORuneBonus = null;
	private GameObject mGORuneBonusStat1 = null;
	private GameObject mGORuneBonusStat2 = null;

	private string mCreatureSku = null;

	private Action< string, bool > mCallbackWhenRuneSelected = null;

	/// <summary>
	/// Returns the first filled slot in dictionary enumeration order, or null when no slot is
	/// filled.
	/// </summary>
	public GameObject EngravedRune{
		get{
			foreach( KeyValuePair< string, List< GameObject >  > kvp in mGOShapes )
			{
				for( int i = 0; i < kvp.Value.Count; i++ ){
					if( mSkus[ kvp.Key ][i] != string.Empty ){
						return mGOShapes[ kvp.Key ][i];
					}
				}
			}
			return null;
		}
	}
	
	public void reload(){
		// Every sku is reset first so runes removed since the last reload do not stay recorded in
		// their slots.
		foreach( KeyValuePair< string, List< string > > kvp in mSkus )
		{
			for( int i = 0; i < kvp.Value.Count; i++ ){
				kvp.Value[i] = string.Empty;
			}
		}

		__setTransparent();

		if( mGOShapes != null && mSkus != null )
		{
			CreatureData cd = CreatureManager.Instance.get( mCreatureSku );
			if( cd != null )
			{
				var skeys = mGOShapes.Keys.ToList();
				// For each shape, the code walks all holes and fills slots 0, 1 and so on with
				// runes whose shape Name matches. For example, square runes in holes 1 and 4 fill
				// square slots 0 and 1. Runes beyond the number of slots are skipped by the count
				// check.
				foreach( var k in skeys ){
					int count = 0;
					List< CreatureData.TRuneSlot > l = cd.RuneHoles;
					foreach( CreatureData.TRuneSlot rs in cd.RuneHoles )
					{
						if( rs.RuneSku != string.Empty && rs.RuneSku != null )
						{
							RuneManager.TRuneShape rshap = RuneManager.Instance.getShape( rs.RuneShapeSku );
							RuneManager.TRune r = RuneManager.Instance.getRune( rs.RuneSku );
							if( count < mGOShapes[k].Count && r != null && rshap != null && rshap.Name == k )
							{
								mGOShapes[k][count].GetComponent< CanvasGroup >().alpha = 1f;
								r.buildIcon( mGOShapes[k][count], false );
								mSkus[k][count] = rs.RuneSku;
								count++;
							}
						}
					}
				}

				if( mGOTextNoBonus != null && mGORuneBonus != null 
					&& mGORuneBonusStat1 != null && mGORuneBonusStat2 != null )
				{
					float b1 = 0, b2 = 0;
					string stat1 = string.Empty, stat2 = string.Empty;
					cd.getBonus( ref b1, ref stat1, ref b2, ref stat2 );
					// An empty stat1 means no bonus, so only the no-bonus text shows; the second
					// stat is shown only when stat2 is not empty.
					if( stat1 == string.Empty )
					{
						mGORuneBonus.GetComponent< CanvasGroup >().alpha = 0f;
						mGOTextNoBonus.GetComponent< CanvasGroup >().alpha = 1f;
					}else{
						mGOTextNoBonus.GetComponent< CanvasGroup >().alpha = 0f;
						mGORuneBonus.GetComponent< CanvasGroup >().alpha = 1f;
						mGORuneBonusStat1.GetComponent< CanvasGroup >().alpha = 1f;
						mGORuneBonusStat1.GetComponent< ScreenCharacterRunesRunePanelStatInfo >().setAsBonusStatOfRuneSku( b1, stat1 );
						if( stat2 != string.Empty ){
							mGORuneBonusStat2.GetComponent< CanvasGroup >().alpha = 1f;
							mGORuneBonusStat2.GetComponent< ScreenCharacterRunesRunePanelStatInfo >().setAsBonusStatOfRuneSku( b2, stat2 );
						}else{
							mGORuneBonusStat2.GetComponent< CanvasGroup >().alpha = 0f;
						}
					}
				}
			}
		}

		translate();
	}

	/// <summary>
	/// Only the first descendant named "Rune" is recorded, together with an empty sku, so both
	/// lists grow in step.
	/// </summary>
	private void __add( string _name, GameObject _parent ){
		Transform[] childs = _parent.GetComponentsInChildren< Transform >();
		foreach( Transform t in childs ) 
		{
			if( t.name == "Rune" ){
				mGOShapes[ _name ].Add( t.gameObject );
				mSkus[ _name ].Add( string.Empty );
				return;
			}
		}
	}

	private void __setTransparent(){
		if( mGOShapes != null ){
			foreach( KeyValuePair< string, List< GameObject > > kvp in mGOShapes )
			{
				foreach( GameObject go in kvp.Value ){
					var cg = go.GetComponent< CanvasGroup >();
					// A CanvasGroup is added when missing so reload can set alpha on every slot.
					if( cg == null ){ cg = go.AddComponent< CanvasGroup >(); }
					cg.alpha = 0;
				}
			}
		}
	}

	public void configure( Action< string, bool > _callbackWhenRuneSelected ){
		mCallbackWhenRuneSelected = _callbackWhenRuneSelected;
		Transform[] childs = gameObject.GetComponentsInChildren< Transform >();
		int imax = RuneManager.Instance.CountShapes;
		for( int i = 0; i < imax; i++ ) 
		{
			RuneManager.TRuneShape rs = RuneManager.Instance.getShapeAt( i );
			if( rs != null )
			{
				if( mGOShapes == null ){
					mGOShapes = new Dictionary< string, List< GameObject > >();
				}
				if( !mGOShapes.ContainsKey( rs.Name ) ){
					mGOShapes.Add( rs.Name, new List< GameObject >() );
				}
				if( mSkus == null ){
					mSkus = new Dictionary< string, List< string > >();
				}
				if( !mSkus.ContainsKey( rs.Name ) ){
					mSkus.Add( rs.Name, new List< string >() );
				}
				foreach( Transform t in childs ) 
				{
					// An index of 0 means the lowercased child name starts with "slot" plus the
					// shape name. For example, a child named SlotLeaf1 matches a shape named Leaf.
					if( t.name.ToLower().IndexOf( "slot"+rs.Name.ToLower() ) == 0 ){
						__add( rs.Name, t.gameObject );
					}
				}
			}
		}
		foreach( Transform t in childs ) 
		{
			if( t.name == "RuneBonus" ){
				mGORuneBonus = t.gameObject;
			}
			else if( t.name == "RuneBonusStat1" ){
				mGORuneBonusStat1 = t.gameObject;
				// The stat info component is added here so reload can call setAsBonusStatOfRuneSku
				// on it.
				mGORuneBonusStat1.AddComponent< ScreenCharacterRunesRunePanelStatInfo >();
			}
			else if( t.name == "RuneBonusStat2" ){
				mGORuneBonusStat2 = t.gameObject;
				mGORuneBonusStat2.AddComponent< ScreenCharacterRunesRunePanelStatInfo >();
			}
			else if( t.name == "TextNoBonus" ){
				mGOTextNoBonus = t.gameObject;
			}
		}
	}

	public void setCreatureSku( string _creatureSku ){
		mCreatureSku = _creatureSku;
		reload();
	}

	public void unselectAll(){
		if( mGOShapes != null ){
			foreach( KeyValuePair< string, List< GameObject > > kvp in mGOShapes )
			{
				foreach( GameObject go in kvp.Value ){
					// The selection tint sits on the RawImage of each rune object's parent slot.
					go.transform.parent.GetComponent< RawImage >().color = Color.white;
				}
			}
		}
	}

	/// <summary>
	/// This stays inactive until configure has set the callback. It returns at the first slot
	/// containing the touched object, so one press selects at most one slot. A press on an empty
	/// slot is absorbed without changing the selection.
	/// </summary>
	void Update(){
		if( mCallbackWhenRuneSelected != null ){
			if( UIUtils.hasPressed() ){
				GameObject go = UIUtils.getTouchedUIGO();
				if( go != null ){
					foreach( KeyValuePair< string, List< GameObject > > kvp in mGOShapes )
					{
						for( int i = 0; i < kvp.Value.Count; i++ ){
							if( UIUtils.is1stChildOf2nd( go, kvp.Value[ i ] ) ){
								if( mSkus[ kvp.Key ][i] != string.Empty )
								{
									unselectAll();
									kvp.Value[ i ].transform.parent.GetComponent< RawImage >().color = UIUtils.hexStrtoColor("00ff02");
									// False tells the callback the tap came from this panel; the
									// left panel passes true.
									mCallbackWhenRuneSelected( mSkus[ kvp.Key ][i], false );
								}
								return;
							}
						}
					}
				}
			}
		}
	}

	public void translate(){
	}
}
