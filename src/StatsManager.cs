using System.Collections.Generic;

/// <summary>
/// Singleton holding stat display data for runes and creatures, keyed by definition key. The
/// constructor loads it and reloadContent rebuilds it.
/// </summary>
public class StatsManager : IContentManager
{
	public class UIData
	{
		private string mStatName				= null;
		private string mTID						= null;
		private float mMultiplier				= 0.0f;
		private string mSuffix					= null;
		private string mIcon					= null;

		private UIData() { }

		public UIData(
			string	_statName,
			string	_tid,
			float	_multiplier,
			string	_suffix,
			string	_icon
		)
		{
			mStatName = _statName;
			mTID = _tid;
			mMultiplier = _multiplier;
			mSuffix = _suffix;
			mIcon = _icon;
		}

		public string StatName		{ get { return mStatName; } }
		public string TID			{ get { return mTID; } }
		/// <summary>
		/// Appends "_COMPLETE" to the tid, so a tid "X" gives "X_COMPLETE".
		/// </summary>
		public string CompleteTID	{ get { return mTID + "_COMPLETE"; } }
		public float Multiplier		{ get { return mMultiplier; } }
		public string Suffix		{ get { return mSuffix; } }
		public string Icon			{ get { return mIcon; } }
	}

	/// <summary>
	/// Encapsulamiento y patron singleton.
	/// </summary>
	private static StatsManager sInstance = null;

	/**
	 * Referencia a los datos de UI con las stats que afectan las Runas.
	 */
	private Dictionary<string, UIData> mRuneUIData = null;

	/**
	 * Referencia a los datos de UI con las stats que afectan a los Creatures.
	 */
	private Dictionary<string, UIData> mCreatureUIData = null;

	/// <summary>
	/// Constructor privado.
	/// </summary>
	private StatsManager()
	{
		//
		// Carga inicial de las definiciones del juego.
		//
		reloadContent();
	}

	/// <summary>
	/// Acceso al singleton.
	/// </summary>
	/// <value>The instance.</value>
	public static StatsManager Instance
	{
		get
		{
			if ( sInstance == null )
			{
				// Created lazily on first access. The constructor already loads the definitions,
				// so the instance is filled before it is registered with SingletonManager.
				sInstance = new StatsManager();
				SingletonManager.Instance.addSingleton( sInstance );
			}
			return sInstance;
		}
	}

	/// <summary>
	/// Reload the content.
	/// </summary>
	public override void reloadContent()
	{
		//
		// Recarga los datos de las runas.
		//
		mRuneUIData = new Dictionary<string, UIData>();
		// Both dictionaries are replaced before reading, so a reload drops entries whose
		// definitions no longer exist.
		mCreatureUIData = new Dictionary<string, UIData>();
		var tUIDefinitions = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_RUNE_UI_STATS );
		if ( tUIDefinitions != null )
		{
			foreach ( var itUIDef in tUIDefinitions )
			{
				// A definition missing statName, tid, icon or multiplier is skipped without
				// notice. Suffix is optional and defaults to empty.
				if ( itUIDef.Value.Has("statName")
					&& itUIDef.Value.Has("tid")
					&& itUIDef.Value.Has("icon")
					&& itUIDef.Value.Has("multiplier")
				)
				{
					string tStatName = itUIDef.Value.Get("statName");
					string tTID = itUIDef.Value.Get("tid");
					string tIcon = itUIDef.Value.Get("icon");
					// 1.0 is the fallback passed to GetAsFloat when reading the multiplier.
					float tMultiplier = itUIDef.Value.GetAsFloat("multiplier", 1.0f);
					string tSuffix = string.Empty;
					if ( itUIDef.Value.Has("suffix") )
					{
						tSuffix = itUIDef.Value.Get("suffix");
					}

					mRuneUIData.Add( itUIDef.Key, new UIData(tStatName, tTID, tMultiplier, tSuffix, tIcon) );
				}
			}
		}

		//
		// Recarga los datos de las criaturas.
		//
		tUIDefinitions = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_CREATURE_UI_STATS );
		if ( tUIDefinitions != null )
		{
			foreach ( var itUIDef in tUIDefinitions )
			{
				if ( itUIDef.Value.Has("statName")
					&& itUIDef.Value.Has("tid")
					&& itUIDef.Value.Has("icon")
					&& itUIDef.Value.Has("multiplier")
				)
				{
					string tStatName = itUIDef.Value.Get("statName");
					string tTID = itUIDef.Value.Get("tid");
					string tIcon = itUIDef.Value.Get("icon");
					float tMultiplier = itUIDef.Value.GetAsFloat("multiplier", 1.0f);
					string tSuffix = string.Empty;
					if ( itUIDef.Value.Has("suffix") )
					{
						tSuffix = itUIDef.Value.Get("suffix");
					}

					mCreatureUIData.Add( itUIDef.Key, new UIData(tStatName, tTID, tMultiplier, tSuffix, tIcon) );
				}
			}
		}
	}

	/// <summary>
	/// Devuelve los datos de la UI de la runa que muestra la estadistica indicada.
	/// </summary>
	/// <returns>null en caso de no encontrar.</returns>
	/// <param name="_statName">Nombre de la estadistica.</param>
	public UIData getRuneStatByName( string _statName )
	{
		if ( mRuneUIData != null )
		{
			// Linear scan by StatName, not by dictionary key. If several entries share a stat
			// name, whichever the enumeration meets first is returned.
			foreach( var it in mRuneUIData )
			{
				if ( it.Value.StatName == _statName )
				{
					return it.Value;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Devuelve los datos de la UI del Creature que muestra la estadistica indicada.
	/// </summary>
	/// <returns>null en caso de no encontrar.</returns>
	/// <param name="_statName">Nombre de la estadistica.</param>
	public UIData getCreatureStatByName( string _statName )
	{
		// Same lookup as getRuneStatByName, over the creature data.
		if ( mCreatureUIData != null )
		{
			foreach( var it in mCreatureUIData )
			{
				if ( it.Value.StatName == _statName )
				{
					return it.Value;
				}
			}
		}

		return null;
	}
}
