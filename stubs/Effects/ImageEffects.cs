// Stand-ins for the legacy Standard Assets image effects (renderer parts, plain MonoBehaviours
// that keep their settings; nothing is drawn).
using UnityEngine;

public enum AAMode { FXAA2, FXAA3Console, FXAA1PresetA, FXAA1PresetB, NFAA, SSAA, DLAA }

public class AntialiasingAsPostEffect : MonoBehaviour
{
	public AAMode mode;
}

public class Bloom : MonoBehaviour { }

public class CameraMotionBlur : MonoBehaviour { }

public class DepthOfFieldScatter : MonoBehaviour { }

public class GlowEffect : MonoBehaviour
{
	public Color glowTint;
}
