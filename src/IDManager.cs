/*
 * Hands out increasing integer IDs per key type and keeps the highest value persisted through
 * PersistenceManager, so IDs stay unique across sessions and content-defined IDs are never
 * reissued.
 */
using UnityEngine;

public class IDManager
{
	public enum eKeyType
	{
		E_CREATURES = 0,
		E_RUNES,
		E_BUILDINGS,
		E_PLOTS,

		E_COUNT
	}
	
	private int[] mBiggestID = null;

    private static IDManager sInstance = null;

    private IDManager()
    {
		// One slot per eKeyType, sized by E_COUNT and seeded from the saved values.
		this.mBiggestID = new int[(int)eKeyType.E_COUNT];
		for(int i = 0; i < (int)eKeyType.E_COUNT; ++i)
		{
			this.mBiggestID[i] = PersistenceManager.Instance.loadID((eKeyType)i);
		}
	}

	public static IDManager Instance
    {
        get
        {
            if(IDManager.sInstance == null)
            {
				IDManager.sInstance = new IDManager();
            }

            return IDManager.sInstance;
        }
    }

	public int generateNewID(eKeyType _type)
	{
		// Pre-increment: a stored 41 yields 42, which is saved before it is returned.
		int id = ++this.mBiggestID[(int)_type];

		PersistenceManager.Instance.saveID(_type, id);

		return id;
	}

	/// <summary>
	/// Only raises the stored maximum, so lower or equal IDs leave it and the saved value
	/// untouched.
	/// </summary>
	public void useIDFromContent(eKeyType _type, int _id)
	{
		if(_id > this.mBiggestID[(int)_type])
		{
			this.mBiggestID[(int)_type] = _id;

			PersistenceManager.Instance.saveID(_type, _id);
		}
	}
}
