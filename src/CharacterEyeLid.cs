/*
 * Animates blinking by enabling either an open-eye or a closed-eye renderer each frame; both
 * renderers are given from outside. A random inter-blink timer starts either a single blink or,
 * one time in four, a double blink. A short closed timer paces each phase, and a counter tracks
 * how many phases are left. A Creature found beside it keeps the eye shut while it is dead or
 * reports closed eyes.
 */
using System;
using UnityEngine;

public class CharacterEyeLid : MonoBehaviour
{
	public void SetEyeOpenRenderer( Renderer kRenderer )
	{
		m_kEyeOpenRenderer = kRenderer;
	}

	public void SetEyeCloseRenderer( Renderer kRenderer )
	{
		m_kEyeCloseRenderer = kRenderer;
	}


	private void Awake()
	{
        m_kEyeLidTimer 		        = new DeltaTimer( false );
		m_kEyeLidClosedTimer        = new DeltaTimer( false );
		m_bEyeOpened		        = 0;
		m_bEyeLidSequence 	        = false;
	}
	
	
	void Update()
	{
		if ( m_kEyeLidTimer.IsFinished() == true
		     && m_bEyeLidSequence == false )
		{
			if ( UnityEngine.Random.value <= 0.25f )
			{
				m_bEyeLidSequence = true;
				m_kEyeLidClosedTimer.Start( c_fDefaultClosedEyeTimeMS, false );
				// Odd counter values show the eye closed, so this plays closed, open, closed, and
				// then open again at 0.
				m_bEyeOpened = 3;
			}
			else
			{
				m_kEyeLidClosedTimer.Start( c_fDefaultClosedEyeTimeMS, false );
				m_bEyeOpened = 1;
				// Waits 1000 plus up to 4000 more, so 1000 to 5000 timer units, before the next
				// blink.
				m_kEyeLidTimer.Start( c_fDefaultTimeInterEyeLid*0.25f + UnityEngine.Random.value*c_fDefaultTimeInterEyeLid, false );
			}
		}

		bool bDoOpenEye = true;
		if ( m_bEyeLidSequence == true )
		{
			if ( m_bEyeOpened % 2 != 0 )
			{
				bDoOpenEye = false;
			}
			else
			{
				bDoOpenEye = true;
			}
		}
		else
		{
			bDoOpenEye = ( m_bEyeOpened == 0 );
		}

		if ( m_pCreatureScript == null )
		{
			// Retried every frame until found; it needs a parent transform.
			m_pCreatureScript = transform.parent.GetComponentInChildren<Creature>();
		}

		if ( m_pCreatureScript != null )
		{
			if ( m_pCreatureScript.IsDead == true
			     || m_pCreatureScript.hasEyesClosed() == true )
			{
				bDoOpenEye = false;
			}
		}

		if ( m_kEyeOpenRenderer != null )
		{
			m_kEyeOpenRenderer.enabled = bDoOpenEye;
		}
		if ( m_kEyeCloseRenderer != null )
		{
			m_kEyeCloseRenderer.enabled = !bDoOpenEye;
		}

		//
		// Check for sequence
		//
		if ( m_bEyeOpened > 0 && m_kEyeLidClosedTimer.IsFinished() == true )
		{
			m_bEyeOpened--;
			
			if ( m_bEyeLidSequence == true )
			{
				if ( m_bEyeOpened == 0 )
				{
					m_kEyeLidTimer.Start( c_fDefaultTimeInterEyeLid*0.25f + UnityEngine.Random.value*c_fDefaultTimeInterEyeLid, false );
					m_bEyeLidSequence = false;
				}
				else
				{
					m_kEyeLidClosedTimer.Start( c_fDefaultClosedEyeTimeMS, false );
				}
			}
		}
	}
	
	
	
	
	private Renderer			m_kEyeOpenRenderer				= null;
	private Renderer			m_kEyeCloseRenderer				= null;
	
	private Creature			m_pCreatureScript				= null;
	
	private DeltaTimer			m_kEyeLidTimer					= null;
	private DeltaTimer			m_kEyeLidClosedTimer			= null;
	private int 				m_bEyeOpened					= 0;
	private bool				m_bEyeLidSequence				= false;
	
	private readonly float 		c_fDefaultTimeInterEyeLid 		= ( 1000.0f*4.0f );
	
	private readonly float		c_fDefaultClosedEyeTimeMS 		= ( 1000.0f*0.1f );
}
