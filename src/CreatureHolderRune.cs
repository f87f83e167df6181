/*
 * Manages one rune slot on a creature. configure loads the empty-hole art for a rune shape and
 * records the hole and rune child objects. After that, setRune fills the slot from a RuneManager
 * rune and empty clears it. The recorded hole is shared by the touch, visibility and
 * interactability properties, so configure must run before any of them has an effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatureHolderRune : MonoBehaviour 
{
	#region PROPERTIES ________________________________________________________
	public bool Empty { get { return this.mEmpty; } }
	public string Sku { get { return this.mRuneSku; } }
	/// <summary>
	/// True only when a rune is set and the UI object under the mouse is the hole or lies under it.
	/// </summary>
	public bool Touching
	{
		get
		{
			if( !this.mEmpty )
			{
				GameObject touched = UIUtils.getUnderMouseUIGO();
				return UIUtils.is1stChildOf2nd( touched, this.mGOHole );
			}
			return false;
		}
	}
	public bool HoleVisible
	{
		set
		{
			Transform holeTransform = this.transform.Find( "HoleEmpty" );
			if( holeTransform != null )
			{
				RawImage ri = holeTransform.GetComponent<RawImage>();
				ri.color = new Color( 1.0f, 1.0f, 1.0f, value ? 1.0f : 0.0f );
			}
		}
	}
	/// <summary>
	/// Delegates to the rune, so it does nothing until a rune has been set and configure has found
	/// the hole.
	/// </summary>
	public bool Visible
    {
        set
		{
            if (this.mRune != null && this.mGOHole != null)
            {
                this.mRune.setVisibility(this.mGOHole, value);
            }
        }
    }
	
	/// <summary>
	/// Adds a CanvasGroup where one is missing; blocksRaycasts follows interactable, so a disabled
	/// slot also stops receiving pointer hits.
	/// </summary>
	public bool Interactable
	{
		set
		{
			CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
			if (cg == null)
				cg = gameObject.AddComponent<CanvasGroup>();
			cg.interactable = value;
			cg.blocksRaycasts = value;
			
			if (this.mGOHole != null)
			{
				cg = this.mGOHole.GetComponent<CanvasGroup>();
				if (cg == null)
					cg = this.mGOHole.AddComponent<CanvasGroup>();
				cg.interactable = value;
				cg.blocksRaycasts = value;
			}
		}
	}
	#endregion
	
	#region ATTRIBUTES ________________________________________________________
	private string mRuneSku = null;
	private RuneManager.TRuneShape mShape;
	private GameObject mGOHole;
	private GameObject mGORune;
	private RuneManager.TRune mRune;
	private bool mEmpty = true;
	#endregion

	#region METHODS ___________________________________________________________
	/// <summary>
	/// Copies only the sku; this holder's rune, hole and empty flag stay as they are.
	/// </summary>
	public void getCloned( CreatureHolderRune _src )
	{
		if( _src != null )
		{
			this.mRuneSku = _src.mRuneSku;
		}
	}
	
    /// <summary>
    /// An empty sku or an unknown shape leaves the hole and rune objects unset. The hole texture
    /// name ends with the shape's Path.
    /// </summary>
    public void configure(string _runeShapeSku)
	{
		if(_runeShapeSku.Length > 0 )
		{
			this.mShape = RuneManager.Instance.getShape( _runeShapeSku );
			if( this.mShape != null )
			{
				Transform[] childs = this.gameObject.GetComponentsInChildren<Transform>();
				foreach( Transform child in childs )
				{
					if( child.name == "HoleEmpty" )
					{
						this.mGOHole = child.gameObject;
						
						child.GetComponent<RawImage>().texture = Resources.Load( "UI/Assets/Runes/rune-hole-empty-" + this.mShape.Path ) as Texture;
						child.GetComponent<RawImage>().SetNativeSize();
						child.gameObject.AddComponent<BoxCollider2D>();
						continue;
					}
					if( child.name == "Rune" )
					{
						this.mGORune = child.gameObject;
						continue;
					}
				}
			}
		}
	}
	#endregion
	#region METHODS ___________________________________________________________
	public void setRune(string _runeSku)
	{
		// Needs configure to have found the Rune child; an unknown rune sku leaves the previous
		// contents and sku untouched.
		if( this.mGORune != null )
		{
			this.mRune = RuneManager.Instance.getRune( _runeSku );
			if( this.mRune != null )
			{
				this.mRuneSku = _runeSku;
				this.mGORune.GetComponent<RawImage>().color = Color.white;
                this.mRune.buildIcon( this.mGORune, true );
				this.mEmpty = false;
			}
		}
	}
	
	/// <summary>
	/// The icon is removed but mRune keeps its reference, so Visible can still reach it after
	/// emptying.
	/// </summary>
	public void empty()
	{
		if( this.mRune != null )
			this.mRune.destroy( this.mGORune );
	
		this.mEmpty = true;
		this.mRuneSku = null;
	}
	#endregion
}
