using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Millisecond countdown. A game-time timer follows Time.time, so it moves with the frames and the
/// time scale; a real-time timer follows a Stopwatch, which may be read off the main thread (the
/// network and store retry loops use one). A timer that was never started counts as finished.
/// </summary>
public class DeltaTimer
{
	private static readonly Stopwatch s_kRealClock = Stopwatch.StartNew();

	private bool m_bRealTime;
	private bool m_bLoop;
	private double m_dStartMS;
	private double m_dDurationMS;
	private bool m_bStarted = false;

	public DeltaTimer(bool bRealTime = true)
	{
		m_bRealTime = bRealTime;
	}

	private double NowMS()
	{
		return m_bRealTime ? s_kRealClock.Elapsed.TotalMilliseconds : Time.time * 1000.0;
	}

	/// <summary>
	/// Restarts the countdown from now. A looping timer starts over each time IsFinished sees it run
	/// out.
	/// </summary>
	public void Start(float fDurationMS, bool bLoop = false)
	{
		m_dDurationMS = fDurationMS;
		m_bLoop = bLoop;
		m_dStartMS = NowMS();
		m_bStarted = true;
	}

	public bool IsFinished()
	{
		if (!m_bStarted || NowMS() - m_dStartMS < m_dDurationMS)
		{
			return !m_bStarted;
		}
		if (m_bLoop)
		{
			m_dStartMS = NowMS();
		}
		return true;
	}

	/// <summary>
	/// Elapsed share of the duration, from 0 to 1 (1 once finished or never started).
	/// </summary>
	public float GetDelta()
	{
		return GetDelta(CustomEase.EaseType.linear_01);
	}

	public float GetDelta(CustomEase.EaseType eEaseType)
	{
		if (!m_bStarted)
		{
			return 1f;
		}
		return new CustomEase(eEaseType).Get((float)(NowMS() - m_dStartMS), (float)m_dDurationMS);
	}
}
