/// <summary>
/// Maps a progress value, clamped to 0..1, through one of three curves: squared for a slow start,
/// (2 − d) × d for a slow finish, or unchanged. At 0.5 these give 0.25, 0.75 and 0.5. The instance
/// method applies its stored type through the static one, and any value outside the enum falls to
/// the linear case.
/// </summary>
public class AEEffectCurveModifier
{
	public enum ECurveModifierType
	{
		E_CURVE_MODIFIER_SLOW_STARTING = 0,
		E_CURVE_MODIFIER_LINEAR = 1,
		E_CURVE_MODIFIER_SLOW_FINISHING = 2,
	}

	public ECurveModifierType m_eCurveModifierType;

	public AEEffectCurveModifier( ECurveModifierType eType )
	{
		m_eCurveModifierType = eType;
	}

	public float GetDeltaProcessed( float fDelta )
	{
		return GetDeltaProcessedFor( m_eCurveModifierType, fDelta );
	}

	public static float GetDeltaProcessedFor( ECurveModifierType eModifierType, float fDelta )
	{
		float fDeltaProcessed = fDelta;
		if (fDeltaProcessed>1.0f)
			fDeltaProcessed = 1.0f;

		if (fDeltaProcessed<0.0f)
			fDeltaProcessed = 0.0f;

		switch (eModifierType)
		{
			case ECurveModifierType.E_CURVE_MODIFIER_SLOW_STARTING:
				return (fDeltaProcessed * fDeltaProcessed);
			case ECurveModifierType.E_CURVE_MODIFIER_SLOW_FINISHING:
				return ((2-fDeltaProcessed) * fDeltaProcessed);
			default:
				// ECurveModifierType.E_CURVE_MODIFIER_LINEAR:
				return fDeltaProcessed;
		}
	}
}
