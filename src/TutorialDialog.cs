/*
 * Runs one tutorial conversation as an on-screen dialog that reveals its text character by
 * character. reset supplies the conversation. Each Update reveals a few more characters and
 * rebuilds the text with the unrevealed part made transparent, and when a new sentence begins it
 * sets the speaker's name and which portraits show. OnTap either completes the sentence or
 * advances the conversation. Once the conversation is done, the dialog fades its portraits,
 * removes itself and hides the veil.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDialog : MonoBehaviour
{
    public enum DisplayMode
    {
        WHOLE_SENTENCE,
        WORD,
        CHARACTER
    }

    private Text _characterNameText;
    private Text _sentenceText;
    private Image _portraitR;
    private Image _portraitL;
    private bool _dirty;
    private bool _initialized;
    protected bool _needsVeil;
    protected Conversation _conversation;
    protected int _currentCharacter;

    /// <summary>
    /// Static, so every open dialog queues its portrait fades on the same manager, and each
    /// dialog's Update advances it.
    /// </summary>
    private static VisualFXManager mFXManager = new VisualFXManager();

    /// <summary>
    /// Number of characters revealed per Update call, so the reveal speed follows the frame rate.
    /// </summary>
    private static int SPEED = 3;

    private Image _inputBlocker;
    private IUIFXTrigger[] mButtonSkipFXs;

    /// <summary>
    /// float.MinValue marks that no fade-out has started; Destroy replaces it with the seconds
    /// remaining.
    /// </summary>
    private float _destroyTTL = float.MinValue;

    protected DisplayMode _displayMode = DisplayMode.CHARACTER;

    /// <summary>
    /// A null conversation becomes an empty one, which is already done, so the next Update starts
    /// the fade-out at once.
    /// </summary>
    public void reset(Conversation c = null, bool needsVeil = false)
    {
        if (c == null)
        {
            _conversation = new Conversation();
        }
        else
        {
            _conversation = c;
        }
        
        _currentCharacter = 0;
        _needsVeil = needsVeil;
        if (_needsVeil)
        {

            TutorialManager.Instance.VeilObject(gameObject);
        }
    }

    public Conversation getConversation()
    {
        return _conversation;
    }

    /// <summary>
    /// Sentences store a translation key, so the shown text and every character index below refer
    /// to the translated string.
    /// </summary>
    public string getCurrentText()
    {
        if (getConversation() != null && !getConversation().IsDone())
        {
            Sentence s = getConversation().GetSentence();
            string text = TranslationsManager.Instance.get(s._text);
            return text;
        }
        return string.Empty;
    }

    /// <summary>
    /// Moves the index SPEED characters on, clamped to the text length; if the next '&gt;' comes
    /// before the next '&lt;', the index is inside a tag and jumps past its '&gt;'. For "Hi
    /// &lt;color=red&gt;x&lt;/color&gt;", the index goes from 0 to 3, where the '&lt;' is nearer,
    /// so it stays there. On the next call it reaches 6, finds '&gt;' at 13 before '&lt;' at 15,
    /// and becomes 14, on the x.
    /// </summary>
    private int nextCharacter(int currentCharacter)
    {
        string mystr = getCurrentText();
        currentCharacter += SPEED;
        if (currentCharacter > mystr.Length) currentCharacter = mystr.Length;
        int s = mystr.IndexOf(">", currentCharacter);
        int u = mystr.IndexOf("<", currentCharacter);
        if (s < u || ((s > -1) && (u == -1)))
        {
            currentCharacter = s + 1;
        }

        return currentCharacter;
    }
    /// <summary>
    /// Keeps the first currentCharacter characters as they are and wraps the rest, with its color
    /// tags removed, in a fully transparent color, so the hidden text still takes its final layout
    /// space. If the cut falls inside an open color span, that span is closed first: "Hi
    /// &lt;color=red&gt;xy&lt;/color&gt;" at 15 gives "Hi
    /// &lt;color=red&gt;x&lt;/color&gt;&lt;color=#00000000&gt;y&lt;/color&gt;".
    /// </summary>
    private string processTextSetAlphaTo(string t, int currentCharacter)
    {
        if (currentCharacter >= t.Length)
        {
            return t;
        }

        int lastUnclosedColorOpeningTag = t.LastIndexOf("<color", currentCharacter, currentCharacter + 1);
        int lastPreviousColorClosingTag = t.LastIndexOf("</color>", currentCharacter, currentCharacter + 1);
        int nextColorOpeningTag = t.IndexOf("<color", currentCharacter);
        int nextColorClosingTag = t.IndexOf("</color>", currentCharacter);

        string result = t.Substring(currentCharacter);
        Regex parser = new Regex(@"(<color=\S*?\>|</color>)");
        bool resultHasTags = parser.IsMatch(result);

        result = parser.Replace(result, string.Empty);

        if (lastPreviousColorClosingTag < lastUnclosedColorOpeningTag)
        {
            return t.Substring(0, currentCharacter) + "</color><color=#00000000>" + result + "</color>";
        }

        return t.Substring(0, currentCharacter) + "<color=#00000000>" + result + "</color>";
    }

    /// <summary>
    /// WHOLE_SENTENCE counts as complete at any index, so a tap in that mode always advances to the
    /// next sentence.
    /// </summary>
    protected bool sentenceCompleted()
    {
        return (_currentCharacter >= getCurrentText().Length || _displayMode == DisplayMode.WHOLE_SENTENCE);
    }

    public bool isDone()
    {
        return _conversation.IsDone();
    }

    public void forceUpdate()
    {
        Update();
    }

    /// <summary>
    /// Initializes lazily so the blocker can be set before Awake has run. The InputBlocker object
    /// is expected to carry a CanvasGroup.
    /// </summary>
    public bool blockInput
    {
        set
        {
            if (!_initialized)
                Init();
            _inputBlocker.raycastTarget = value;
            _inputBlocker.GetComponent<CanvasGroup>().blocksRaycasts = value;
        }
    }

    private void Awake()
    {
        if (!_initialized)
            Init();

        // Starts both portraits fully transparent and applies this immediately, so neither shows
        // before the first sentence chooses which side to reveal.
        mFXManager.addAlpha(_portraitL.gameObject, 0, 0f,IEaseFunction.eType.E_LINEAL,false, false, 0, ICrono.eType.E_FIXED);
        mFXManager.addAlpha(_portraitR.gameObject, 0, 0f,IEaseFunction.eType.E_LINEAL,false, false, 0, ICrono.eType.E_FIXED);
		mFXManager.update();
    }

    /// <summary>
    /// Child objects are found by name, so renaming MessageBody, Name, InputBlocker, CharacterArtL,
    /// CharacterArtR, ButtonSkip or TapToContinueLabel leaves the matching field unset.
    /// </summary>
    private void Init()
    {
        _initialized = true;
        _dirty = true;
        Text[] texts = GetComponentsInChildren<Text>();
        for (int i=0; i<texts.Length;++i)
        {
            if (texts[i].gameObject.name == "MessageBody")
            {
                _sentenceText = texts[i];
                _sentenceText.text = string.Empty;
            }
            else if (texts[i].gameObject.name == "Name")
            {
                _characterNameText = texts[i];
                _characterNameText.text = string.Empty;
            }
        }

       

        Image[] images = GetComponentsInChildren<Image>();
        for (int i = 0; i < images.Length; ++i)
        {
            if (images[i].gameObject.name == "InputBlocker")
            {
                images[i].raycastTarget = true;
                _inputBlocker = images[i];
            }
            else if (images[i].gameObject.name == "CharacterArtL")
            {
                _portraitL = images[i];
                // Each portrait gets its own copy of its material, so the tints set later change
                // only this image and not the shared material asset.
                _portraitL.material = Instantiate(_portraitL.material);
            }
            else if (images[i].gameObject.name == "CharacterArtR")
            {
                _portraitR = images[i];
                _portraitR.material = Instantiate(_portraitR.material);
            }
        }

        Transform trans = this.transform.FindChild("ButtonSkip");
        mButtonSkipFXs = trans.GetComponentsInChildren<IUIFXTrigger>();
        for (int ii = 0, c = mButtonSkipFXs.Length; ii < c; ii++)
        {
            mButtonSkipFXs[ii].stop();
        }

        trans = this.transform.FindChild("TapToContinueLabel");
        // This replaces the ButtonSkip triggers, so from here on the field holds the
        // TapToContinueLabel effects that Update plays and OnTap stops.
        mButtonSkipFXs = trans.GetComponentsInChildren<IUIFXTrigger>();
        for (int ii = 0, c = mButtonSkipFXs.Length; ii < c; ii++)
        {
            mButtonSkipFXs[ii].stop();
        }
    }

    private void Update()
    {
        // Advances the reveal by SPEED each frame while the sentence is incomplete; in
        // WHOLE_SENTENCE mode it jumps once to the full length.
        bool update = false;
        if (!sentenceCompleted())
        {
            _currentCharacter = nextCharacter(_currentCharacter);
            update = true;
        }
        else if (_displayMode == DisplayMode.WHOLE_SENTENCE && _currentCharacter != getCurrentText().Length)
        {
            _currentCharacter = getCurrentText().Length;
            update = true;
        }
        
        if ( _dirty || update)
        {
            if (getConversation().GetSentence() != null)
            {
                string t = getCurrentText();
                t = processTextSetAlphaTo(t, _currentCharacter);

                _sentenceText.text = t;            
            }
        }

        if (_dirty && getConversation().GetSentence() != null)
        {
            Sentence s = getConversation().GetSentence();
            if (string.IsNullOrEmpty(s._speaker))
            {
                _characterNameText.text = string.Empty;
                SetNoPortraits();
            }
            else
            {
                Speaker sp = Conversation.GetSpeakerById(s._speaker);
                _characterNameText.text = TranslationsManager.Instance.get(sp._name);

                // ANY is shown on the left, like LEFT; only RIGHT goes to the right portrait.
                bool left = (s._position == Sentence.ePosition.RIGHT) ? false : true;

                if (s._otherSpeaker == null)
                {
                    SetUniquePortrait(left);
                    if (left)
                    {
                        _portraitL.sprite = Conversation.GetSpeakerById(s._speaker)._picture;
                    }
                    else
                    {
                        _portraitR.sprite = Conversation.GetSpeakerById(s._speaker)._picture;
                    }

                    //Update position          
                    GameObject go = TutorialManager.Instance.GetCurrentHighlight();
                    if (go != null)
                    {
                        Vector3 v = go.transform.position;
                        v = CameraManager.GetInstance.SceneCamUI.WorldToScreenPoint(v);
                        // When the highlighted object is in the left third of the screen, a
                        // speaker whose position is ANY moves to the right portrait, and the
                        // speaker's sprite moves with it.
                        if (v.x < Screen.width / 3)
                        {
                            SetUniquePortrait(s._position == Sentence.ePosition.LEFT ? true : false);
                            if (s._position != Sentence.ePosition.LEFT)
                            {
                                _portraitR.sprite = sp._picture;
                            }
                        }
                    }
                }
                else
                {
                    // The current speaker takes the side chosen above and the other speaker takes
                    // the opposite one. SetBothPortraits then shows both and dims the listener.
                    if (left)
                    {
                        _portraitL.sprite = Conversation.GetSpeakerById(s._speaker)._picture;
                        _portraitR.sprite = Conversation.GetSpeakerById(s._otherSpeaker)._picture;
                    }
                    else
                    {
                        _portraitL.sprite = Conversation.GetSpeakerById(s._otherSpeaker)._picture;
                        _portraitR.sprite = Conversation.GetSpeakerById(s._speaker)._picture;
                    }

                    SetBothPortraits(left);
                }
            }

            for (int ii = 0, c = mButtonSkipFXs.Length; ii < c; ii++)
            {
                mButtonSkipFXs[ii].execute();
            }

            _dirty = false;
        }

		mFXManager.update();

        if ( isDone() && _destroyTTL == float.MinValue)
        {
            Destroy();
        }

        // After the 0.5 second fade set by Destroy, the dialog leaves its UI layer, destroys its
        // object and hides the tutorial veil.
        if (_destroyTTL != float.MinValue)
        {
            _destroyTTL -= Time.deltaTime;
            if (_destroyTTL < 0)
            {
                UIManager.Instance.removeElementFromLayer(gameObject);
                // This call resolves to Unity's static Destroy, not to the parameterless method of
                // this class.
                Destroy(gameObject);
                TutorialManager.Instance.HideVeil();
            }
        }
    }

    /// <summary>
    /// Starts the teardown rather than destroying anything. It fades both portraits out and sets
    /// the countdown that Update uses to remove the object.
    /// </summary>
    public void Destroy()
    {
        float time = 0.5f;
        mFXManager.addAlpha(_portraitL.gameObject, time, 0f,IEaseFunction.eType.E_LINEAL,false, false, 0, ICrono.eType.E_FIXED);
        mFXManager.addAlpha(_portraitR.gameObject, time, 0f,IEaseFunction.eType.E_LINEAL,false, false, 0, ICrono.eType.E_FIXED);

        _destroyTTL = time;
    }

    /// <summary>
    /// Fades in only the chosen side over 0.2 seconds and resets its tint to white, which undoes
    /// any dimming from SetBothPortraits.
    /// </summary>
    private void SetUniquePortrait(bool left)
    {
        mFXManager.addAlpha(_portraitL.gameObject, 0.2f, 0f,IEaseFunction.eType.E_QUAD_OUT,false, false, left ? 1 : 0, ICrono.eType.E_FIXED);
        mFXManager.addAlpha(_portraitR.gameObject, 0.2f, 0f,IEaseFunction.eType.E_QUAD_OUT,false, false, left ? 0 : 1, ICrono.eType.E_FIXED);

        (left ? _portraitL : _portraitR).material.color = Color.white;
    }

    private void SetNoPortraits()
    {
		mFXManager.addAlpha(_portraitL.gameObject, 0.2f, 0f,IEaseFunction.eType.E_QUAD_OUT,false, false, 0, ICrono.eType.E_FIXED);
        mFXManager.addAlpha(_portraitR.gameObject, 0.2f, 0f,IEaseFunction.eType.E_QUAD_OUT,false, false, 0, ICrono.eType.E_FIXED);
    }

    /// <summary>
    /// Both portraits become visible. The speaking side stays white and the listening side is
    /// tinted to 40 percent grey.
    /// </summary>
    private void SetBothPortraits(bool left)
    {
        mFXManager.addAlpha(_portraitL.gameObject, 0.2f, 0f, IEaseFunction.eType.E_QUAD_OUT, false, false, 1, ICrono.eType.E_FIXED);
		mFXManager.addAlpha(_portraitR.gameObject, 0.2f, 0f, IEaseFunction.eType.E_QUAD_OUT, false, false, 1, ICrono.eType.E_FIXED);

        (left? _portraitR : _portraitL).material.SetColor("_Color", new Color(0.4f, 0.4f, 0.4f, 1f));
        (left? _portraitL : _portraitR).material.SetColor("_Color", Color.white);
    }

    /// <summary>
    /// A tap on a finished sentence advances the conversation and marks the dialog dirty so Update
    /// redraws the name and portraits. A tap mid-sentence in CHARACTER mode reveals the rest at
    /// once, and in WORD mode it does nothing.
    /// </summary>
    public void OnTap()
    {
        if (_displayMode == DisplayMode.WHOLE_SENTENCE || sentenceCompleted())
        {
            _dirty = true;
            _currentCharacter = 0;
            getConversation().Next();

            for (int ii = 0, c = mButtonSkipFXs.Length; ii < c; ii++)
            {
                mButtonSkipFXs[ii].stop();
            }
        }
        else if (_displayMode == DisplayMode.CHARACTER)
        {
            _currentCharacter = getCurrentText().Length;
            _dirty = true;
        }
    }

    public void OnSkip()
    {
        OnTap();
    }


}
