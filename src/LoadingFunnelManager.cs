/*
 * Reports loading milestones to "/api/loading/step" as each one happens. send names the step,
 * measures the milliseconds since the previous send and stores a step object, and that object's
 * constructor posts it at once. undo posts every stored step again with its undo flag set, and
 * reset empties the list. The singleton registers the endpoint the first time Instance is read.
 * The fresh-install flag comes from PersistenceManager and is cleared after E_FINISH.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class LoadingFunnelManager
{
	public enum eSteps
	{
		E_START = 0,
		E_LOGGEDIN = 1,
		E_DELTAS = 2,
		E_CUSTOMIZER = 3,
		E_TRANSACTION = 4,
		E_COUNTRY = 5,
		E_SOCIAL_PLATFORM = 6,
		E_UNIVERSE = 7,
		E_TRACKING = 8,
		E_FINISH = 9
	}

	/// <summary>
	/// One reported step. Constructing it sends it, so there is no separate send call.
	/// </summary>
	private class TLoadingFunnelStep
	{
		private string mStep;

		private double mDelta;

		private bool mUndoNeeded;

		private bool mFreshInstall;

		private double mUnixTimestamp;

		private TLoadingFunnelStep()
		{
		}

		public TLoadingFunnelStep(string _step, double _delta, bool _freshInstall)
		{
			mStep = _step;
			mDelta = _delta;
			mUndoNeeded = false;
			mFreshInstall = _freshInstall;
			// Wall-clock milliseconds since TimeUtils.Epoch, taken at creation and reused
			// unchanged when undo sends again.
			mUnixTimestamp = (TimeUtils.Now() - TimeUtils.Epoch).TotalMilliseconds;
			__send();
		}

		/// <summary>
		/// Builds brace-wrapped key: value text with unquoted values and invariant-culture numbers,
		/// e.g. {step: 03_deltas,delta: 1250.5,undo: False,freshInstall: True,timestamp: …}.
		/// </summary>
		private void __send()
		{
			string text = string.Empty;
			text += "{";
			text = text + "step: " + mStep + ",";
			text = text + "delta: " + mDelta.ToString(CultureInfo.InvariantCulture) + ",";
			text = text + "undo: " + mUndoNeeded.ToString() + ",";
			text = text + "freshInstall: " + mFreshInstall.ToString() + ",";
			text = text + "timestamp: " + mUnixTimestamp.ToString(CultureInfo.InvariantCulture) + string.Empty;
			text += "}";
			ServerManager.SharedInstance.SendCommand("/api/loading/step", null, text);
		}

		/// <summary>
		/// Sends the same step again with its original delta and timestamp and undo set to True.
		/// </summary>
		public void undo()
		{
			mUndoNeeded = true;
			__send();
		}
	}

	private List<TLoadingFunnelStep> mList;

	private DateTime mLastUnixTimestamp;

	private static LoadingFunnelManager sInstance;

	private LoadingFunnelManager()
	{
		// Registered with AES encryption and accepted codes 200 and 503. The handler returns false
		// without reading the reply.
		NetworkManager.SharedInstance.RegistryEndPoint("/api/loading/step", NetworkManager.EPacketEncryption.E_ENCRYPTION_AES, new int[2] { 200, 503 }, __onReceiveResponse);
		reset();
	}

	private bool __onReceiveResponse(string _body, string _action, int _code)
	{
		return false;
	}

	public static LoadingFunnelManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new LoadingFunnelManager();
			}
			return sInstance;
		}
	}

	/// <summary>
	/// Drops stored steps so that a later undo skips them. mLastUnixTimestamp is kept.
	/// </summary>
	public void reset()
	{
		mList = new List<TLoadingFunnelStep>();
	}

	/// <summary>
	/// Sends again every step stored since the last reset, in the order it was first sent.
	/// </summary>
	public void undo()
	{
		foreach (TLoadingFunnelStep step in mList)
		{
			step.undo();
		}
	}

	public void send(eSteps _step)
	{
		// Stays empty for a value outside the listed steps.
		string stepName = string.Empty;
		switch (_step)
		{
		case eSteps.E_START:
			stepName = "01_start";
			break;
		case eSteps.E_LOGGEDIN:
			stepName = "02_loged_in";
			break;
		case eSteps.E_DELTAS:
			stepName = "03_deltas";
			break;
		case eSteps.E_CUSTOMIZER:
			stepName = "04_customizer";
			break;
		case eSteps.E_TRANSACTION:
			stepName = "05_transaction";
			break;
		case eSteps.E_COUNTRY:
			stepName = "06_country";
			break;
		case eSteps.E_SOCIAL_PLATFORM:
			stepName = "07_social_platform";
			break;
		case eSteps.E_UNIVERSE:
			stepName = "08_universe";
			break;
		case eSteps.E_TRACKING:
			stepName = "09_tracking";
			break;
		case eSteps.E_FINISH:
			stepName = "10_finish";
			break;
		}
		// E_START always reports 0. Other steps measure from the previous send, e.g. two sends 400
		// ms apart give 400. Before any send the timestamp is DateTime's default, so a first step
		// other than E_START gets a very large delta.
		double delta = 0.0;
		if (_step != eSteps.E_START)
		{
			delta = (TimeUtils.Now() - mLastUnixTimestamp).TotalMilliseconds;
		}
		// Updated on every send, E_START included.
		mLastUnixTimestamp = TimeUtils.Now();
		bool loadingFunnelFreshInstall = PersistenceManager.Instance.LoadingFunnelFreshInstall;
		mList.Add(new TLoadingFunnelStep(stepName, delta, loadingFunnelFreshInstall));
		// Steps after E_FINISH, in this or later sessions, report freshInstall false because the
		// persisted flag is cleared here.
		if (_step == eSteps.E_FINISH)
		{
			PersistenceManager.Instance.LoadingFunnelFreshInstall = false;
		}
	}
}
