/*
 * Builds randomized avatar face images by layering tinted textures into a pool of render textures.
 * Start sizes the pool from the background texture, then populate scans Resources for numbered
 * hair, head, eye background and iris textures. GenerateRandomFace fills a shared scratch struct
 * with one key and one light tint per layer, and GenerateFace draws those layers into a target.
 * The coroutines spread this drawing across frames, so _background must be assigned before Start,
 * and populate must run before random generation has anything to draw.
 */
using UnityEngine;

using System.Text;
using System.Collections;
using System.Collections.Generic;

public class AvatarFaceRenderer : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Folder under a Resources directory; every texture key is appended to it for Resources.Load,
    /// both when scanning and when drawing.
    /// </summary>
    private static readonly string PATH = "UI/Assets/Provisional/Faces Test/";

	/// <summary>
	/// Yield interval for both generation coroutines: they pause when the loop index is a multiple
	/// of this, so with 10 a pause follows faces 0, 10, 20 and so on.
	/// </summary>
	public static readonly int MAX_FACES_PER_FRAME = 10;

    private static readonly int MAX_FACES = 250;

	#endregion

	#region Attributes

    /// <summary>
    /// Bottom layer, and the source of size: every render texture and the drawing rect take its
    /// width and height.
    /// </summary>
    public Texture _background;
    /// <summary>
    /// Each layer is kept twice: a dictionary from key to loaded texture, and a list of the same
    /// keys that gives index access for random picks.
    /// </summary>
    private Dictionary<string, Texture> _hair = new Dictionary<string, Texture>();
    private Dictionary<string, Texture> _eyes = new Dictionary<string, Texture>();
    private Dictionary<string, Texture> _eyesBg = new Dictionary<string, Texture>();
    private Dictionary<string, Texture> _faces = new Dictionary<string, Texture>();
    private List<string> _hairKeys = new List<string>();
    private List<string> _eyesKeys = new List<string>();
    private List<string> _eyesBgKeys = new List<string>();
    private List<string> _facesKeys = new List<string>();

	public Material colorModifier;

    public RenderTexture[] _result;

    /// <summary>
    /// Describes one face as a resource key and a tint per layer; keys are names such as hair-03,
    /// relative to PATH.
    /// </summary>
    public struct TFaceInformation
    {
        public string hairKey;
        public Color hairColor;
        public string faceKey;
        public Color faceColor;
        public string eyesBgKey;
        public Color eyesBgColor;
        public string eyesKey;
        public Color eyesColor;
    }

    /// <summary>
    /// Scratch value reused by GenerateRandomFace; because it is a struct, GenerateFace receives a
    /// copy.
    /// </summary>
    private TFaceInformation m_kAuxFaceInformation = new TFaceInformation();

	#endregion

	#region Inherited Methods

    private void Start()
    {
        _result = new RenderTexture[MAX_FACES];
        for (int i = 0; i < MAX_FACES; i++)
        {
            _result[i] = new RenderTexture(_background.width, _background.height, 32); 
            _result[i].Create();
        }

        // Fills the key lists that GenerateRandomFace needs; until this runs, random generation
        // draws nothing.
        populate();
    }

    private void Update()
    {
    }

	#endregion

	#region Methods

	public void populate()
    {
        int i = 1;
        Texture t = null;

        // Clearing first lets populate run again without duplicate keys, which Dictionary.Add
        // would reject with an exception.
        _hair.Clear();
        _hairKeys.Clear();

        _eyes.Clear();
        _eyesKeys.Clear();

        _eyesBg.Clear();
        _eyesBgKeys.Clear();

        _faces.Clear();
        _facesKeys.Clear();

        // Each scan loads consecutive numbers from 01 and stops at the first missing one: with
        // hair-01 and hair-02 present and hair-03 absent, two keys are stored and a later hair-04
        // is never seen.
        do
        {
            string key = "hair-" + AddZerosLeft(i, 2);

            t = Resources.Load<Texture>(PATH + key);
            if (t != null)
            {
                _hairKeys.Add(key);
                _hair.Add(key, t);
            }

            i++;
        }
        while (t != null);

        i = 1;

        do
        {
            string key = "head-" + AddZerosLeft(i, 2);

            t = Resources.Load<Texture>(PATH + key);
            if (t != null)
            {
                _facesKeys.Add(key);
                _faces.Add(key, t);
            }

            i++;
        }
        while (t != null);

        i = 1;

        do
        {
            string key = "eyes-bg-" + AddZerosLeft(i, 2);  

            t = Resources.Load<Texture>(PATH + key);
            if (t != null)
            {
                _eyesBgKeys.Add(key);
                _eyesBg.Add(key, t);
            }

            i++;
        }
        while (t != null); 
        
        i = 1;

        do
        {
            string key = "iris-" + AddZerosLeft(i, 2);  

            t = Resources.Load<Texture>(PATH + key);
            if (t != null)
            {
                _eyesKeys.Add(key);
                _eyes.Add(key, t);
            }

            i++;
        }
        while (t != null); 
    }    

    /// <summary>
    /// Pads a number with leading zeros to at least minDigits characters and never truncates:
    /// AddZerosLeft(7, 2) gives 07 and AddZerosLeft(123, 2) gives 123.
    /// </summary>
    public string AddZerosLeft(int number, int minDigits)
    {
        StringBuilder retVal
            = new StringBuilder(Mathf.Max(number.ToString().Length, minDigits));
        retVal.Append(number.ToString());
        while (retVal.Length < minDigits)
        {
            retVal.Insert(0, '0');
        }
        return retVal.ToString();
    }

    /// <summary>
    /// Redraws every pool slot with a random face, recreating any slot that has become null.
    /// </summary>
    public IEnumerator GenerateRandomFaces()
    {
        int i = 0;

        while (i < MAX_FACES)
        {
            if (_result[i] == null)
            {
                _result[i] = new RenderTexture(_background.width, _background.height, 32);
                _result[i].Create();
            }

            GenerateRandomFace(_result[i]);

            // Index 0 passes this check, so the first pause comes right after face 0 and then
            // after every tenth face.
            if (i % MAX_FACES_PER_FRAME == 0)
            {
				yield return null;
            }

            i++;
        }
    }

    /// <summary>
    /// Draws entry i of facesInformation into slot i of textures and creates missing slots, pausing
    /// as GenerateRandomFaces does; textures must be at least as long as facesInformation.
    /// </summary>
    private IEnumerator GenerateFaces(RenderTexture[] textures, TFaceInformation[] facesInformation)
    {
        int i = 0;

        while (i < facesInformation.Length)
        {
            if (textures[i] == null)
            {
                textures[i] = new RenderTexture(_background.width, _background.height, 32);
                textures[i].Create();
            }

            GenerateFace(textures[i], facesInformation[i]);

            if (i % MAX_FACES_PER_FRAME == 0)
            {
				yield return null;
            }

            i++;
        }
    }

    /// <summary>
    /// The out array is returned at once but filled by the coroutine. StartCoroutine runs it up to
    /// its first yield, so only slot 0 is drawn when this returns, and the other slots appear over
    /// later frames.
    /// </summary>
    private void GenerateMultipleFaces(out RenderTexture[] textures, TFaceInformation[] facesInformation)
    {
        textures = new RenderTexture[facesInformation.Length];
        StartCoroutine(GenerateFaces(textures, facesInformation));
    }

    /// <summary>
    /// Draws the layers bottom to top: background, tinted head, untinted eye background, tinted
    /// iris, tinted hair.
    /// </summary>
    private void GenerateFace(RenderTexture result, TFaceInformation faceInformation)
    {
        result.DiscardContents();    

        Rect rect = new Rect(Vector2.zero,
                             new Vector2(_background.width,
                                         _background.height));

        // Forces a square aspect while drawing and resets the main camera to its automatic aspect
        // at the end, so it keeps following the screen.
        Camera.main.aspect = 1.0f;

        RenderTexture.active = result;

        if (_background != null)
        {
            // The orthographic projection runs from 0 to width and from 0 to height, so the rect,
            // given in pixels, covers the whole target.
            Matrix4x4 matrix = Matrix4x4.Ortho(0, _background.width,
                                               0, _background.height,
                                               -1.0f, 1.0f);
            GL.LoadIdentity();
            GL.LoadProjectionMatrix(matrix);
            // Clears color and depth to transparent black so nothing from an earlier face shows
            // through.
            GL.Clear(true, true, new Color(0, 0, 0, 0));

            Graphics.DrawTexture(rect, _background);

            colorModifier.SetColor("_Color", faceInformation.faceColor);
            Graphics.DrawTexture(rect, Resources.Load<Texture>(PATH + faceInformation.faceKey), colorModifier);

            colorModifier.SetColor("_Color", Color.white);
            // Drawn without colorModifier, so the eye background keeps its own colors.
            Graphics.DrawTexture(rect, Resources.Load<Texture>(PATH + faceInformation.eyesBgKey));

            colorModifier.SetColor("_Color", faceInformation.eyesColor);
            Graphics.DrawTexture(rect, Resources.Load<Texture>(PATH + faceInformation.eyesKey), colorModifier);

            colorModifier.SetColor("_Color", faceInformation.hairColor);
            Graphics.DrawTexture(rect, Resources.Load<Texture>(PATH + faceInformation.hairKey), colorModifier);
        }

        RenderTexture.active = null;

        Camera.main.ResetAspect();
    }

    private void GenerateRandomFace(RenderTexture result)
    {
        // Draws only when every layer has at least one key; otherwise result is left as it was.
        // The integer Random.Range excludes its upper bound, so each pick is a valid index.
        if (_facesKeys.Count > 0 && _eyesBgKeys.Count > 0 && _eyesKeys.Count > 0 && _hairKeys.Count > 0)
        {
            m_kAuxFaceInformation.hairKey = _hairKeys[Random.Range(0, _hairKeys.Count)];
            m_kAuxFaceInformation.hairColor = GetRandomColor(); 
            m_kAuxFaceInformation.eyesKey = _eyesKeys[Random.Range(0, _eyesKeys.Count)];
            m_kAuxFaceInformation.eyesColor = GetRandomColor();
            m_kAuxFaceInformation.eyesBgKey = _eyesBgKeys[Random.Range(0, _eyesBgKeys.Count)];
            m_kAuxFaceInformation.eyesBgColor = GetRandomColor();
            m_kAuxFaceInformation.faceKey = _facesKeys[Random.Range(0, _facesKeys.Count)];
            m_kAuxFaceInformation.faceColor = GetRandomColor();
            
            GenerateFace(result, m_kAuxFaceInformation);
        }
    }

    /// <summary>
    /// Returns an opaque random color with each channel raised to at least 0.65, which gives light
    /// tints: (0.2, 0.9, 0.5) becomes (0.65, 0.9, 0.65).
    /// </summary>
    private Color GetRandomColor()
    {
        float minValue = 0.65f;
        Color color = Random.ColorHSV();

        if (color.r < minValue)
        {
           color.r = minValue; 
        }        
        if (color.g < minValue)
        {
            color.g = minValue;
        }       
        if (color.b < minValue)
        {
            color.b = minValue;
        }

        color.a = 1.0f;

        return color; 
    }

	#endregion
}
