// Stand-in for the particle effect composer component on particle prefabs (renderer part, plain):
// keeps the settings the game gives it.
using UnityEngine;

public class ParticleEffectComposer : MonoBehaviour
{
	public bool m_Permanent;
	public float m_Scale = 1f;
	public bool m_IgnoreParentRotation;

	public bool FlipX { get; set; }
	public bool FlipY { get; set; }
	public bool Overlay { get; set; }
	public float TimeScale { get; set; } = 1f;

	public void SetInitialParent(Transform parent, bool isSelectingAsInitParent) { }

	public void Initialize() { }
}
