/*
 * Moves a projectile in a straight line from its configured start toward its target, setting its
 * position as a fraction of that path on each update. It moves only while the target has a "Model"
 * child with a BoxCollider.
 */
using UnityEngine;

public class AEProjectileBehaviourLinear : IAEProjectileBehaviour
{
    public AEProjectileBehaviourLinear(){
    }

    public override string GetBehaviourName
    {
        get { return "AEProjectileBehaviourLinear"; }
    }

    /// <summary>
    /// Updates the behaviour.
    /// </summary>
    /// <param name="fDelta">F delta.</param>
    public override void UpdateBehaviour(float fDelta)
    {
        if (m_kTargetGO != null)
        {
            Vector3 kRelativeTargetPos = (m_kTargetGO.transform.position - m_kStartingPosition);
            Transform kTargetModelTransform = m_kTargetGO.transform.Find("Model");
            if(kTargetModelTransform != null)
            {
                BoxCollider targetBoxCollider = kTargetModelTransform.GetComponent<BoxCollider>();
                if(targetBoxCollider != null){
                    // Raises the aim point by half the Model's box height, so the projectile aims
                    // at the collider's middle.
                    kRelativeTargetPos.y += targetBoxCollider.bounds.size.y * 0.5f;
                    // Pulls the aim point back by the target's half depth plus the collider's
                    // centre z, both measured at configure time.
                    kRelativeTargetPos -= (kRelativeTargetPos.normalized * m_fTargetColliderSizeZ);
                    m_kNewPosition = m_kStartingPosition;
                    // fDelta is used as a path fraction: 0 keeps the start position, 0.5 lands
                    // halfway and 1 reaches the aim point.
                    m_kNewPosition += kRelativeTargetPos * fDelta;
                    if (m_kProjectileGO != null)
                    {
                        m_kProjectileGO.transform.position = m_kNewPosition;
                    }
                }
            }
        }
    }
}
