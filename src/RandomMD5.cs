using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System;

/// <summary>
/// Each roll MD5-hashes the 8-byte seed and keeps the first 8 hash bytes as the new seed, so equal
/// seeds replay equal roll sequences.
/// </summary>
public class RandomMD5
{
	private const int NUMBER_BITS = 8;

	private volatile byte[] mSeed;

	// Singleton
	private static RandomMD5 sInstance;

	public RandomMD5()
	{
		// Millisecond is only 0 to 999, so this constructor can start just 1000 distinct
		// sequences.
		setSeed((long)DateTime.Now.Millisecond);
	}
	
	public RandomMD5(long _seed)
	{
		setSeed(_seed);
	}

	private List<int> mDebugRolls = new List<int>();

	public List<int> DebugRolls
	{
		get
		{
			return mDebugRolls;
		}
	}

	public JSONArray DebugRollsJSON
	{
		get
		{
			JSONArray json = new JSONArray();
			if(mDebugRolls != null)
			{
				foreach(int number in mDebugRolls)
				{
					json.Add(new JSONData(number));
				}
			}
			return json;
		}
	}

	//------------------------------------------------------------------
	public static RandomMD5 Instance
	{
		get
		{
			if(sInstance == null)
				sInstance = new RandomMD5();

			return sInstance;
		}
	}

	public static RandomMD5 getInstanceWithSeed(long _seed)
	{
		// This replaces the shared instance, which also starts a new, empty roll log.
		sInstance = new RandomMD5(_seed);
		return sInstance;
	}

	public int nextInt(int _bound)
	{
		// A bound of zero or less returns 0 without advancing the seed or logging a roll.
		if(_bound <= 0)
			return 0;

		int val = Mathf.Abs(__next(32)) % _bound;

		// Every roll is kept until cleanDebugRolls is called, so the log grows for the instance's
		// lifetime.
		mDebugRolls.Add(val);
		Debug.Log("------>"+val);
		return val;
	}

	public void cleanDebugRolls()
	{
		mDebugRolls.Clear();
	}

	private long __getLongFromSeed()
	{
		long ret = 0;
		for (int i=0; i<8; i++)
		{
			// Byte 0 holds the lowest 8 bits, matching the order setSeed(long) writes them in.
			ret |= (((long)mSeed[i]) << 8*i) & (0xFFL << 8*i);
		}
		return ret;
	}
	
	/** Generates the next pseudorandom number.
	 *
	 * @param bits the number of bits of the returned value
	 * @return the next pseudorandom value from this stream
	 */
	protected int __next(int _bits)
	{
		mSeed = nextSeed(mSeed);
		return (int)__getLongFromSeed() >> (64-_bits);

	}

	public void setSeed(long longSeed)
	{
		byte[] byteSeed = new byte[NUMBER_BITS];
		for (int i=0; i<8; i++)
		{
			// Least significant byte first, so getSeed returns the value passed in here.
			byteSeed[i] = (byte)(longSeed & 0xFF);
			longSeed >>= 8;
		}

		mSeed = byteSeed;
	}
	
	public void setSeed(byte[] _byteSeed)
	{
		if(_byteSeed == null)
		{
			Debug.LogError("Seed cannot be null");
			return;
		}

		// Copies the first 8 bytes into the current seed array, so a shorter array cannot be
		// passed.
		Array.Copy(_byteSeed, mSeed, NUMBER_BITS);
	}
	
	public long getSeed()
	{
		return __getLongFromSeed();
	}

	/// <summary>
	/// acording to MD5 hash algorithme, returns _data following hash
	/// </summary>
	/// <returns>The bytes of _data following hash</returns>
	/// <param name="_data">Data.</param>
	private byte[] nextSeed(byte[] _data)
	{
		System.Security.Cryptography.MD5 hashProvider = new System.Security.Cryptography.MD5CryptoServiceProvider();

		// bits are been replaced every turn
		hashProvider.ComputeHash(_data);
		byte[] return_bytes = hashProvider.Hash;

		// as we can't return array with length of 16, we copy the new hash elements to our 
		// 8-length byte array ( we use the first 8 bytes )
		byte[] returnArray = new byte[NUMBER_BITS];
		Array.Copy(return_bytes, returnArray, NUMBER_BITS);

		return returnArray;
	}
}
