/*
 * Keeps two lists of trade offers, those still to be received and those already done, and hands
 * them out by index. Awake creates both lists and fills them with fixed offers whose countdown
 * lengths are drawn at random. Each TTradeOffer starts its Crono in the constructor, so LeftTime
 * counts down from the moment the offer is created.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ManagerTrades : MonoBehaviour
{
    private static ManagerTrades mThis = null;
    private List<TTradeOffer> mOffersToReceive = null;
    private List<TTradeOffer> mOffersDone = null;

    //--------------------------------------
    public class TTradeOffer
    {
        private Crono mCrono = null;
        private float mDuration = 0f;
        private string mPlayerName = string.Empty;
        private string[] mWantedCreatureSkus = null;
        private string mOfferedCreatureSku = string.Empty;

        private TTradeOffer()
        {
        }

        public TTradeOffer(float _duration, string _playerName, string _offeredCreatureSku, string _wantedCreatureSku1, string _wantedCreatureSku2, string _wantedCreatureSku3)
        {
            // The countdown starts at construction, not on any later call.
            this.mCrono = new Crono(_duration);
            this.mPlayerName = _playerName;
            this.mOfferedCreatureSku = _offeredCreatureSku;

            this.mWantedCreatureSkus = new string[3];
            this.mWantedCreatureSkus[0] = _wantedCreatureSku1;
            this.mWantedCreatureSkus[1] = _wantedCreatureSku2;
            this.mWantedCreatureSkus[2] = _wantedCreatureSku3;
        }

        public string PlayerName { get { return this.mPlayerName; } }
        public string OfferedCreatureSku { get { return this.mOfferedCreatureSku; } }
        /// <summary>
        /// Returns the offer's own array, so writes made through it change the offer.
        /// </summary>
        public string[] WantedCreatureSkus { get { return this.mWantedCreatureSkus; } }
        /// <summary>
        /// TotalTime minus CurrentTime; for example, 1000 and 250 leave 750. It is 0 only when no
        /// Crono exists.
        /// </summary>
        public float LeftTime { get { return this.mCrono != null ? this.mCrono.TotalTime - this.mCrono.CurrentTime : 0f; } }
    }


    //--------------------------------------
    public int CountOffersToReceive { get { return this.mOffersToReceive != null ? this.mOffersToReceive.Count : 0; } }
    public int CountOffersDone { get { return this.mOffersDone != null ? this.mOffersDone.Count : 0; } }


    public TTradeOffer getOfferToReceiveAt ( int _idx )
    {
        // A negative or too large index, or a list that is still null before Awake, returns null;
        // getOfferDoneAt below follows the same rule.
        if ( this.mOffersToReceive != null && _idx >= 0 && _idx < this.mOffersToReceive.Count )
        {
            return this.mOffersToReceive[_idx];
        }
        return null;
    }
    public TTradeOffer getOfferDoneAt(int _idx)
    {
        if (this.mOffersDone != null && _idx >= 0 && _idx < this.mOffersDone.Count)
        {
            return this.mOffersDone[_idx];
        }
        return null;
    }



	public static ManagerTrades getThis()
	{
        if (mThis == null)
        {
            GameObject _trades = GameObject.Find("TradesManager");
            // Returns null without caching when no object named "TradesManager" exists, so later
            // calls search again.
            if (_trades != null)
            {
                mThis = _trades.GetComponent<ManagerTrades>();
            }
            else
            {
                return null;
            }
        }
		return mThis;
	}
    //
    void Awake()
    {
		base.gameObject.name = "TradesManager";
        this.mOffersToReceive = new List<TTradeOffer>();
        this.mOffersDone = new List<TTradeOffer>();

        // Each duration is a random float from 200 to 200000, so the offers end at different times
        // on each run. Two offers go to the receive list and one to the done list.
        this.mOffersToReceive.Add(new TTradeOffer( Random.Range(200f, 200000f), "Mirela", "creature_0004", "creature_0005", "creature_0006", "creature_0007" ) );
        this.mOffersToReceive.Add(new TTradeOffer(Random.Range(200f, 200000f), "Osko", "creature_0004", "creature_0005", "creature_0006", "creature_0007"));
        this.mOffersDone.Add(new TTradeOffer(Random.Range(200f, 200000f), "Teodor", "creature_0004", "creature_0005", "creature_0006", "creature_0007"));
    }
}
