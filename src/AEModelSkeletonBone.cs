/*
 * Each frame, stretches this bone marker between a node and its child: 0.03 thick, as long as
 * their distance, centred midway and facing the child.
 */
using UnityEngine;

public class AEModelSkeletonBone : MonoBehaviour {
	Transform m_kParentJoint;
	Transform m_kTargetJoint;
	Vector3 m_kNewScale = new Vector3();
	
	public void SetTargetJoint(Transform kJoint)
	{
		m_kTargetJoint = kJoint;
		// The other end is the target's hierarchy parent.
		m_kParentJoint = kJoint.parent;
	}

	void Update () 
	{
		if(m_kTargetJoint && m_kParentJoint != null)
		{
			Vector3 kTargetPos = m_kTargetJoint.position - m_kParentJoint.position;
			
			float fIntensity = kTargetPos.magnitude;
			
			m_kNewScale.x = 0.03f;
			m_kNewScale.y = 0.03f;
			m_kNewScale.z = fIntensity;
			
			transform.localScale = m_kNewScale;
			
			transform.position = m_kParentJoint.position + kTargetPos * 0.5f;
			
			transform.LookAt(m_kTargetJoint.position);
		}
	}
}
