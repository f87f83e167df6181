/*
 * Moves a projectile along a path shaped by a baked animation clip. ConfigureInternal instantiates
 * an animated prefab and hangs a pivot off its bone. Each UpdateBehaviour call interpolates a base
 * position between the start and the target by the given progress, samples the clip at that
 * progress, and adds the pivot's rescaled world position as a curve offset. With IsRotateLookAt it
 * also samples slightly further along the clip and turns the projectile toward that point.
 * KillBehaviour destroys the instantiated prefab.
 */
using UnityEngine;
using SimpleJSON;

/// <summary>
/// 
/// Class AEProjectileBehaviourAnim.
/// AEProjectileBehaviourAnim
/// 
/// </summary>
public class AEProjectileBehaviourAnim : IAEProjectileBehaviour
{
    /// <summary>
    /// Instantiated copy of the animated prefab; it is only posed by sampling and read from, never
    /// moved as the projectile itself.
    /// </summary>
    private GameObject m_kBlenderProjectileObject = null;           // Projectile that contains the animation
    /// <summary>
    /// Child of the prefab's bone whose world position, after sampling, becomes the offset added to
    /// the projectile.
    /// </summary>
    private GameObject m_kBlenderProjectilePivot = null;            // Projectile pivot that contains the animation

    // Animations    
    private Animation m_kAffectedProjectileAnimation;               // Animation controller of the affected game object    
    /// <summary>
    /// Clip state named by ProjectileBehaviourSelected; when it is null, UpdateBehaviour leaves the
    /// projectile unmoved.
    /// </summary>
    private AnimationState m_kProjectileAnimationProcessing;        // Current animation to process
    
    // Overworld Dragon to projectiles helpers
    private bool m_bRotateWithAnimLookAt;                           // Flag that let's the projectile to rotate with a little bit in advance
    /// <summary>
    /// Makes the first look-at rotation snap instead of blending from the projectile's previous
    /// rotation.
    /// </summary>
    private bool m_bFirstTimeRotated;
    
    /// <summary>
    /// Position a small step further along the path, used only to find the facing direction.
    /// </summary>
    private Vector3 m_kNewPositionFuture;

    /// <summary>
    /// Combined with the applied factors below, x becomes minus the pivot x, y equals the pivot y,
    /// and z becomes minus a tenth of the pivot z before it is scaled by the target distance.
    /// </summary>
    private readonly float c_fAnimXMax = 5.0f;
    private readonly float c_fAnimYMax = 5.0f;
    private readonly float c_fAnimZMax = 10.0f;

    private readonly float c_fAnimXApplied = 5.0f;
    private readonly float c_fAnimYApplied = 5.0f;

    /// <summary>
    /// Initializes a new instance of the <see cref="AEProjectileBehaviourAnim"/> class.
    /// </summary>
    public AEProjectileBehaviourAnim()
        : base()
    {
    }

    /// <summary>
    /// Override for GetBehaviourName.
    /// </summary>
    public override string GetBehaviourName
    {
        get
        {
            return "AEProjectileBehaviourAnim";
        }
    }

    /// <summary>
    /// Configures the internal.
    /// </summary>
    public override void ConfigureInternal()
    {
        // Resets spell 3D animation
        m_kNewPositionFuture = default(Vector3);
                
        m_bRotateWithAnimLookAt = m_kEventJSONData["IsRotateLookAt"].AsBool;
        m_bFirstTimeRotated = true;

        string strProjectilePrefabPath = (string)m_kEventJSONData["ProjectilePrefabPath"];
        GameObject pBlenderProjectile = Resources.Load(strProjectilePrefabPath) as GameObject;
                
        if (pBlenderProjectile != null)
        {
            // Instantiates 3D prefab
            m_kBlenderProjectileObject = Instantiate(pBlenderProjectile) as GameObject;
            
            // Configures the 3D animated object representation of the projectile
            if(m_kBlenderProjectileObject != null)
            {
                Transform boneTransform = m_kBlenderProjectileObject.transform.Find("Model/Armature/Bone");
                // Without this bone no pivot exists, and UpdateBehaviour applies no movement at
                // all.
                if( boneTransform )
                {
                    m_kBlenderProjectilePivot = new GameObject( "ProjectilePivot" );
                    m_kBlenderProjectilePivot.transform.SetParent( boneTransform );
                    m_kBlenderProjectilePivot.transform.localPosition = Vector3.zero;
                    // The pivot sits on the bone's origin with unit scale, so only the bone's
                    // animated motion moves it.
                    m_kBlenderProjectilePivot.transform.localRotation = Quaternion.Euler( 0f, 180f, -90f );
                    m_kBlenderProjectilePivot.transform.localScale = Vector3.one;
                }

                // Configures the animation to play
                m_kAffectedProjectileAnimation = m_kBlenderProjectileObject.GetComponentInChildren<Animation>();

                if (m_kAffectedProjectileAnimation != null)
                {
                    if(!m_kAffectedProjectileAnimation.enabled)
                    {
                        m_kAffectedProjectileAnimation.enabled = true;
                    }

                    string strProjectileBehaviourSelected = (string)m_kEventJSONData["ProjectileBehaviourSelected"];
                    // Indexing by clip name yields null when no clip has that name.
                    m_kProjectileAnimationProcessing = m_kAffectedProjectileAnimation[strProjectileBehaviourSelected];
                }
            }            
        }
    }

    /// <summary>
    /// Kills the behaviour.
    /// </summary>
    public override void KillBehaviour()
    {
        Destroy(m_kBlenderProjectileObject);
        m_kBlenderProjectileObject = null;
    }

    /// <summary>
    /// Updates the behaviour using delta time.
    /// </summary>
    /// <param name="fDelta">The time amount.</param>
    public override void UpdateBehaviour(float fDelta)
    {        
        // fDelta is treated as a 0..1 progress, both for the straight-line blend and as a fraction
        // of the clip length.
        if (m_kTargetGO != null)
        {
            Vector3 kTargetDir = m_kTargetGO.transform.position - m_kStartingPosition;
            // Sign applied to the animation's z offset: -1, or +1 when the target lies at a lower
            // z than the start.
            float fProjectileDirection = -1f;
            if (kTargetDir.z < 0)
                fProjectileDirection = 1f;

            // Movement needs a "Model" child with a BoxCollider on the target; without one,
            // nothing is updated on this call.
            Transform pMeshTransform = m_kTargetGO.transform.Find("Model");

            if (pMeshTransform != null)
            {
                BoxCollider pboxCollider = pMeshTransform.GetComponent<BoxCollider>();

                if (pboxCollider != null)
                {
                    // NEW CALCULATION Movement with the transition
                    kTargetDir.y += pboxCollider.bounds.size.y / 2;

                    // kTargetDir is used only for its length, which scales the z offset; it is
                    // raised by half the target's collider height and shortened by
                    // m_fTargetColliderSizeZ.
                    kTargetDir -= kTargetDir.normalized * m_fTargetColliderSizeZ;

                    // GENERICS Version
                    Vector3 kVectorDistance = m_kTargetGO.transform.position;
                    kVectorDistance.y += m_fTargetColliderSizeY;
                    kVectorDistance *= fDelta;

                    // Straight-line blend from the start toward the target raised by
                    // m_fTargetColliderSizeY. Example: start (0,0,0), target (10,2,20), a raise of
                    // 1 and progress 0.5 give (5,1.5,10); the next step resets z to 0, so all z
                    // motion comes from the animation offset.
                    m_kNewPosition = (m_kStartingPosition * (1f - fDelta)) + kVectorDistance;

                    // Fix for error in z position
                    m_kNewPosition.z = m_kStartingPosition.z;

                    m_kNewPositionFuture = m_kNewPosition;

                    if (m_kProjectileAnimationProcessing != null && m_kBlenderProjectilePivot != null)
                    {
                        m_kProjectileAnimationProcessing.enabled = true;
                        m_kProjectileAnimationProcessing.weight = 1f;

                        // Setting the time and calling Sample() evaluates the clip once without
                        // letting it play on its own.
                        m_kProjectileAnimationProcessing.time = m_kProjectileAnimationProcessing.length * fDelta;
                        m_kAffectedProjectileAnimation.Sample();

                        Vector3 kAnimationDiff = m_kBlenderProjectilePivot.transform.position;

                        kAnimationDiff.x = kAnimationDiff.x / (-c_fAnimXMax);
                        kAnimationDiff.y = kAnimationDiff.y / c_fAnimYMax;
                        kAnimationDiff.z = kAnimationDiff.z / (-c_fAnimZMax);

                        m_kNewPosition.x += kAnimationDiff.x * c_fAnimXApplied;
                        m_kNewPosition.y += kAnimationDiff.y * c_fAnimYApplied;
                        // Example: a pivot z of -5 gives 0.5, which times a distance of 20 and
                        // direction -1 moves z by -10.
                        m_kNewPosition.z += kAnimationDiff.z * kTargetDir.magnitude * fProjectileDirection;

                        // Overworld dragon LookAt processing, this will add a preview forward
                        if (m_bRotateWithAnimLookAt)
                        {
                            // The look-ahead is 1% of the clip, clamped at the end; at progress 1
                            // both samples match and the look direction is zero.
                            float fFutureFrame = fDelta + 0.01f;
                            if(fFutureFrame > 1f)
                            {
                                fFutureFrame = 1f;
                            }

                            m_kProjectileAnimationProcessing.time = m_kProjectileAnimationProcessing.length * fFutureFrame;
                            m_kAffectedProjectileAnimation.Sample();

                            kAnimationDiff = m_kBlenderProjectilePivot.transform.position;

                            kAnimationDiff.x = kAnimationDiff.x / (-c_fAnimXMax);
                            kAnimationDiff.y = kAnimationDiff.y / c_fAnimYMax;
                            kAnimationDiff.z = kAnimationDiff.z / (-c_fAnimZMax);

                            m_kNewPositionFuture.x += kAnimationDiff.x * c_fAnimXApplied;
                            m_kNewPositionFuture.y += kAnimationDiff.y * c_fAnimYApplied;
                            m_kNewPositionFuture.z += kAnimationDiff.z * kTargetDir.magnitude * fProjectileDirection;
                        }
                        
                        // This is executed always
                        m_kProjectileAnimationProcessing.enabled = false;
                        // Disabled again so the clip does not keep animating the prefab between
                        // samples.
                        m_kProjectileAnimationProcessing.weight = 0f;

                        if (m_kProjectileGO != null)
                        {
                            m_kProjectileGO.transform.position = m_kNewPosition;

                            if (m_bRotateWithAnimLookAt)
                            {
                                // Steps 1 to 3 leave kToLook as the unit direction from the
                                // current point to the look-ahead point; a zero direction falls
                                // back to the identity rotation.
                                Vector3 kLookAtDir = m_kNewPositionFuture - m_kNewPosition;

                                // 1. Normalize to simulate direction
                                kLookAtDir.Normalize();

                                // 2. Puts the position to compare at far reach
                                kLookAtDir = m_kProjectileGO.transform.position + (kLookAtDir * 10f);
                                                                
                                // 3. Do the comparison
                                Vector3 kToLook = kLookAtDir - m_kProjectileGO.transform.position;
                                Quaternion kToLookQuat = Quaternion.identity;

                                if (kToLook != Vector3.zero)
                                {
                                    kToLookQuat = Quaternion.LookRotation(kToLook);
                                }

                                if (m_bFirstTimeRotated)
                                {
                                    m_bFirstTimeRotated = false;
                                    m_kProjectileGO.transform.rotation = kToLookQuat;
                                }
                                else
                                {
                                    // After the first snap, each call closes 40% of the remaining
                                    // angle, which smooths sudden changes of heading.
                                    m_kProjectileGO.transform.rotation = Quaternion.Slerp(m_kProjectileGO.transform.rotation, kToLookQuat, 0.4f);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
