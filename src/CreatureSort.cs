/*
 * Keeps the battle turn order. Each character owns a turn gauge that fills from 0 to 20 as frames
 * pass and may act once its gauge is full. update() fast-forwards every gauge by as many frame
 * steps as the closest creature needs to fill, but only while no living creature already waits
 * with a full gauge. It then re-sorts the list so that pending extra turns come first and fuller
 * gauges follow. NextCreature and NextAvatar hand out the next ready character, and resetTurnTime
 * empties its gauge afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////
public class CreatureSort
{
	/// <summary>
	/// Turn gauge for one character. m_UpdateToTimeInner rises toward TOTAL_TIME, and every
	/// increase is capped there, so a full gauge compares exactly equal to TOTAL_TIME.
	/// </summary>
	private class TSpeedCell
	{
        private float           m_UpdateToTimeInner      = 0f;
		private CharacterActions m_hCharacter          	= null;

        private int             m_InitialPosition       = 0;
        private bool            m_ResetTurnTime			= false;
        private bool            m_Return				= false;

        private float			m_ScaleTurnTime			= 1f;
        private float			m_ScaleTurnTimeMultiplier = 1f;

        private readonly float	TOTAL_TIME				= 20f;
        public	static readonly int		UPDATES			= 1;
        
        private TSpeedCell() { }

		public TSpeedCell( CharacterActions _character, float _scaleTurnTime, float _initialTurnTime)
		{
			m_ScaleTurnTime = _scaleTurnTime;
			m_hCharacter = _character;
			// _initialTurnTime is a fraction of a full gauge: 0.5 starts at 10 of 20, and values
			// above 1 are capped at full.
			m_UpdateToTimeInner = TOTAL_TIME*_initialTurnTime;
			if( m_UpdateToTimeInner > TOTAL_TIME)
			{
				m_UpdateToTimeInner = TOTAL_TIME;
			}
        }

        public bool TimeTurnFinished        { get { return (m_UpdateToTimeInner == TOTAL_TIME); } }
		public float Difference         	{ get { return TOTAL_TIME - m_UpdateToTimeInner;  } }
        public bool ResetTurnTime           { get { return m_ResetTurnTime; } }
        public float Progress               { get { return m_UpdateToTimeInner / TOTAL_TIME; } }
        
		public CharacterActions Character
		{
			get{ return m_hCharacter; }
			set{ m_hCharacter = value; }
		}

        public int InitialPosition
        {
            get { return m_InitialPosition; }
            set { m_InitialPosition = value; }
        }

        public bool Return
        { 
           get {return m_Return;}
           set {m_Return = value;} 
        }

        public float ScaleTurnTimeMultiplier { set { m_ScaleTurnTimeMultiplier = value; } }
        
        /// <summary>
        /// Sets the pending flag so the next update() reports a change and forces a re-sort even if
        /// the gauge itself would not move.
        /// </summary>
        public void resetTurnTime()
        {
            m_UpdateToTimeInner = 0f;
            m_ResetTurnTime = true;
        }

        /// <summary>
        /// Fills the gauge and marks an extra turn, so that both __next and speedCompare put this
        /// character first.
        /// </summary>
        public void reTurn()
        {
            m_Return = true;  
            m_UpdateToTimeInner = TOTAL_TIME;        
        }
        
        public void decSpeedPercentage( float _percentage )
        {
            // Percent of a full gauge: 10 removes 2 of the 20. A negative percentage adds instead,
            // and the result is clamped to 0..20.
            float fill = m_UpdateToTimeInner - (_percentage*TOTAL_TIME*0.01f );
            if( fill < 0 )
            {
                fill = 0;
            }
            else if( fill > TOTAL_TIME )
            {
                fill = TOTAL_TIME;
            }
            
            Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "<b><color=#ff8800>Decrement speed</color></b>: <color=#eeeeee>Percentage: " + _percentage + "</color> <color=#eeeeee>Previous: " + m_UpdateToTimeInner + "</color> <color=#eeeeee>After: " + fill + "</color> ");
            m_UpdateToTimeInner = fill;
        }

		public int getRemainingFrames()
		{
			if(m_hCharacter.IsDead == false)
			{
				// Repeats the per-frame step that update() uses and counts frames until the gauge
				// is full. The count starts at 1, so a gauge at 10 with a step of 2.5 needs four
				// steps and returns 5.
				int count = 1;
				
				float actionsMultiplier = 1f;
				
				if(!m_hCharacter.IsAvatar)
				{
					actionsMultiplier = ((Creature)m_hCharacter).getSpellAbilityMultiplierSpeed();
				}
				
				float step = Time.deltaTime*50*m_ScaleTurnTime*actionsMultiplier;
				float inner = m_UpdateToTimeInner;
				
				while(inner < TOTAL_TIME)
				{
					inner += step;
					count ++;
				}
				
				return count;	
			}
			
			return int.MaxValue;
		}

        public bool update( int _turns = 1)
        {
            if (m_hCharacter.IsDead == false)
            {
                if(_turns < 1)
                {
                    _turns = 1;
                }
                
                m_ScaleTurnTimeMultiplier = 1f;
                
				if(m_hCharacter.GetType() == typeof( Creature ))
				{
				    m_ScaleTurnTimeMultiplier = ((Creature)m_hCharacter).getSpellAbilityMultiplierSpeed();
				}
                
                
                float previousTimer = m_UpdateToTimeInner;
                                
                // _turns multiplies one frame's step, so one call can advance several frames'
                // worth. The step is deltaTime times 50 times the cell's scale times the spell
                // multiplier.
                float advance = Time.deltaTime*50*m_ScaleTurnTime*m_ScaleTurnTimeMultiplier*_turns;                
                m_UpdateToTimeInner += advance;
                if (m_UpdateToTimeInner > TOTAL_TIME)
                {
                    m_UpdateToTimeInner = TOTAL_TIME;
                }
                
				m_hCharacter.Speed = (m_UpdateToTimeInner / TOTAL_TIME);
				
                if (m_ResetTurnTime)
                {
                    m_ResetTurnTime = false;
                    return true;
                }
                else
                {
                    // Unchanged only when the gauge was already full or the step was zero.
                    return (previousTimer != m_UpdateToTimeInner);
                }
            }
            else
            {
                return false;
            }
        }
        
    };
    
    private List<TSpeedCell>    mSpeedCharacters    = null;
    private bool                mNeedsChange        = false;
	/// <summary>
	/// Must be set true before update() advances any gauge.
	/// </summary>
	private bool                mCanUpdateTurnTime  = false;

    public bool CanUpdateTurnTime { set { mCanUpdateTurnTime = value; } }

	public CreatureSort()
	{
		mSpeedCharacters = new List<TSpeedCell>();
	}
	
    /// <summary>
    /// First pass takes a living character of the requested kind with an extra turn pending, even
    /// over full gauges earlier in the list; only otherwise is the first full gauge taken. Clears
    /// Return but leaves the gauge full until resetTurnTime is called, and returns null when nobody
    /// is ready.
    /// </summary>
    private CharacterActions __next( bool _avatar )
    {
        CharacterActions character = null;
        if (mSpeedCharacters != null)
        {
            for (int i = 0; i < mSpeedCharacters.Count && character == null; i++)
            {
                CharacterActions current = mSpeedCharacters[i].Character;
                if (current.IsDead == false && _avatar == current.IsAvatar && mSpeedCharacters[i].Return == true )
                {
                    mSpeedCharacters[i].Return = false;
                    character = current;
                }
            }

            for (int i = 0; i < mSpeedCharacters.Count && character == null; i++)
            {
                CharacterActions current = mSpeedCharacters[i].Character;
                if (current.IsDead == false && _avatar == current.IsAvatar && mSpeedCharacters[i].TimeTurnFinished == true)
                {
                    mSpeedCharacters[i].Return = false;
                    character = current;
                }
            }            
        }
        return character;
    }

	/// <summary>
	/// Cast directly, so every non-avatar entry must be a Creature and every avatar entry an
	/// Avatar.
	/// </summary>
	public Creature NextCreature { get { return (Creature)__next( false ); } }
	public Avatar   NextAvatar { get { return (Avatar)__next( true ); } }

	/// <summary>
	/// The second argument becomes the cell's turn-time scale and the third its starting gauge
	/// fraction, following the TSpeedCell constructor's order.
	/// </summary>
	public void addAvatar( Avatar _avatar, float _initialTurnTime, float _endTurnTime )
	{
		if( _avatar != null && mSpeedCharacters != null )
		{
			mSpeedCharacters.Add( new TSpeedCell( _avatar, _initialTurnTime, _endTurnTime) );
		}
	}
	
	public void addCreature( Creature _creature, float _scaleTurnTime, float _initialTurnTime )
	{
		if( _creature != null && mSpeedCharacters != null )
		{
			mSpeedCharacters.Add( new TSpeedCell( _creature, _scaleTurnTime, _initialTurnTime ) );
		}
	}
	
	/// <summary>
	/// Ordering used by Sort: nulls come first, then cells with an extra turn pending, then the
	/// smaller missing amount (the fuller gauge). On a tie, the higher InitialPosition comes first.
	/// </summary>
	private static int speedCompare( TSpeedCell _lhs, TSpeedCell _rhs )
	{
		if (_lhs == null)
		{
			if (_rhs == null)
			{
				return 0;
			}
			return -1;
		}
		
		if (_rhs == null)
		{
			return 1;
		}
		
        //First return turns
        if (_lhs.Return && !_rhs.Return)
        {
            return -1;
        }
        else if (!_lhs.Return && _rhs.Return)
        {
            return 1;
        }
        
		if (_lhs.Difference > _rhs.Difference)
		{
			return 1;
		}
        else if (_lhs.Difference < _rhs.Difference)
        {
            return -1;
        }
        else
        {
            if (_lhs.InitialPosition > _rhs.InitialPosition)
            {
                return -1;
            }
            else if (_lhs.InitialPosition < _rhs.InitialPosition)
            {
                return 1;
            }                
        }
        
		return 0;
	}

	public void removeDead()
	{
		// i-- after RemoveAt revisits the index the next entry slid into, so consecutive dead
		// entries are all removed.
		for( int i = 0;i<mSpeedCharacters.Count;i++)
		{
			if( mSpeedCharacters[i].Character.IsDead == true)
			{
                mSpeedCharacters.RemoveAt(i);
                i--;
			}
		}
	}
	
	public void update()
	{
        if (mCanUpdateTurnTime && mSpeedCharacters != null && ScreenManager.Instance.exists("UI"))
        {
            GameObject uiElement = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);

            if (uiElement != null && uiElement.GetComponent<ScreenUI>() != null)
			{
				// Turns false when a living creature already has a full gauge, which pauses the
				// fast-forward until that creature acts.
				bool allFinished = true;
					
				foreach ( TSpeedCell item in mSpeedCharacters)
				{
					if( item.Character.IsAvatar == false && 
                        item.TimeTurnFinished == true &&
                       	item.Character.IsDead == false)
					{
						allFinished = false;
						break;
					}
				}
				if(!allFinished)
				{
					// A pending reset or extra turn lets the advance run anyway, so those changes
					// get applied and sorted.
					foreach ( TSpeedCell item in mSpeedCharacters)
					{
						if( item.ResetTurnTime || item.Return)
						{
							allFinished = true;
							break;
						}
					}
				}

				if( allFinished )
				{
					
					// The fewest frames any living creature needs to fill. For example, creatures
					// needing 5 and 8 frames give n = 5, so every gauge advances five frames of
					// steps at once and the first creature fills, with overshoot clamped. With no
					// creatures, the value stays int.MaxValue.
					int minCount = int.MaxValue;
					
					foreach ( TSpeedCell item in mSpeedCharacters)
					{
						if( !item.Character.IsAvatar )
						{
							int count = item.getRemainingFrames();
							if( count < minCount )
							{
								minCount = count;
							}
						}
					}
					
					int n = (int)( ( (float)minCount/TSpeedCell.UPDATES ) );

					foreach ( TSpeedCell item in mSpeedCharacters)
					{
						// |= keeps the flag set if any cell changed, whatever later cells return.
						mNeedsChange |= item.update( n );
					}
				}
			}
        }
        if (mNeedsChange)
        {
			Sort();
			mNeedsChange = false;
        }
	}

	/// <summary>
	/// Bubble sort that repeats passes until one makes no swap. Swapping only on a strictly greater
	/// result keeps equal cells in their current order.
	/// </summary>
	private void Sort ()
	{
		int n = mSpeedCharacters.Count;
		
		bool finished;
		
		do
		{
			finished = true;
			
			for( int i = 0;i < n - 1;i++)
			{
				TSpeedCell previous    = mSpeedCharacters[ i ];
				TSpeedCell next    	   = mSpeedCharacters[ i+1 ];
				
				if (speedCompare( previous, next ) > 0)
				{
					finished   = false;
					
					mSpeedCharacters[i+1] = previous;
					mSpeedCharacters[i]   = next;
				}
			}
		}while (!finished);
	}


    public void decSpeedPercentage( CharacterActions _character, float _percentage )
    {
        if (mSpeedCharacters != null)
        {
            foreach (TSpeedCell item in mSpeedCharacters)
            {
                if (item.Character == _character)
                {
                    item.decSpeedPercentage(_percentage);
					return;
                }
            }
        }
    }
	
	/// <summary>
	/// Moves _percentage of a full gauge from one character to another, and does nothing unless
	/// both are in the list. Each side is clamped separately, so the amounts taken and given can
	/// differ near 0 or 20.
	/// </summary>
	public void exchangeSpeedPercentage( CharacterActions _toRemove , Creature _toAdd, float _percentage )
	{
		if (mSpeedCharacters != null)
        {
            foreach (TSpeedCell fromCell in mSpeedCharacters)
            {
                if (fromCell.Character == _toRemove)
                {
					foreach (TSpeedCell toCell in mSpeedCharacters)
		            {
		                if (toCell.Character == _toAdd)
		                {
		                    fromCell.decSpeedPercentage(_percentage);
						    toCell.decSpeedPercentage(-_percentage);
							return;
		                }
		            }
                }
            }
        }
	}	

    public void setScaleTurnTimeMultiplier( CharacterActions _character, float _multiplier )
    {
        if (mSpeedCharacters != null)
        {
            foreach (TSpeedCell item in mSpeedCharacters)
            {
                if (item.Character == _character)
                {
                    item.ScaleTurnTimeMultiplier = _multiplier;
                    return;
                }
            }
        }
    }

    public void resetTurnTime( CharacterActions _character )
    {
        if (mSpeedCharacters != null)
        {
            foreach ( TSpeedCell item in mSpeedCharacters)
            {
                if( item.Character == _character )
                {
                    item.resetTurnTime();
                    return;
                }  
            }
        }
    }

    public void reTurn(CharacterActions _character)
    {
        if (mSpeedCharacters != null)
        {
            foreach (TSpeedCell item in mSpeedCharacters)
            {
                if (item.Character == _character)
                {
                    item.reTurn();
                    return;
                }
            }
        }
	}

    /// <summary>
    /// By default only creatures are reset; pass false to reset avatars too.
    /// </summary>
    public void resetAllTurnTimes( bool _onlyCreatures = true )
    {
        if ( mSpeedCharacters != null )
        {
            foreach ( TSpeedCell item in mSpeedCharacters )
            {
                if( item.Character != null )
				{
					//We need to reset the turn of all the enemies to make sure that they are in the right position
					//Otherwise the reset is going to reset the enemies bars and will progress.
					if( item.Character.IsAvatar == false || !_onlyCreatures )
					{
						item.resetTurnTime();
					}
				}
            }
        }
    }
	
    public void clearEnemies( )
    {
        if ( mSpeedCharacters != null)
        {
            for(int i = 0;i<mSpeedCharacters.Count;i++)
			{
				if (mSpeedCharacters[i].Character.IsEnemy)
				{
					mSpeedCharacters.RemoveAt(i--);
				}
			}
        }
    }

    public float getAvatarProgress( bool enemy = false )
    {
        if (mSpeedCharacters != null)
        {
            foreach (TSpeedCell item in mSpeedCharacters)
            {
                // Returns the first avatar whose enemy flag matches, or 0 when none does.
                if (item.Character != null && item.Character.IsAvatar && enemy == item.Character.IsEnemy)
                {
                    return item.Progress;
                }
            }
        }
        return 0;
    }       
}
