using UnityEngine;

/// <summary>
/// The one place the inbox is fetched from. needCallInbox asks for a fetch; callInbox sends it
/// when one is asked for and the last fetch is at least MIN_SECONDS_BETWEEN_CALLS old (game time).
/// Each inbox reply asks for the next fetch, so while callInbox keeps being called (the city does
/// so every frame) the inbox is fetched once a minute, never in a loop.
/// </summary>
public class InboxTimer : MonoBehaviour
{
	private static readonly float MIN_SECONDS_BETWEEN_CALLS = 60f;

	private bool mNeedCall = false;
	private float mLastCallTime = float.MinValue;

	public void needCallInbox()
	{
		mNeedCall = true;
	}

	/// <summary>
	/// Does nothing while logged out, the request being kept for later.
	/// </summary>
	public void callInbox()
	{
		if (mNeedCall && Time.time - mLastCallTime >= MIN_SECONDS_BETWEEN_CALLS && ManagerGameFlow.getThis().IsLogged)
		{
			mNeedCall = false;
			mLastCallTime = Time.time;
			ManagerGameFlow.getThis().addActionInboxGetAll();
		}
	}
}
