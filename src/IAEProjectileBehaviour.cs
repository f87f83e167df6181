using UnityEngine;
using SimpleJSON;

/// <summary>
/// Base for projectile movement strategies; a behaviour does nothing until
/// ConfigureProjectileBehaviour has run.
/// </summary>
public abstract class IAEProjectileBehaviour : UnityEngine.Object
{
    protected GameObject m_kProjectileGO;
    protected GameObject m_kTargetGO;
    protected AEEffectProjectile m_kRelatedProjectileEffect;
    protected JSONNode m_kEventJSONData;
    protected Vector3 m_kStartingPosition;
    protected float m_fTargetColliderSizeY;
    protected float m_fTargetColliderSizeZ;
    protected Vector3 m_kNewPosition;

    protected IAEProjectileBehaviour()
    {
    }

    /// <summary>
    /// Gets the name of the behaviour.
    /// </summary>
    /// <value>The name of the behaviour.</value>
    public abstract string GetBehaviourName { get; }

    /// <summary>
    /// Configure the specified behaviour.
    /// </summary>
    /// <param name="pGO">P.</param>
    /// <param name="pTargetGO">P target.</param>
    /// <param name="pRelatedProjectileEffect">P related projectile effect.</param>
    public void ConfigureProjectileBehaviour(GameObject pGO, GameObject pTargetGO, AEEffectProjectile pRelatedProjectileEffect)
    {
        m_kProjectileGO = pGO;
        m_kTargetGO = pTargetGO;
        m_kRelatedProjectileEffect = pRelatedProjectileEffect;
        // pRelatedProjectileEffect and pGO must not be null, since both are dereferenced here
        // without a check.
        m_kEventJSONData = m_kRelatedProjectileEffect.GetJSONParams;
        m_fTargetColliderSizeY = 0.0f;
        m_fTargetColliderSizeZ = 0.0f;
        if (m_kTargetGO != null)
        {
            // Takes the first BoxCollider found on the target or its children; with none, both
            // sizes stay 0 and the projectile aims at the target's pivot.
            BoxCollider kBoxCollider = m_kTargetGO.GetComponentInChildren<BoxCollider>();
            if(kBoxCollider != null){
                m_fTargetColliderSizeY += kBoxCollider.bounds.size.y * 0.5f;
                m_fTargetColliderSizeZ += kBoxCollider.bounds.size.z * 0.5f;
                // Half the depth plus the collider's local centre offset gives the distance to
                // stop short of, e.g. depth 2 and centre z 0.5 give 1.5.
                m_fTargetColliderSizeZ += kBoxCollider.center.z;
            }
        }

        // Captured once at configuration, so later moves of the projectile do not shift the path's
        // origin.
        m_kStartingPosition = m_kProjectileGO.transform.position;

        m_kNewPosition = new Vector3();

        // Runs last so subclasses can rely on every shared field, including the starting position,
        // being set.
        ConfigureInternal();
    }

    /// <summary>
    /// Configures the behaviour-specific internals.
    /// </summary>
    public virtual void ConfigureInternal()
    {
    }

    /// <summary>
    /// Updates the behaviour.
    /// </summary>
    /// <param name="fDelta">F delta.</param>
    public abstract void UpdateBehaviour(float fDelta);

    /// <summary>
    /// Kills the behaviour.
    /// </summary>
    public virtual void KillBehaviour()
    {
    }
}
