/*
 * Performs camera transitions by drawing an image of the outgoing view over the screen with OnGUI
 * and fading its alpha to zero while the incoming camera renders underneath. CrossFadePro keeps
 * the old camera rendering live into a RenderTexture during the fade. CrossFade instead grabs one
 * still frame of the screen. Both are coroutines the caller must start, and both switch the audio
 * listener from the old camera to the new one.
 */
using UnityEngine;
using System.Collections;

public class ScreenWipe : MonoBehaviour
{
    public Camera camera1;
    public Camera camera2;
    public AnimationCurve curve;
    private Texture tex;
    private RenderTexture renderTex;
    private Texture2D tex2D;
    private float alpha;
    private bool reEnableListener;
    private Material shapeMaterial;
    private Transform shape;
    private bool useCurve;
    private bool isWorking;

    public enum TransitionType
    {
        Left,
        Right,
        Up,
        Down
    }

    public enum ZoomType
    {
        Grow,
        Shrink
    }

    public static ScreenWipe use;

    void Awake()
    {
        // A second instance only logs and stays enabled, while the static use keeps pointing at
        // the first one.
        if (use)
        {
            Debug.LogWarning("Only one instance of ScreenCrossFadePro is allowed");
            return;
        }
        use = this;
        // The component stays disabled until a transition, so OnGUI is not called while idle;
        // CameraSetup enables it and CameraCleanup disables it.
        enabled = false;
    }

    void OnGUI()
    {
        if (isWorking)
        {
            // The very low depth puts the overlay in front of other OnGUI drawing.
            GUI.depth = -9999999;
            GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
            GUI.DrawTexture(new Rect(0.0f, 0.0f, Screen.width, Screen.height), tex, ScaleMode.ScaleToFit, false, 0);
        }
    }

    private IEnumerator AlphaTimer(float time)
    {
        // rate turns the duration into a per-second step: a 2-second fade lowers t or alpha by 0.5
        // per second and reaches 0 after about 2 seconds.
        var rate = 1 / time;
        if (useCurve)
        {
            // With a curve, alpha is curve(t) as t runs from 1 down to 0, so the curve is read
            // from right to left.
            var t = 1f;
            while (t > 0.0)
            {
                alpha = curve.Evaluate(t);
                t -= Time.deltaTime * rate;
                yield return 0;
            }
        }
        else
        {
            alpha = 1;
            while (alpha > 0)
            {
                yield return 0;
                alpha -= Time.deltaTime * rate;
            }
        }
    }

    private void CameraSetup(Camera cam1, Camera cam2, bool cam1Active, bool enableThis)
    {
        if (enableThis)
        {
            enabled = true;
        }
        cam1.gameObject.SetActive(cam1Active);
        AudioListener l = cam1.GetComponent<AudioListener>();
        if (l)
        {
            // Records whether the old camera's listener was on before switching it off;
            // CameraCleanup reads this flag.
            reEnableListener = l.enabled ? true : false;
            l.enabled = false;
        }
        cam2.gameObject.SetActive(true);
        AudioListener l2 = cam2.GetComponent<AudioListener>();
        if (l2)
        {
            l2.enabled = true;
        }
    }

    private void CameraCleanup(Camera cam1, Camera cam2)
    {
        AudioListener l2 = cam2.GetComponent<AudioListener>();
        if (l2 && reEnableListener)
        {
            l2.enabled = true;
        }
        cam1.gameObject.SetActive(false);
        enabled = false;
    }

    public IEnumerator CrossFadePro(Camera cam1, Camera cam2, float time)
    {
        isWorking = true;
        if (!renderTex)
        {
            renderTex = new RenderTexture(Screen.currentResolution.width, Screen.currentResolution.height, 24);
        }
        // The old camera keeps rendering into renderTex, and that texture is what OnGUI fades out,
        // so the outgoing scene stays animated during the fade.
        cam1.targetTexture = renderTex;
        tex = renderTex;
        CameraSetup(cam1, cam2, true, true);
        yield return StartCoroutine(AlphaTimer(time));
        cam1.targetTexture = null;
        renderTex.Release();
        CameraCleanup(cam1, cam2);
        isWorking = false;
    }

    public IEnumerator CrossFade(Camera cam1, Camera cam2, float time, AnimationCurve _curve)
    {
        isWorking = true;
        this.curve = _curve;
        // useCurve is not reset afterwards, so a later CrossFadePro also follows this curve.
        useCurve = true;
        if (!tex2D)
        {
            tex2D = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        }
        //Grab the pixels to texture
        yield return new WaitForEndOfFrame();
        // ReadPixels runs after the end-of-frame wait, so it copies the fully rendered frame.
        tex2D.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        tex2D.Apply();
        tex = tex2D;
        yield return 0;
        // Passing false deactivates the old camera at once, so only the captured still is shown
        // fading.
        CameraSetup(cam1, cam2, false, true);
        StartCoroutine(AlphaTimer(time));
        // The wait is a fixed time rather than the AlphaTimer coroutine itself, so cleanup runs
        // once time has elapsed, about when alpha reaches 0.
        yield return new WaitForSeconds(time);
        CameraCleanup(cam1, cam2);
        isWorking = false;
    }
}
