using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class that defines the different progress bar backgrounds and values
/// </summary>
public class BarTypes {

	/// <summary>
	/// Type of the progress bar to use
	/// </summary>
	public enum eType
	{
		/// <summary>
		/// Green level progress bar background and colored level progress bar level value
		/// </summary>
		E_INCREMENT,
		/// <summary>
		/// Empty level progress bar background and empty level progress bar level value
		/// </summary>
		E_NONE
	}

	/// <summary>
	/// Sets the progress bar background type
	/// </summary>
	/// <param name="_go">Progress bar background object</param>
	/// <param name="_type">Type of the progress bar background</param>
	public static void setForegroundColor( GameObject _go, eType _type )
	{
		// Swaps the bar sprite: green for an increment, the mask sprite for none.
		switch( _type )
		{
		case eType.E_INCREMENT:
			_go.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/ProgressBars/progbar-greenlife");
			break;	
		case eType.E_NONE:
			_go.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/ProgressBars/progbar-mask");
			break;			
		}
	}

	public static void setStatName( GameObject _go, eType _type )
	{
		// Both types clear the stat name, so the label is always left empty.
		switch( _type )
		{
		case eType.E_INCREMENT:
			_go.GetComponent<Text>().text = string.Empty;
			break;	
		case eType.E_NONE:
			_go.GetComponent<Text>().text = string.Empty;
			break;	
		}
	}
	
	public static void setIconTexture( GameObject _go, eType _type )
	{
		// Only E_NONE changes anything here, hiding the icon through alpha. E_INCREMENT leaves the
		// current alpha as it is.
		switch( _type )
		{
		case eType.E_NONE:
			_go.GetComponent<CanvasGroup>().alpha = 0;
			break;			
		}
	}
}
