/*
 * Shows a creature's evolution chain of one to three portraits and reports taps on them. setup
 * copies the sku list and reveals the Single, Double or Triple layout that matches its length. It
 * fills each numbered anchor with a circular card whose state reflects its place relative to the
 * current sku, and stores the cards in mParents. Update matches a pressed UI object against
 * mParents and passes the sku at the same index to the stored callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Evolutions : MonoBehaviour 
{
	#region INTERNAL __________________________________________________________
	private enum ePrefabState
	{
		E_PREV,
		E_CURRENT,
		E_NEXT
	}
	#endregion
	
	#region PROPERTIES ________________________________________________________
	public int Count { get { return (this.mSkus != null ? this.mSkus.Count : 0); } }
	#endregion

	#region ATTRIBUTES ________________________________________________________
	Action<string> mCallbackToSeeCreature = null;
	List<string> mSkus = null;
	List<GameObject> mParents = null;
	#endregion
	
	#region METHODS ___________________________________________________________
	/// <summary>
	/// Gathers the descendants first, leaving out _go itself, then destroys them immediately, so
	/// the anchor is empty before a new card is parented to it in the same frame.
	/// </summary>
	private void __removeChilds( GameObject _go )
	{
		List<GameObject> childs = new List<GameObject>();
	
		Transform[] components = _go.GetComponentsInChildren<Transform>();
		foreach( Transform transf in components )
		{
			if ( _go != transf.gameObject )
			{
				childs.Add( transf.gameObject );
			}
		}
		foreach( GameObject child in childs )
		{
			GameObject.DestroyImmediate( child );
		}
	}
	
	/// <summary>
	/// With zero or more than three skus no layout is revealed, so no cards are built and mParents
	/// stays empty.
	/// </summary>
	public void setup( string _currentSku, List<string> _skus, Action<string> _callbackToSeeCreature )
	{
		this.mCallbackToSeeCreature = _callbackToSeeCreature;
	
		GameObject toBeActivated = null;
		
		if ( this.mParents != null )
		{
			this.mParents.Clear();
		}
		else
		{
			this.mParents = new List<GameObject>();
		}
		
		if ( this.mSkus != null )
		{
			this.mSkus.Clear();
		}
		else
		{
			this.mSkus = new List<string>();
		}
		
		foreach ( string sku in _skus )
		{
			this.mSkus.Add( sku );
		}
		
		Transform[] components = this.gameObject.GetComponentsInChildren<Transform>();
		foreach( Transform transf in components )
		{
			if ( transf.name == "Single" )
			{
				if ( _skus.Count == 1 )
				{
					toBeActivated = transf.gameObject;
					transf.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;
				}
				else
				{
					transf.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
				}
			}
			else if ( transf.name == "Double" )
			{
				if ( _skus.Count == 2 )
				{
					toBeActivated = transf.gameObject;
					transf.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;
				}
				else
				{
					transf.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
				}
			}
			else if ( transf.name == "Triple" )
			{
				if ( _skus.Count == 3 )
				{
					toBeActivated = transf.gameObject;
					transf.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;
				}
				else
				{
					transf.gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
				}
			}
		}
		
		// Walks the list in order: entries before the first match with _currentSku stay E_PREV,
		// the match becomes E_CURRENT, and every later entry becomes E_NEXT. For skus [a, b, c]
		// with current b, a is disabled, b is active and c is normal. If the current sku is
		// absent, every card is disabled.
		ePrefabState state = ePrefabState.E_PREV;
		
		if ( toBeActivated != null )
		{
			for ( int i = 0; i < _skus.Count; ++i )
			{
				if ( state == ePrefabState.E_PREV )
				{
					if ( _skus[i] == _currentSku )
					{
						state = ePrefabState.E_CURRENT;
					}
				}
				else if ( state == ePrefabState.E_CURRENT ) 
				{
					state = ePrefabState.E_NEXT;
				}
				
				components = toBeActivated.GetComponentsInChildren<Transform>();
				foreach( Transform transf in components )
				{
					// Anchors are numbered from 1, so sku i goes to PortraitAnchor(i+1).
					if ( transf.name == "PortraitAnchor" + (i+1).ToString() )
					{
						this.__removeChilds( transf.gameObject );
					
						GameObject circularCard = null;
						circularCard = Resources.Load( "UI/Prefabs/Lists/ListCreatureCircularCard" ) as GameObject;
						if ( circularCard != null )
						{
							GameObject go = GameObject.Instantiate( circularCard ) as GameObject;
							go.GetComponent<ListCreatureCircularCard>().setUp(_skus[i], CreatureStats.eMode.E_NONE, false, false);
							go.transform.SetParent( transf, false );
							go.transform.localScale = Vector3.one;
							go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
							go.GetComponent<ListCreatureCircularCard>().setRankVisibility( false );
							ListCreatureCircularCard icc = go.GetComponent<ListCreatureCircularCard>();
							
							switch( state )
							{
								case( ePrefabState.E_PREV ):
								{
									icc.State = EScrollListElementState.E_DISABLED;
									break;
								}
								case( ePrefabState.E_CURRENT ):
								{
									icc.State = EScrollListElementState.E_ACTIVE;
									break;
								}
								case( ePrefabState.E_NEXT ):
								{
									icc.State = EScrollListElementState.E_NORMAL;
									break;
								}
							}
						
							this.mParents.Add( go );
						}
						break;
					}
				}
			}
		}
	}
	
	void Update()
	{
		if ( this.mCallbackToSeeCreature != null )
		{
			if ( UIUtils.hasPressed() )
			{
				GameObject go = UIUtils.getTouchedUIGO();
				// Stops at the first card that contains the touched object, and the callback
				// receives the sku at that card's index.
				for ( int i = 0; i < this.mParents.Count && i < this.mSkus.Count; ++i )
				{
					if ( UIUtils.is1stChildOf2nd( go, this.mParents[i] ) )
					{
						this.mCallbackToSeeCreature.Invoke( this.mSkus[i] );
						return;
					}
				}
			}
		}
	}
	#endregion
}
