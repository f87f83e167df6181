/*
 * Abstract MonoBehaviour base whose subclasses fill their panel in PrepareAEEffect.
 */
using UnityEngine;

public abstract class IAEEffectUILogic : MonoBehaviour {
	public abstract void PrepareAEEffect();
}
