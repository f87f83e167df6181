/*
 * Attaches prefab decorations to a character model and moves them each frame according to a
 * behaviour chosen by type name. AEDecorationsController loads and parents the prefab, then
 * creates an IDecorationBehaviour subclass through reflection and calls
 * ConfigureDecorationBehaviour, which captures renderers, scales and particle systems before the
 * subclass's ConfigureInternals reads its JSON settings. Every frame the controller's Update calls
 * each behaviour's UpdateBehaviour. The subclass writes a desired offset into m_kNewPosition and
 * then calls the base UpdateBehaviour, which divides that offset by the parent's scale and applies
 * it as the local position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Billboard decoration that turns to match the main camera's orientation. It can pulse alpha and
/// scale on sine cycles, spin around its own forward axis, and shift toward the camera by a
/// fraction of the parent box size.
/// </summary>
public class DecorationBehaviourFaceToCamera : IDecorationBehaviour
{
    private float m_fScaleMin = 0;
    private float m_fScaleAnim;
    private float m_fAlphaMin;
    private float m_fAlphaAnim = 0;
    private float m_fRadius = 0;
    private float m_fRotation = 0;
    /// <summary>
    /// Horizontal extent of the parent's box collider, used to scale Radius into world units; stays
    /// 1.0 when the parent has no BoxCollider.
    /// </summary>
    private float m_fRadiusSize;
    private int m_iAlphaCycleDurationMS = 0;
    private int m_iScaleCycleDurationMS = 0;
    /// <summary>
    /// Accumulated spin angle in degrees. It persists across frames because LookAt resets the
    /// orientation every update.
    /// </summary>
    private float m_fLastRotation = 0;
    private Material[] m_kDecorationMaterials = null;
    /// <summary>
    /// World position captured at configure time. UpdateBehaviour restores it each frame before
    /// applying offsets.
    /// </summary>
    private Vector3 m_kStoredPosition;

    public override string GetBehaviourName
    {
        get { return "DecorationBehaviourFaceToCamera"; }
    }

    public override void ConfigureInternals()
    {
        m_fRadiusSize = 1.0f;
        if (m_kDecorationGO != null)
        {
            m_kStoredPosition = m_kDecorationGO.transform.position;
        }

        // Each Param entry holds four comma-separated values, and the third equals the default
        // this method writes for a missing data key. GetJSONParams exposes them alongside the
        // data.
        m_kDecorationJSONParamsData["Param Scale"] = "0.5,3.0,1.0,false";
        m_kDecorationJSONParamsData["Param Scale Min"] = "0.0,1.0,1.0,false";
        m_kDecorationJSONParamsData["Param Scale Anim"] = "0.0,1.0,0.0,false";

        m_kDecorationJSONParamsData["Param Alpha Min"] = "0.0,1.0,1.0,false";
        m_kDecorationJSONParamsData["Param Alpha Anim"] = "0.0,1.0,0.0,false";
        m_kDecorationJSONParamsData["Param Radius"] = "0.0,1.0,0.0,false";
        m_kDecorationJSONParamsData["Param Rotation"] = "-1.0,1.0,0.0,false";

        // A missing key gets its default written back into the JSON data, so GetJSONData later
        // returns the complete setting set.
        if (!m_kDecorationJSONData.ContainsKey("Scale"))
        {
            m_kDecorationJSONData["Scale"] = "1.0";
        }
        m_fDecorationScale = m_kDecorationJSONData["Scale"].AsFloat;

        if (m_kDecorationMeshRenderers != null)
        {
            for (int i = 0; i < m_kDecorationMeshRenderers.Length; ++i)
            {
                // Scales from the originals captured in ConfigureDecorationBehaviour, so
                // configuring again does not compound the scale.
                m_kDecorationMeshRenderers[i].transform.localScale = m_kDecorationMeshRenderersOriginScales[i] * m_fDecorationScale;
            }
        }

        if (!m_kDecorationJSONData.ContainsKey("Scale Min"))
        {
            m_kDecorationJSONData["Scale Min"] = "1.0";
        }
        m_fScaleMin = m_kDecorationJSONData["Scale Min"].AsFloat;

        if (!m_kDecorationJSONData.ContainsKey("Scale Anim"))
        {
            m_kDecorationJSONData["Scale Anim"] = "0.0";
        }
        m_fScaleAnim = m_kDecorationJSONData["Scale Anim"].AsFloat;
        // Scale Anim is a period in seconds turned into milliseconds, e.g. 0.5 gives a 500 ms
        // pulse; 0 leaves scale pulsing off.
        m_iScaleCycleDurationMS = (int)(1000.0f * m_fScaleAnim);

        if (!m_kDecorationJSONData.ContainsKey("Alpha Min"))
        {
            m_kDecorationJSONData["Alpha Min"] = "1.0";
        }
        m_fAlphaMin = m_kDecorationJSONData["Alpha Min"].AsFloat;

        if (!m_kDecorationJSONData.ContainsKey("Alpha Anim"))
        {
            m_kDecorationJSONData["Alpha Anim"] = "0.0";
        }
        m_fAlphaAnim = m_kDecorationJSONData["Alpha Anim"].AsFloat;
        m_iAlphaCycleDurationMS = (int)(1000.0f * m_fAlphaAnim);

        if (!m_kDecorationJSONData.ContainsKey("Radius"))
        {
            m_kDecorationJSONData["Radius"] = "0.0";
        }
        m_fRadius = m_kDecorationJSONData["Radius"].AsFloat;

        if (!m_kDecorationJSONData.ContainsKey("Rotation"))
        {
            m_kDecorationJSONData["Rotation"] = "0.0";
        }
        m_fRotation = m_kDecorationJSONData["Rotation"].AsFloat;

        if (!m_kDecorationJSONData.ContainsKey("Pivot Position"))
        {
            m_kDecorationJSONData["Pivot Position"] = "0.0,0.0,0.0";
        }
        string pivotValues = m_kDecorationJSONData["Pivot Position"];
        if (pivotValues != null && pivotValues.Length > 0)
        {
            string[] pivotValueSplited = pivotValues.Split(',');
            // Pivot Position must hold three comma-separated numbers with a '.' decimal point.
            m_kPivotPosition.x = float.Parse(pivotValueSplited[0], CultureInfo.InvariantCulture);
            m_kPivotPosition.y = float.Parse(pivotValueSplited[1], CultureInfo.InvariantCulture);
            m_kPivotPosition.z = float.Parse(pivotValueSplited[2], CultureInfo.InvariantCulture);
        }
        else
        {
            m_kPivotPosition = Vector3.zero;
        }

        // Requires the decoration to have a parent; the pivot is made relative to that parent's
        // box collider.
        Transform parentTR = m_kDecorationGO.transform.parent;
        BoxCollider bc = parentTR.GetComponent<BoxCollider>();
        if (bc)
        {
            Vector3 bbPivot = Vector3.zero;
            // The collider size is doubled, and only x is made positive. The pivot's y is measured
            // from the box middle: with size (1,2,1), center (0,1,0) and pivot (0,0,0), bbSize is
            // (2,4,2) and the result is (0,1,0)+(0,-2,0) = (0,-1,0).
            Vector3 bbSize = bc.size * 2;
            if (bbSize.x < 0) {
                bbSize.x *= -1;
            }
            // Radius size takes the larger of the doubled x and z, e.g. 4 for a bbSize of (2,4,3).
            m_fRadiusSize = bbSize.x;
            if (bbSize.z > bbSize.x) {
                m_fRadiusSize = bbSize.z;
            }

            bbPivot += bc.center;
            bbPivot += new Vector3(bbSize.x * m_kPivotPosition.x, bbSize.y * (m_kPivotPosition.y - 0.5f), bbSize.z * m_kPivotPosition.z);

            m_kPivotPosition = bbPivot;
        }
    }

    public override void UpdateBehaviour()
    {
        float fCycle = 0;
        if (m_iAlphaCycleDurationMS > 0)
        {
            // Phase in [0,1] within the alpha cycle, e.g. Time.time 2.35 s with a 1000 ms cycle
            // gives 2350 % 1000 = 350, so the phase is 0.35.
            fCycle = (float)(((int)(Time.time * 1000.0f)) % m_iAlphaCycleDurationMS) / (float)(m_iAlphaCycleDurationMS);
            if (fCycle < 0.0)
            {
                fCycle = 0.0f;
            }
            if (fCycle > 1.0)
            {
                fCycle = 1.0f;
            }
        }

        float fScaleCycle = 0;
        if (m_iScaleCycleDurationMS > 0)
        {
            fScaleCycle = (float)(((int)(Time.time * 1000.0f)) % m_iScaleCycleDurationMS) / (float)(m_iScaleCycleDurationMS);
            if (fScaleCycle < 0.0)
            {
                fScaleCycle = 0.0f;
            }
            if (fScaleCycle > 1.0)
            {
                fScaleCycle = 1.0f;
            }
        }

        // Returning to the stored world position first keeps the camera-direction offset below
        // from accumulating frame after frame.
        m_kDecorationGO.transform.position = m_kStoredPosition;

        m_kNewPosition = m_kPivotPosition;

        if (m_fAlphaAnim > 0.0f)
        {
            for (int i = 0; i < m_kDecorationMeshRenderers.Length; ++i)
            {
                // Sine mapped to 0..1 blends between Alpha Min and 1, e.g. Alpha Min 0.2 gives 1.0
                // at phase 0.25 and 0.2 at phase 0.75. The same alpha goes to every renderer's
                // material.
                m_kNewColor.a = m_fAlphaMin + (1.0f - m_fAlphaMin) * ((Mathf.Sin(fCycle * 2.0f * Mathf.PI) + 1.0f) * 0.5f);
                m_kDecorationMeshRenderers[i].material.SetColor("_Color", m_kNewColor);
            }
        }

        if (m_fScaleAnim > 0.0f)
        {
            // Same sine blend as alpha, running from Scale Min up to the full configured scale.
            float fAuxScaleAnim = m_fScaleMin + (1.0f - m_fScaleMin) * ((Mathf.Sin(fScaleCycle * 2.0f * Mathf.PI) + 1.0f) * 0.5f);
            if (m_kDecorationMeshRenderers != null)
            {
                for (int i = 0; i < m_kDecorationMeshRenderers.Length; ++i)
                {
                    m_kDecorationMeshRenderers[i].transform.localScale = m_kDecorationMeshRenderersOriginScales[i] * m_fDecorationScale * fAuxScaleAnim;
                }
            }
        }

        if (Camera.main != null)
        {
            // Aims along the camera's own forward and up directions, not at the camera's position,
            // so every billboard faces the same way.
            m_kDecorationGO.transform.LookAt(m_kDecorationGO.transform.position + Camera.main.transform.rotation * Vector3.forward, Camera.main.transform.rotation * Vector3.up);

            if (m_fRotation != 0.0f)
            {
                // Rotation is in turns per second, e.g. 0.5 adds 180 degrees per second scaled by
                // the frame time. Wrapping by 360 keeps the angle between -360 and 360.
                m_fLastRotation += m_fRotation * 360.0f * Time.deltaTime;
                if (m_fLastRotation > 360.0f)
                {
                    m_fLastRotation -= 360.0f;
                }
                if (m_fLastRotation < -360.0f)
                {
                    m_fLastRotation += 360.0f;
                }

                m_kDecorationGO.transform.RotateAround(m_kDecorationGO.transform.position, m_kDecorationGO.transform.forward, m_fLastRotation);
            }

            if (m_fRadius > 0.0f)
            {
                // Normalizes before zeroing y, so the horizontal step gets shorter when the camera
                // is above or below. With Radius 0.5 and radius size 4, the full step is 2 units.
                Vector3 kDir = Camera.main.transform.position - m_kDecorationGO.transform.position;
                kDir.Normalize();
                kDir.y = 0;

                m_kNewPosition += kDir * m_fRadius * m_fRadiusSize;

                m_kDecorationGO.transform.position += m_kNewPosition;
            }
        }

        base.UpdateBehaviour();
    }
}

/// <summary>
/// Decoration that circles around a pivot on the parent's bounding box, using a yaw orbit in the
/// horizontal plane plus a vertical bob from the pitch setting. The size of both comes from the
/// collider size.
/// </summary>
public class DecorationBehaviourOrbit : IDecorationBehaviour
{
    private float m_fYaw;
    private float m_fPitch;
    private float m_fMirror;
    private Vector3 m_kBBSize;
    private Transform m_kModel;

    public override string GetBehaviourName
    {
        get { return "DecorationBehaviourOrbit"; }
    }

    public override void ConfigureInternals()
    {
        m_kDecorationJSONParamsData["Param Scale"] = "0.5,10.0,1.0,false";
        m_kDecorationJSONParamsData["Param Duration"] = "0.25,8.0,1.0,false";
        m_kDecorationJSONParamsData["Param Yaw"] = "-1.0,1.0,1.0,false";
        m_kDecorationJSONParamsData["Param Pitch"] = "-1.0,1.0,0.0,false";
        // Mirror is the only entry whose fourth value is true; it flips the orbit's x side only
        // when the value is exactly 1.0.
        m_kDecorationJSONParamsData["Param Mirror"] = "0.0,1.0,0.0,true";

        if (!m_kDecorationJSONData.ContainsKey("Scale"))
        {
            m_kDecorationJSONData["Scale"] = "1.0";
        }
        m_fDecorationScale = m_kDecorationJSONData["Scale"].AsFloat;

        if (m_kDecorationMeshRenderers != null)
        {
            for (int i = 0; i < m_kDecorationMeshRenderers.Length; ++i)
            {
                m_kDecorationMeshRenderers[i].transform.localScale = m_kDecorationMeshRenderersOriginScales[i] * m_fDecorationScale;
            }
        }

        if (!m_kDecorationJSONData.ContainsKey("Duration"))
        {
            m_kDecorationJSONData["Duration"] = "1.0";
        }
        // Duration in seconds becomes the cycle length in milliseconds, e.g. 1.5 gives 1500 ms per
        // full turn. UpdateBehaviour uses it as a modulus.
        m_iDecorationCycleDurationMS = (int)(1000.0f * m_kDecorationJSONData["Duration"].AsFloat);
            
        if (!m_kDecorationJSONData.ContainsKey("Yaw"))
        {
            m_kDecorationJSONData["Yaw"] = "1.0";
        }
        m_fYaw = m_kDecorationJSONData["Yaw"].AsFloat;

        if (!m_kDecorationJSONData.ContainsKey("Pitch"))
        {
            m_kDecorationJSONData["Pitch"] = "0.0";
        }
        m_fPitch = m_kDecorationJSONData["Pitch"].AsFloat;

        if (!m_kDecorationJSONData.ContainsKey("Mirror"))
        {
            m_kDecorationJSONData["Mirror"] = "0.0";
        }
        m_fMirror = m_kDecorationJSONData["Mirror"].AsFloat;

        if (!m_kDecorationJSONData.ContainsKey("Pivot Position"))
        {
            m_kDecorationJSONData["Pivot Position"] = "0.0,0.0,0.0";
        }
        string pivotValues = m_kDecorationJSONData["Pivot Position"];
        if (pivotValues != null && pivotValues.Length > 0)
        {
            string[] pivotValueSplited = pivotValues.Split(',');
            m_kPivotPosition.x = float.Parse(pivotValueSplited[0], CultureInfo.InvariantCulture);
            m_kPivotPosition.y = float.Parse(pivotValueSplited[1], CultureInfo.InvariantCulture);
            m_kPivotPosition.z = float.Parse(pivotValueSplited[2], CultureInfo.InvariantCulture);
        }
        else
        {
            m_kPivotPosition = Vector3.zero;
        }

        // Publishes the raw pivot, before box conversion, to a shared static, so the Orbit
        // behaviour configured last sets that value.
        AE3DAxis.s_kGlobalPosition = m_kPivotPosition;

        bool bFirst = true;
        bool bExit = true;

        m_kModel = m_kDecorationGO.transform;
        // Climbs the ancestors to the first one with a BoxCollider. If that is the immediate
        // parent, its size sets the orbit size and the pivot is converted as in the other
        // behaviours. A collider found higher up gives unit size and leaves the pivot raw. With no
        // collider at all, m_kBBSize stays at its default.
        while (bExit)
        {
            m_kModel = m_kModel.parent;
            if (m_kModel == null)
            {
                break;
            }

            BoxCollider bc = m_kModel.GetComponent<BoxCollider>();
            if (bc)
            {
                if (bFirst)
                {
                    Vector3 bbPivot = Vector3.zero;
                    m_kBBSize = bc.size;

                    Vector3 bbSize = bc.size * 2;
                    if (bbSize.x < 0)
                    {
                        bbSize.x *= -1;
                    }

                    bbPivot += bc.center;
                    bbPivot += new Vector3(bbSize.x * m_kPivotPosition.x, bbSize.y * (m_kPivotPosition.y - 0.5f), bbSize.z * m_kPivotPosition.z);

                    m_kPivotPosition = bbPivot;
                }
                else
                {
                    m_kBBSize = Vector3.one;
                }

                bExit = false;
            }
            bFirst = false;
        }
    }

    public override void UpdateBehaviour()
    {
        // Phase in [0,1] within the Duration cycle; one cycle makes a full 360-degree yaw and
        // pitch turn.
        float fCycle = (float)(((int)(Time.time * 1000.0f)) % m_iDecorationCycleDurationMS) / (float)(m_iDecorationCycleDurationMS);
        if (fCycle < 0.0)
        {
            fCycle = 0.0f;
        }
        if (fCycle > 1.0)
        {
            fCycle = 1.0f;
        }

        float fYawSign = 1.0f;
        if (m_fYaw < 0)
        {
            fYawSign = -1.0f;
        }

        float fPitchSign = 1.0f;
        if (m_fPitch < 0)
        {
            fPitchSign = -1.0f;
        }

        float fMirrorSign = 1.0f;
        // Only an exact 1.0 mirrors; values such as 0.5 leave the orbit unmirrored.
        if (m_fMirror == 1.0f)
        {
            fMirrorSign = -1.0f;
        }

        float fAuxYaw = 360.0f * fCycle * fYawSign;
        float fAuxPitch = 360.0f * fCycle * fPitchSign;

        Quaternion kRotationYaw = Quaternion.Euler(0.0f, fAuxYaw, 0.0f);
        Quaternion kRotationPitch = Quaternion.Euler(fAuxPitch, 0.0f, 0.0f);

        m_kNewPosition.x = 0;
        // Rotating (0, h, 0) about x and keeping only y leaves h·cos(angle), a vertical bob. With
        // box height 2 and Pitch 0.5, y goes from 1 at phase 0 to -1 at phase 0.5.
        m_kNewPosition.y = m_kBBSize.y * Mathf.Abs(m_fPitch);
        m_kNewPosition.z = 0;
        m_kNewPosition = kRotationPitch * m_kNewPosition;
        m_kNewPosition.x = 0;
        m_kNewPosition.z = 0;

        // Starts at (box x · |Yaw| · mirror, 0, box z · |Yaw| · sign) and rotates it about y,
        // giving a flat ellipse-like path whose radius scales with |Yaw|.
        m_kNewPosition2.x = m_kBBSize.x * Mathf.Abs(m_fYaw) * fMirrorSign;
        m_kNewPosition2.y = 0;
        m_kNewPosition2.z = m_kBBSize.z * Mathf.Abs(m_fYaw) * fYawSign;
        m_kNewPosition2 = kRotationYaw * m_kNewPosition2;
        m_kNewPosition2.y = 0;

        m_kNewPosition = (m_kNewPosition2 + (m_kNewPosition * fPitchSign));

        // Undoing the parent's rotation keeps the orbit aligned to world axes even when the model
        // turns, before the offset is added to the pivot.
        m_kNewPosition = Quaternion.Inverse(m_kDecorationGO.transform.parent.rotation) * m_kNewPosition;
        m_kNewPosition = m_kNewPosition + m_kPivotPosition;

        base.UpdateBehaviour();
    }
}

/// <summary>
/// Decoration fixed at a pivot on the parent's box collider, with only a configurable scale.
/// </summary>
public class DecorationBehaviourStatic : IDecorationBehaviour
{
    public override string GetBehaviourName
    {
        get { return "DecorationBehaviourStatic"; }
    }

    public override void ConfigureInternals()
    {
        m_kDecorationJSONParamsData["Param Scale"] = "0.5,3.0,1.0,false";

        if (!m_kDecorationJSONData.ContainsKey("Scale"))
        {
            m_kDecorationJSONData["Scale"] = "1.0";
        }
        m_fDecorationScale = m_kDecorationJSONData["Scale"].AsFloat;

        if (m_kDecorationMeshRenderers != null)
        {
            for (int i = 0; i < m_kDecorationMeshRenderers.Length; ++i)
            {
                m_kDecorationMeshRenderers[i].transform.localScale = m_kDecorationMeshRenderersOriginScales[i] * m_fDecorationScale;
            }
        }

        if (!m_kDecorationJSONData.ContainsKey("Pivot Position"))
        {
            m_kDecorationJSONData["Pivot Position"] = "0.0,0.0,0.0";
        }
        string pivotValues = m_kDecorationJSONData["Pivot Position"];
        if (pivotValues != null && pivotValues.Length > 0)
        {
            string[] pivotValueSplited = pivotValues.Split(',');
            m_kPivotPosition.x = float.Parse(pivotValueSplited[0], CultureInfo.InvariantCulture);
            m_kPivotPosition.y = float.Parse(pivotValueSplited[1], CultureInfo.InvariantCulture);
            m_kPivotPosition.z = float.Parse(pivotValueSplited[2], CultureInfo.InvariantCulture);
        }
        else
        {
            m_kPivotPosition = Vector3.zero;
        }

        // Same box-relative pivot conversion as the billboard behaviour; without a BoxCollider on
        // the parent the raw pivot values are used as the offset.
        Transform parentTR = m_kDecorationGO.transform.parent;
        BoxCollider bc = parentTR.GetComponent<BoxCollider>();
        if (bc)
        {
            Vector3 bbPivot = Vector3.zero;
            Vector3 bbSize = bc.size * 2;
            if (bbSize.x < 0)
            {
                bbSize.x *= -1;
            }

            bbPivot += bc.center;
            bbPivot += new Vector3(bbSize.x * m_kPivotPosition.x, bbSize.y * (m_kPivotPosition.y - 0.5f), bbSize.z * m_kPivotPosition.z);

            m_kPivotPosition = bbPivot;
        }
    }

    public override void UpdateBehaviour()
    {
        // Re-sent every frame so the base call can cancel the parent's current scale.
        m_kNewPosition = m_kPivotPosition;

        base.UpdateBehaviour();
    }
}

/// <summary>
/// Base for decoration behaviours. Subclasses fill m_kNewPosition (plus scale and colour) in
/// UpdateBehaviour and then call this base, which converts the offset into a local position and
/// sizes particle effects.
/// </summary>
public abstract class IDecorationBehaviour
{
    protected GameObject m_pModelParentGO = null;
    protected AEEventsController m_pModelParentEventsController = null;

    protected JSONNode m_kDecorationJSONData = null;
    protected JSONNode m_kDecorationJSONParamsData = null;
    protected GameObject m_kDecorationGO = null;
    protected float m_fDecorationScale;
    protected Vector3 m_kPivotPosition;
    /// <summary>
    /// Per-frame output offset written by subclasses and consumed by UpdateBehaviour here.
    /// m_kNewPosition2 and m_kNewPosition3 are scratch vectors.
    /// </summary>
    protected Vector3 m_kNewPosition;
    protected Vector3 m_kNewPosition2;
    protected Vector3 m_kNewPosition3;
    protected Color m_kNewColor;
    /// <summary>
    /// Cycle length used when a behaviour does not set its own Duration.
    /// </summary>
    protected const int c_iDefaultDecorationCycleDurationMS = 1000;
    protected int m_iDecorationCycleDurationMS;

    protected MeshRenderer[] m_kDecorationMeshRenderers;
    protected Vector3[] m_kDecorationMeshRenderersOriginScales;

    protected ParticleSystem[] m_kDecorationParticleSystems;
    protected float[] m_kDecorationParticleSystemsStartSizes;
    protected ParticleEffectComposer[] m_kParticleEffectComposers;

    public abstract string GetBehaviourName { get; }

    public abstract void ConfigureInternals();

    public JSONNode GetJSONData()
    {
        return m_kDecorationJSONData;
    }

    public JSONNode GetJSONParams()
    {
        return m_kDecorationJSONParamsData;
    }

    /// <summary>
    /// Must run once before any UpdateBehaviour call. It records original child scales and particle
    /// start sizes before calling ConfigureInternals, so the subclass can scale relative to them.
    /// The JSON string must parse, because subclasses index the result.
    /// </summary>
    public void ConfigureDecorationBehaviour(GameObject pModelParentGO, GameObject pGO, string strJSONParams)
    {
        m_pModelParentGO = pModelParentGO;
        m_pModelParentEventsController = m_pModelParentGO.GetComponent<AEEventsController>();

        m_kDecorationGO = pGO;

        m_kPivotPosition = Vector3.zero;
        m_kNewPosition = new Vector3();
        m_kNewPosition2 = new Vector3();
        m_kNewPosition3 = new Vector3();
        m_kNewColor = Color.white;
        m_iDecorationCycleDurationMS = c_iDefaultDecorationCycleDurationMS;

        m_kDecorationJSONData = JSONNode.Parse(strJSONParams);
        // Starts empty; each subclass fills in its own parameter descriptions.
        m_kDecorationJSONParamsData = JSONNode.Parse("{}");

        m_kDecorationMeshRenderers = m_kDecorationGO.GetComponentsInChildren<MeshRenderer>();
        if (m_kDecorationMeshRenderers != null)
        {
            m_kDecorationMeshRenderersOriginScales = new Vector3[m_kDecorationMeshRenderers.Length];
            for (int i = 0; i < m_kDecorationMeshRenderers.Length; ++i)
            {
                m_kDecorationMeshRenderersOriginScales[i] = m_kDecorationMeshRenderers[i].transform.localScale;
            }
        }

        m_kDecorationParticleSystems = m_kDecorationGO.GetComponentsInChildren<ParticleSystem>();
        if (m_kDecorationParticleSystems != null)
        {
            m_kDecorationParticleSystemsStartSizes = new float[m_kDecorationParticleSystems.Length];
            for (int i = 0; i < m_kDecorationParticleSystems.Length; ++i)
            {
                // Reads the constant start size, so curve-based start sizes are not captured here.
                m_kDecorationParticleSystemsStartSizes[i] = m_kDecorationParticleSystems[i].main.startSize.constant;
            }
        }

        m_kParticleEffectComposers = m_kDecorationGO.GetComponentsInChildren<ParticleEffectComposer>();

        ConfigureInternals();
    }

    public virtual void UpdateBehaviour()
    {
        // Dividing the parent's lossy scale by the model's custom scale leaves only the extra
        // scaling to cancel. With lossy 4 and custom 2, the ratio is 2, so a 1-unit offset becomes
        // 0.5 local units and stays 1 unit in the world.
        Vector3 kParentScale = m_kDecorationGO.transform.parent.lossyScale;
        if (m_pModelParentEventsController != null)
        {
            kParentScale.x /= m_pModelParentEventsController.CustomLossyScale.x;
            kParentScale.y /= m_pModelParentEventsController.CustomLossyScale.y;
            kParentScale.z /= m_pModelParentEventsController.CustomLossyScale.z;
        }

        m_kNewPosition.x *= 1.0f / kParentScale.x;
        m_kNewPosition.y *= 1.0f / kParentScale.y;
        m_kNewPosition.z *= 1.0f / kParentScale.z;

        m_kDecorationGO.transform.localPosition = m_kNewPosition;

        if (m_kParticleEffectComposers != null)
        {
            for (int i = 0; i < m_kParticleEffectComposers.Length; ++i)
            {
                // Particle size follows decoration scale times the model's custom, own and "Model"
                // child x scales. This needs the events controller and a "Model" child whenever
                // composers exist.
                m_kParticleEffectComposers[i].m_Scale = m_fDecorationScale * m_pModelParentEventsController.CustomLossyScale.x * m_pModelParentEventsController.transform.localScale.x * 
                                                        m_pModelParentEventsController.transform.Find("Model").transform.localScale.x;
            }
        }
    }
}

public class AEDecorationsController : MonoBehaviour
{
    public class AEDecoration
    {
        public string m_strDecorationPath;
        public GameObject m_kDecorationGO;

        public IDecorationBehaviour m_pDecorationBehaviour;
        public GameObject m_kDecorationParentGO;

        /// <summary>
        /// The behaviour type is resolved from its name with Type.GetType, so it must be a findable
        /// class with a parameterless constructor. An empty or unknown name leaves the behaviour
        /// null, and the decoration then never moves.
        /// </summary>
        public void SetDecorationBehaviour(string strBehaviour, string strJSONParams)
        {
            if (strBehaviour != null && strBehaviour.Length > 0)
            {
                Type pDecorationMotionType = Type.GetType(strBehaviour);
                if (pDecorationMotionType != null)
                {
                    m_pDecorationBehaviour = (IDecorationBehaviour)Activator.CreateInstance(pDecorationMotionType);
                    if (m_pDecorationBehaviour != null)
                    {
                        m_pDecorationBehaviour.ConfigureDecorationBehaviour(m_kDecorationParentGO, m_kDecorationGO, strJSONParams);
                    }
                }
            }
        }
    }

    private List<AEDecoration> m_kDecorations = null;

    /// <summary>
    /// Loads the prefab at path+type first and falls back to the bare path. It returns null when
    /// neither resource exists.
    /// </summary>
    private AEDecoration CreateDecoration(GameObject kDecorationParent, string strDecorationPath, string strDecorationType, Transform kAttachedBone = null)
    {
        AEDecoration pNewDecoration = new AEDecoration();

        pNewDecoration.m_kDecorationParentGO = kDecorationParent;
        pNewDecoration.m_strDecorationPath = strDecorationPath;
        UnityEngine.Object pObject = null;

        pObject = UnityEngine.Resources.Load(strDecorationPath + strDecorationType);
        if (pObject == null)
        {
            pObject = UnityEngine.Resources.Load(strDecorationPath);
        }

        if (pObject != null)
        {
            pNewDecoration.m_kDecorationGO = UnityEngine.Object.Instantiate(pObject) as GameObject;
            if (kAttachedBone != null)
            {
                // On a bone the prefab's local transform is reset, so it sits exactly at the bone
                // with its own scale.
                pNewDecoration.m_kDecorationGO.transform.SetParent(kAttachedBone, false);
                pNewDecoration.m_kDecorationGO.transform.localPosition = Vector3.zero;
                pNewDecoration.m_kDecorationGO.transform.localScale = Vector3.one;
                pNewDecoration.m_kDecorationGO.transform.localRotation = Quaternion.identity;
            }
            else if (kDecorationParent != null)
            {
                // Without a bone it goes under the parent's "Model" child, keeping its world
                // rotation and scale but moving to that child's origin.
                pNewDecoration.m_kDecorationGO.transform.SetParent(kDecorationParent.transform.Find("Model"));
                pNewDecoration.m_kDecorationGO.transform.localPosition = Vector3.zero;
            }

            return pNewDecoration;
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the whole set: it clears existing decorations, then adds element decorations before
    /// magic-house ones, all parented to this object.
    /// </summary>
    public void CreateDecorationsFromActionsData()
    {
        RemoveAllDecorations();

        AEEventsController pCharacter = transform.GetComponent<AEEventsController>();

        if (pCharacter != null)
        {
            if (pCharacter.m_kElementActionsData != null)
            {
                List<DecorationData> kCharacterDecorations = pCharacter.m_kElementActionsData.m_kCharacterDecorations;
                for (int i = 0; i < kCharacterDecorations.Count; ++i)
                {
                    string strDecorationPath = kCharacterDecorations[i].m_strDecorationPath + kCharacterDecorations[i].m_strDecorationVisualsName;
                    AddDecoration(transform.gameObject, strDecorationPath, kCharacterDecorations[i].m_strDecorationBehaviour, kCharacterDecorations[i].m_strDecorationJSONData, kCharacterDecorations[i].m_strDecorationBoneAttached);
                }
            }

            if (pCharacter.m_kMagicHouseActionsData != null)
            {
                List<DecorationData> kCharacterDecorations = pCharacter.m_kMagicHouseActionsData.m_kCharacterDecorations;
                for (int i = 0; i < kCharacterDecorations.Count; ++i)
                {
                    string strDecorationPath = kCharacterDecorations[i].m_strDecorationPath + kCharacterDecorations[i].m_strDecorationVisualsName;
                    AddDecoration(transform.gameObject, strDecorationPath, kCharacterDecorations[i].m_strDecorationBehaviour, kCharacterDecorations[i].m_strDecorationJSONData, kCharacterDecorations[i].m_strDecorationBoneAttached);
                }
            }
        }
    }

    /// <summary>
    /// Returns null when this object has no AEEventsController or the prefab is missing. A missing
    /// bone name falls back to the "Model" child.
    /// </summary>
    public AEDecoration AddDecoration(GameObject kDecorationParent, string strDecorationPath, string strDecorationBehaviour, string strJSONData, string strBoneAttached = "")
    {
        AEEventsController pCharacter = transform.GetComponent<AEEventsController>();
        if (pCharacter != null)
        {
            Transform pAttachedBone = null;
            if (strBoneAttached.Length > 0)
            {
                Transform pBoneAttached = kDecorationParent.transform.Find("Model").Find(strBoneAttached);
                if (pBoneAttached)
                {
                    pAttachedBone = pBoneAttached;
                }

            }

            // Builds the resource suffix from the magic-house avatar when set, else from the
            // creature element, e.g. "X" gives "_X_".
            string strGender = "_";

			if (pCharacter.m_strAvatarMagicHouse.Length > 0) {
				strGender = strGender + pCharacter.m_strAvatarMagicHouse + "_";
			} else {
				strGender = strGender + pCharacter.m_strCreatureElement + "_";
			}
            AEDecoration pNewDecoration = CreateDecoration(kDecorationParent, strDecorationPath, strGender, pAttachedBone);

            if (pNewDecoration != null)
            {
                pNewDecoration.SetDecorationBehaviour(strDecorationBehaviour, strJSONData);

                // Only loaded decorations are stored, including ones whose behaviour failed to
                // resolve.
                m_kDecorations.Add(pNewDecoration);
            }

            return pNewDecoration;
        }

        return null;
    }

    public void RemoveDecoration(int iIdx)
    {
        if (iIdx >= 0 && iIdx < m_kDecorations.Count)
        {
            // Unity's Destroy removes the object at the end of the frame, while the entry leaves
            // the list immediately.
            UnityEngine.Object.Destroy(m_kDecorations[iIdx].m_kDecorationGO);
            m_kDecorations.Remove(m_kDecorations[iIdx]);
        }
    }

    public void RemoveAllDecorations()
    {
        for (int i = 0; i < m_kDecorations.Count; ++i)
        {
            UnityEngine.Object.Destroy(m_kDecorations[i].m_kDecorationGO);
        }

        m_kDecorations.Clear();
    }

    /// <summary>
    /// Matches by reference and removes only the first occurrence; unknown decorations are ignored.
    /// </summary>
    public void RemoveDecoration(AEDecoration kDecoration)
    {
        for (int i = 0; i < m_kDecorations.Count; ++i)
        {
            if (m_kDecorations[i] != null)
            {
                if (m_kDecorations[i] == kDecoration)
                {
                    UnityEngine.Object.Destroy(kDecoration.m_kDecorationGO);
                    m_kDecorations.Remove(kDecoration);
                    break;
                }
            }
        }
    }

    public void SetDecorationEnabled(int iIdx, bool bEnabled)
    {
        if (iIdx >= 0 && iIdx < m_kDecorations.Count)
        {
            // Deactivating hides the object but keeps it in the list, so Update still runs its
            // behaviour.
            m_kDecorations[iIdx].m_kDecorationGO.SetActive(bEnabled);
        }
    }

    /// <summary>
    /// Linear search by reference, so each per-frame update costs one scan of the list.
    /// </summary>
    public void UpdateDecoration(AEDecoration kDecoration)
    {
        for (int i = 0; i < m_kDecorations.Count; ++i)
        {
            if (m_kDecorations[i] != null)
            {
                if (m_kDecorations[i] == kDecoration)
                {
                    if (m_kDecorations[i].m_pDecorationBehaviour != null)
                    {
                        m_kDecorations[i].m_pDecorationBehaviour.UpdateBehaviour();
                    }

                    break;
                }
            }
        }
    }

    void Awake()
    {
        // The list exists only after Awake; the add and remove methods rely on it.
        m_kDecorations = new List<AEDecoration>();
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < m_kDecorations.Count; ++i)
        {
            UpdateDecoration(m_kDecorations[i]);
        }
    }
}
