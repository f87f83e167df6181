using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


/// <summary>
/// Clase UI del juego.
/// </summary>
public class ButtonSound:MonoBehaviour {

    //------------------------------------------------------
    // Constants
    //------------------------------------------------------
    public static readonly string[] SOUNDS = {    "Audio/Sounds/PROVISIONAL/click",
                                                "Audio/Sounds/PROVISIONAL/list_limit",
                                                "Audio/Sounds/PROVISIONAL/dull_click",
                                                "Audio/Sounds/PROVISIONAL/disabled_click"};


    /// <summary>
    /// Id del sonido del botón.
    /// </summary>
    [SerializeField]
	public int 		mSFXId;

    //------------------------------------------------
    // Attributes
    //------------------------------------------------
    private Button mButton = null;

	// Use this for initialization
	void Awake () {
        // Buttons play the sound through onClick; objects without a Button fall back to the touch
        // check in Update.
        mButton = gameObject.GetComponent<Button>();
        if (mButton != null)
        {
            // Removed again in OnDestroy so the Button holds no listener to a destroyed object.
            mButton.onClick.AddListener(__click);
        }
	}

    void OnDestroy()
    {
        if(mButton != null)
        {
            mButton.onClick.RemoveListener(__click);
        }
    }
	
	// Update is called once per frame
	void Update () {
        // If Button Compomnent is NOT available, and touch or press
        if(UIUtils.hasPressed() && mButton == null)
        {
            // Get the GO under the touch
            GameObject lOver = UIUtils.getTouchedUIGO();
            if(lOver != null)
            {
                // Check if the object or any parent is the same GO as this script
                for(Transform t = lOver.transform; t != null; t = t.parent)
                {
                    if(t == this.transform)
                    {
                        // Play the sound
                        this.__click();
                        break;
                    }
                }
            }
        }
	}

	private void __click(){
        // mSFXId must index SOUNDS, range 0 to 3; anything else throws.
        GameAudioManager.SharedInstance.PlaySound(ButtonSound.SOUNDS[(int)mSFXId], false, 0.05f);
	}

}
