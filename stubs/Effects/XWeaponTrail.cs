// Stand-in for X-Weapon Trails' XWeaponTrail (renderer part, not drawn): keeps its end points and
// reports m_bFadeFinished once a StopSmoothly fade time has run out.
using UnityEngine;

namespace Xft
{
	public class XWeaponTrail : MonoBehaviour
	{
		public Transform PointStart;
		public Transform PointEnd;
		public bool m_bFadeFinished;

		float m_fFadeLeft = -1f;

		public void StopSmoothly(float fadeTime)
		{
			m_bFadeFinished = false;
			m_fFadeLeft = fadeTime;
		}

		void Update()
		{
			if (m_fFadeLeft < 0f) return;
			m_fFadeLeft -= Time.deltaTime;
			if (m_fFadeLeft <= 0f)
			{
				m_fFadeLeft = -1f;
				m_bFadeFinished = true;
			}
		}
	}
}
