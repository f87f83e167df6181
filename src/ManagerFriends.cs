/*
 * Keeps the player's social lists in five dictionaries keyed by string id: incoming requests,
 * mFacebookFriends, suggestions, sent requests and friends. Awake creates all five and fills every
 * one except the sent list with fixed sample entries under random numeric keys. Accepting a
 * request moves it to friends. Sending an mFacebookFriends entry or a suggestion moves it to the
 * sent list. Each move stores the entry under a freshly drawn key. The five nested classes each
 * hold just a name and a level, and entries are read by direct dictionary indexing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ManagerFriends : IManager
{
	/// <summary>
	/// The private parameterless constructor, repeated in the other four classes, leaves the
	/// constructor taking a name and a level as the only way to build one.
	/// </summary>
	public class TFriendRequest
	{
		private string mName;
		private int mLevel;

		private TFriendRequest()
		{
		}

		public TFriendRequest( string _name, int _level )
		{
			mName = _name;
			mLevel = _level;
		}

		public string Name
		{
			get{ return mName; }
		}

		public int Level
		{
			get{ return mLevel; }
		}
	}
	
	public class TSentFriendRequest
	{
		private string mName;
		private int mLevel;
		
		private TSentFriendRequest()
		{
		}
		
		public TSentFriendRequest( string _name, int _level )
		{
			mName = _name;
			mLevel = _level;
		}
		
		public string Name
		{
			get{ return mName; }
		}
		
		public int Level
		{
			get{ return mLevel; }
		}
	}

	public class TFacebookFriend
	{
		private string mName;
		private int mLevel;
		
		private TFacebookFriend()
		{
		}
		
		public TFacebookFriend( string _name, int _level )
		{
			mName = _name;
			mLevel = _level;
		}
		
		public string Name
		{
			get{ return mName; }
		}
		
		public int Level
		{
			get{ return mLevel; }
		}
	}

	public class TFriendSuggestion
	{
		private string mName;
		private int mLevel;
		
		private TFriendSuggestion()
		{
		}
		
		public TFriendSuggestion( string _name, int _level )
		{
			mName = _name;
			mLevel = _level;
		}
		
		public string Name
		{
			get{ return mName; }
		}
		
		public int Level
		{
			get{ return mLevel; }
		}
	}

	public class TFriend
	{
		private string mName;
		private int mLevel;
		
		private TFriend()
		{
		}
		
		public TFriend( string _name, int _level )
		{
			mName = _name;
			mLevel = _level;
		}
		
		public string Name
		{
			get{ return mName; }
		}
		
		public int Level
		{
			get{ return mLevel; }
		}
	}
	
	public enum eOnlineStatus
	{
		E_ONLINE,
		E_OFFLINE
	}


	//---------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------
	Dictionary<string,TFriendRequest>		mFriendRequests;
	Dictionary<string,TFacebookFriend>		mFacebookFriends;
	Dictionary<string,TFriendSuggestion>	mFriendSuggestions;
	Dictionary<string,TSentFriendRequest>	mSentFriendSuggestions;
	Dictionary<string,TFriend>				mFriends;
	int										mAcceptedFacebookFriends;
	/// <summary>
	/// Fixed at 25; none of the methods in this class read it.
	/// </summary>
	public		static int MaxFriends{ get{ return 25; } }
	//---------------------------------------------------------------------------------
	public		int						CountFriendRequests { get{ return mFriendRequests != null ? mFriendRequests.Count : 0; } }
	public		int						CountFacebooks { get{ return mFacebookFriends != null ? mFacebookFriends.Count : 0; } }
	public		int						CountFriendSuggestions { get{ return mFriendSuggestions != null ? mFriendSuggestions.Count : 0; } }
	public		int						CountFriends { get{ return mFriends != null ? mFriends.Count : 0; } }
	public		int						CountSentFriendSuggestions { get{ return mSentFriendSuggestions != null ? mSentFriendSuggestions.Count : 0; } }
	
	/// <summary>
	/// Each ID property returns a new list copied from the keys, so editing that list leaves the
	/// dictionary unchanged. The property is null before Awake.
	/// </summary>
	public		List<string>			FriendRequestsIDs { get{ return mFriendRequests != null ? Enumerable.ToList<string>(mFriendRequests.Keys) : null; } }
	public		List<string>			FacebookIDs { get{ return mFacebookFriends != null ? Enumerable.ToList<string>(mFacebookFriends.Keys) : null; } }
	public		List<string>			FriendSuggestionsIDs { get{ return mFriendSuggestions != null ? Enumerable.ToList<string>(mFriendSuggestions.Keys) : null; } }
	public		List<string>			FriendsIDs { get{ return mFriends != null ? Enumerable.ToList<string>(mFriends.Keys) : null; } }
	public		List<string>			SentFriendsSuggestionsIDs { get{ return mSentFriendSuggestions != null ? Enumerable.ToList<string>(mSentFriendSuggestions.Keys) : null; } }
	
	/// <summary>
	/// Nothing in this class assigns mAcceptedFacebookFriends, so it stays 0.
	/// </summary>
	public		int						AcceptedFacebookFriends { get{ return mAcceptedFacebookFriends; } }
	//---------------------------------------------
	static ManagerFriends mThis;
	//---------------------------------------------
	public static ManagerFriends getThis()
	{
		if( mThis == null )
		{
			GameObject singletonObject = GameObject.Find("FriendsManager");
			// Throws if no object named FriendsManager exists, because GetComponent is then called
			// on null.
			mThis = singletonObject.GetComponent<ManagerFriends>();
		}
		return mThis;
	}
	//---------------------------------------------
	void Awake()
	{
		// The name must match the one getThis searches for.
		gameObject.name = "FriendsManager";
		mFriendRequests = new Dictionary<string, TFriendRequest>();
		mFacebookFriends = new Dictionary<string, TFacebookFriend>();
		mFriendSuggestions = new Dictionary<string, TFriendSuggestion>();
		mFriends = new Dictionary<string, TFriend>();
		mSentFriendSuggestions = new Dictionary<string, TSentFriendRequest>();

		// Random.Range with ints excludes the upper bound, giving keys from 0 to 9999. If two
		// draws in one dictionary match, Add throws ArgumentException and Awake stops there.
		mFriendRequests.Add( Random.Range( 0, 10000 ).ToString(), new TFriendRequest( "Brannoc", 10 ) );
		mFriendRequests.Add( Random.Range( 0, 10000 ).ToString(), new TFriendRequest( "Tilda", 5 ) );
		mFriendRequests.Add( Random.Range( 0, 10000 ).ToString(), new TFriendRequest( "Orrin", 1 ) );
		
		mFacebookFriends.Add( Random.Range( 0, 10000 ).ToString(), new TFacebookFriend( "Pell", 10 ) );
		mFacebookFriends.Add( Random.Range( 0, 10000 ).ToString(), new TFacebookFriend( "Maro", 5 ) );
		mFacebookFriends.Add( Random.Range( 0, 10000 ).ToString(), new TFacebookFriend( "Dunric", 1 ) );
		
		mFriendSuggestions.Add( Random.Range( 0, 10000 ).ToString(), new TFriendSuggestion( "Sevra", 10 ) );
		mFriendSuggestions.Add( Random.Range( 0, 10000 ).ToString(), new TFriendSuggestion( "Wickam", 5 ) );
		mFriendSuggestions.Add( Random.Range( 0, 10000 ).ToString(), new TFriendSuggestion( "Lorn Tavi", 1 ) );
		
		mFriends.Add( Random.Range( 0, 10000 ).ToString(), new TFriend( "Essa", 10 ) );
		mFriends.Add( Random.Range( 0, 10000 ).ToString(), new TFriend( "Fenn", 5 ) );
		mFriends.Add( Random.Range( 0, 10000 ).ToString(), new TFriend( "Corra", 1 ) );
	}
	//---------------------------------------------
	public void removeFriendRequest( string _id )
	{
		// Removing an absent id is a no-op.
		if(mFriendRequests != null)
			mFriendRequests.Remove( _id );
	}
	//---------------------------------------------
	public void makeFriendRequestAFriend( string _id )
	{
		if(mFriendRequests != null)
		{
			// The indexer throws KeyNotFoundException for an unknown id, so the null check only
			// catches a stored null value.
			TFriendRequest t_friendRequest = mFriendRequests[ _id ];
			if( t_friendRequest != null )
			{
				// The new key is drawn from 0 to 999, a range that overlaps the Awake keys. If it
				// matches an existing friend id, Add throws and the request is not removed.
				mFriends.Add( Random.Range( 0, 1000 ).ToString(), new TFriend( t_friendRequest.Name, t_friendRequest.Level ) );		
				removeFriendRequest( _id );
			}
		}
	}
	//---------------------------------------------
	public  TFriendRequest		getFriendRequest( string _id )
	{
		// Like the other getters, this throws for an id that is not in the dictionary rather than
		// returning null. Null comes back only before Awake.
		if(mFriendRequests != null)
			return mFriendRequests[ _id ];
		return null;
	}
	//---------------------------------------------
	public  void sendFacebookFriend( string _id )
	{
		if(mFacebookFriends != null)
		{
			TFacebookFriend t_facebookFriend = mFacebookFriends[ _id ];
			if( t_facebookFriend != null )
			{
				// The same move as accepting a request, but into mSentFriendSuggestions, with the
				// entry converted to TSentFriendRequest.
				mSentFriendSuggestions.Add( Random.Range( 0, 1000 ).ToString(), new TSentFriendRequest( t_facebookFriend.Name, t_facebookFriend.Level ) );
				// Removed only after the Add succeeds, so a key collision leaves the entry in
				// place.
				mFacebookFriends.Remove( _id );
			}
		}
	}
	//---------------------------------------------
	public	TFacebookFriend	getFacebookFriend( string _id )
	{
		if(mFacebookFriends != null)
			return mFacebookFriends[ _id ];
		return null;
	}
	//---------------------------------------------
	public	TFriend	getFriend( string _id )
	{
		if(mFriends != null)
			return mFriends[ _id ];
		return null;
	}
	//---------------------------------------------
	public void	removeFriend( string _id )
	{
		// A removed friend is not returned to any other list.
		if(mFriends != null)
			mFriends.Remove( _id );
	}
	//---------------------------------------------
	public	TFriendSuggestion getSuggestedFriend( string _id )
	{
		if( mFriendSuggestions != null )
			return mFriendSuggestions[ _id ];
		return null;
	}
	//---------------------------------------------
	public void makeSuggestionASuggestedFriend( string _id )
	{
		if(mFriendSuggestions != null)
		{
			TFriendSuggestion t_friendSuggestion = mFriendSuggestions[ _id ];
			if( t_friendSuggestion != null )
			{
				// Moves a suggestion into the sent list under a new key from 0 to 999, then drops
				// it from suggestions through removeFriendSuggestion.
				mSentFriendSuggestions.Add( Random.Range( 0, 1000 ).ToString(), new TSentFriendRequest( t_friendSuggestion.Name, t_friendSuggestion.Level ) );
				removeFriendSuggestion( _id );
			}
		}
	}
	//---------------------------------------------
	public void	removeFriendSuggestion( string _id )
	{
		if(mFriendSuggestions != null)
			mFriendSuggestions.Remove( _id );
	}
	//---------------------------------------------
	public	TSentFriendRequest	getSentSuggestedFriend( string _id )
	{
		if(mSentFriendSuggestions != null)
			return mSentFriendSuggestions[ _id ];
		return null;
	}
	//---------------------------------------------
	public	void removeSentSuggestion( string _id )
	{
		// Removes a sent entry; an absent id is ignored.
		if(mSentFriendSuggestions != null)
			mSentFriendSuggestions.Remove( _id );
	}
}
