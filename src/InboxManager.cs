/*
 * Lazily created singleton that sorts inbox letters into trays by category, taken from the text
 * before the '#' in each letter id. Its constructor builds a persistent GameObject carrying an
 * InboxTimer, which the Timer property reads back. loadPersistence rebuilds every tray from the
 * "inbox" array. Until it has run, getTray and getLetter return null and deleteLetter does
 * nothing. CategoryEnumToStr and CategoryStrToEnum convert between id prefixes and enum values.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class InboxManager
{
	public enum eInboxCategory
	{
		E_NEW = 0,
		E_EVENT = 1,
		E_GIFT = 2,
		E_SOCIAL = 3,
		/// <summary>
		/// E_COUNT and E_UNKNOWN are not letter categories, and every lookup below rejects both.
		/// </summary>
		E_COUNT = 4,
		E_UNKNOWN = 5
	}

	private Dictionary<eInboxCategory, InboxTray> mCategories;

	private static InboxManager sInstance;

	private GameObject mGOInboxTimer;

	/// <summary>
	/// Gives the lowercase id prefix. E_COUNT, E_UNKNOWN and any other value give an empty string.
	/// </summary>
	public static string CategoryEnumToStr(eInboxCategory _category)
	{
		switch (_category)
		{
		case eInboxCategory.E_NEW:
			return "new";
		case eInboxCategory.E_EVENT:
			return "event";
		case eInboxCategory.E_GIFT:
			return "gift";
		case eInboxCategory.E_SOCIAL:
			return "social";
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Exact, case-sensitive inverse of CategoryEnumToStr. For example "Gift", "" or null gives
	/// E_UNKNOWN.
	/// </summary>
	public static eInboxCategory CategoryStrToEnum(string _category)
	{
		if (_category == "new")
		{
			return eInboxCategory.E_NEW;
		}
		if (_category == "event")
		{
			return eInboxCategory.E_EVENT;
		}
		if (_category == "gift")
		{
			return eInboxCategory.E_GIFT;
		}
		if (_category == "social")
		{
			return eInboxCategory.E_SOCIAL;
		}
		return eInboxCategory.E_UNKNOWN;
	}

	/// <summary>
	/// The timer object is made once per manager instance. Timer finds the InboxTimer through
	/// GetComponent on it.
	/// </summary>
	private InboxManager()
	{
		mGOInboxTimer = new GameObject();
		mGOInboxTimer.name = "InboxTimer";
		mGOInboxTimer.AddComponent<InboxTimer>();
		GameLoop.getThis().makeObjectPersistent(mGOInboxTimer);
	}

	/// <summary>
	/// Also returns null for a category with no loaded letters, because trays exist only for
	/// categories that have at least one letter.
	/// </summary>
	public InboxTray getTray(eInboxCategory _cat)
	{
		if (mCategories != null && mCategories.ContainsKey(_cat))
		{
			return mCategories[_cat];
		}
		return null;
	}

	public InboxTimer Timer
	{
		get
		{
			if (mGOInboxTimer != null)
			{
				return mGOInboxTimer.GetComponent<InboxTimer>();
			}
			return null;
		}
	}

	public static InboxManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new InboxManager();
			}
			return sInstance;
		}
	}

	public void loadPersistence(JSONNode _data)
	{
		// The timer is notified first, even when _data is null or has no "inbox" node.
		Timer.needCallInbox();
		// Each call starts from an empty dictionary, so trays from an earlier load are dropped,
		// not merged.
		mCategories = new Dictionary<eInboxCategory, InboxTray>();
		if (mCategories == null || _data == null || _data["inbox"] == null)
		{
			return;
		}
		JSONNode inboxNode = _data["inbox"];
		JSONArray letters = inboxNode.AsArray;
		for (int i = 0; i < letters.Count; i++)
		{
			JSONNode letterNode = letters[i];
			if (!(letterNode["id"] == null))
			{
				// For example "gift#12" splits into "gift" and "12". An id with no '#' or with
				// several is skipped. The Replace below strips any quote characters that ToString
				// leaves on the prefix.
				string[] idParts = letterNode["id"].ToString().Split('#');
				if (idParts != null && idParts.Length == 2)
				{
					eInboxCategory category = CategoryStrToEnum(idParts[0].ToString().Replace("\"", string.Empty));
					if (category != eInboxCategory.E_UNKNOWN && category != eInboxCategory.E_COUNT)
					{
						if (!mCategories.ContainsKey(category))
						{
							// Trays are created lazily, on the first letter of their category.
							mCategories.Add(category, new InboxTray());
						}
						mCategories[category].addLetter(letterNode);
					}
				}
			}
		}
	}

	public InboxTray.Letter getLetter(string _id)
	{
		if (mCategories != null)
		{
			// Unlike loadPersistence, this strips no quotes, so _id must be the bare "prefix#rest"
			// text. The full id, not just its suffix, is passed to the tray.
			string[] idParts = _id.Split('#');
			if (idParts != null && idParts.Length == 2)
			{
				eInboxCategory category = CategoryStrToEnum(idParts[0]);
				if (category != eInboxCategory.E_UNKNOWN && category != eInboxCategory.E_COUNT && mCategories.ContainsKey(category))
				{
					return mCategories[category].get(_id);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Parses the id the same way as getLetter, then passes the full id to the matching tray's
	/// deleteLetter.
	/// </summary>
	public void deleteLetter(string _id)
	{
		if (mCategories != null)
		{
			string[] idParts = _id.Split('#');
			if (idParts != null && idParts.Length == 2)
			{
				eInboxCategory category = CategoryStrToEnum(idParts[0]);
				if (category != eInboxCategory.E_UNKNOWN && category != eInboxCategory.E_COUNT)
				{
					mCategories[category].deleteLetter(_id);
				}
			}
		}
	}
}
