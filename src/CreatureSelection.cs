/*
 * Shows an animated ring on the ground under a selected creature. Awake finds the Inner and Outer
 * mesh renderers, hides them and sets up rotations that spin them in opposite directions. enable
 * places the ring on the ground and shows it, and disable hides it. Each frame Update pulses the
 * ring's alpha while both renderers are on, and advances the rotations.
 */
using UnityEngine;

public class CreatureSelection : MonoBehaviour {

	public void enable(Creature _creature) {
        // We need to have the player projected on the ground for the selector not to fall off...
        Ray lRayDown = new Ray(_creature.Anim.Prefab.transform.position + Vector3.up, Vector3.down);
        // This is the fallback height, 0.01 above the creature, used when the ray hits no ground.
        m_kHitPosition = _creature.Anim.Prefab.transform.position + Vector3.up * 0.01f;
        RaycastHit lHit;
        // The ray starts 1 unit above the creature and is cast straight down for up to 2000 units,
        // against the ground collider layer only. A hit lifts the ring 0.01 above the ground
        // point.
        if (Physics.Raycast(lRayDown, out lHit, 2000f, GlobalConstants.LAYER_GROUND_COLLIDER))
        {
            m_kHitPosition.y = lRayDown.GetPoint(lHit.distance).y + 0.01f;
        }

        if (m3DSelectionGlowRendererInner != null) {
            gameObject.transform.position = m_kHitPosition;
			m3DSelectionGlowRendererInner.enabled = true;
		}
		if (m3DSelectionGlowRendererOuter != null) {
            gameObject.transform.position = m_kHitPosition;
			m3DSelectionGlowRendererOuter.enabled = true;
		}

		if (mFXs != null) {
			mFXs.update ();
		}
	}

	public void disable() {
		if (m3DSelectionGlowRendererInner.enabled) {
			m3DSelectionGlowRendererInner.enabled = false;
		}
		if (m3DSelectionGlowRendererOuter.enabled) {
			m3DSelectionGlowRendererOuter.enabled = false;
		}
	}

	private void Awake() {
		// The flag makes the whole setup run only once.
		if (!mInitialised) {
			m3DSelectionGlowTimer = new DeltaTimer (false);

			// Lay the plane flat on the ground
			gameObject.transform.localEulerAngles = new Vector3 (90, 0, 0);

			// Find the renderers we are goingto be opacity-animating
			Transform[] assets = gameObject.GetComponentsInChildren<Transform>();
			foreach (Transform asset in assets) {
				if (asset.name == "Inner") {
					m3DSelectionGlowRendererInner = asset.GetComponent<MeshRenderer> ();
					m3DSelectionGlowRendererInner.enabled = false;
				} else if (asset.name == "Outer") {
					m3DSelectionGlowRendererOuter = asset.GetComponent<MeshRenderer> ();
					m3DSelectionGlowRendererOuter.enabled = false;
				}
			}

			mFXs = new VisualFXManager ();
			// Both renderers rotate around local z with the same settings. The inner ring turns
			// toward +360 and the outer toward -360, so they spin opposite ways.
			mFXs.addRotation (m3DSelectionGlowRendererInner.gameObject, 20, 0, IEaseFunction.eType.E_LINEAL, true, true
				, new Vector3(0, 0, 0), new Vector3 (0, 0, 360), false, ICrono.eType.E_FIXED);
			mFXs.addRotation (m3DSelectionGlowRendererOuter.gameObject, 20, 0, IEaseFunction.eType.E_LINEAL, true, true
				, new Vector3(0, 0, 0), new Vector3 (0, 0, -360), false, ICrono.eType.E_FIXED);

			mInitialised = true;
		}
	}

	private void Update() {

		// It's time to animate the alpha value for the visual representation of "selection"
		if (m3DSelectionGlowRendererInner != null && m3DSelectionGlowRendererOuter != null
			&& m3DSelectionGlowRendererInner.enabled && m3DSelectionGlowRendererOuter.enabled) {
			// Restarting the timer once it finishes makes the pulse loop.
			if (m3DSelectionGlowTimer.IsFinished ()) {
				m3DSelectionGlowTimer.Start (1000, false);
			}

			// Do this every frame.
			float lAlphaValue = 0.5f + (0.5f * Mathf.Sin (m3DSelectionGlowTimer.GetDelta (CustomEase.EaseType.linear_01) * 180 * Mathf.Deg2Rad));
			m3DSelectionGlowRendererInner.material.color = new Color (1, 1, 1, lAlphaValue);
			m3DSelectionGlowRendererOuter.material.color = new Color (1, 1, 1, lAlphaValue);
		}


		if (mFXs != null) {
			mFXs.update ();
		}
	}

	private DeltaTimer m3DSelectionGlowTimer;
    // FX
	private MeshRenderer m3DSelectionGlowRendererInner;
	private MeshRenderer m3DSelectionGlowRendererOuter;
	private VisualFXManager mFXs;
    private Vector3 m_kHitPosition;

    private bool mInitialised = false;
}
