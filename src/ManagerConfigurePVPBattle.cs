/*
 * Runs a PVP matchmaking loop through ManagerGameFlow. startPVPBattle requests the next idle
 * candidate, and each failed request queues generation of new candidates followed by another
 * request. The loop ends in E_FINISHED on success, or in E_ERROR once the retry limit is reached.
 * Results arrive only through the queued callbacks.
 */
using UnityEngine;

//------------------------------------------------------------------------------------------------------------------------------------
//------------------------------------------------------------------------------------------------------------------------------------
public class ManagerConfigurePVPBattle : MonoBehaviour
{
		//------------------------------------------------------------------------------------------------------------------------------------
		//------------------------------------------------------------------------------------------------------------------------------------
		static ManagerConfigurePVPBattle mThis;
		/// <summary>
		/// Counts candidate-generation rounds since the last start.
		/// </summary>
		int mRetries;
		/// <summary>
		/// Starts as E_IDLE, the enum's default value.
		/// </summary>
		eStatus mStatus;
		static readonly int MAX_RETRIES = 5;
    
		// Permite realizar todo el proceso de creación y disponibilidad de una partida PVP
		public enum eStatus
		{
			E_IDLE,						// No ha hecho cosas por el completo o ha podido hacer lo que quería
			E_GETTING_NEXT_IDLE , 		// Está en busca de Candidatos Idle o creados
			E_GENERATING_NEW_CANDIDATES, // Está generando nuevos candidatos
	
	
			E_ERROR,
			E_FINISHED
		}
    
    
	//=========================================
	//=========================================
	private void	Update ()
	{


	}
	//-------------------------------------------------------------------
	private	void	__newCandidatesDone()
	{
		// After new candidates are generated, the idle request is made again with the same false
		// flag that the start uses.
		mStatus = eStatus.E_GETTING_NEXT_IDLE;
		ManagerGameFlow.getThis().addActionPVPMatchmakingGetNextIdle(false, __nextIdleGot);
	}
	//-------------------------------------------------------------------
	private void __nextIdleGot(bool _status)
	{
		if(_status) mStatus = eStatus.E_FINISHED;
		else 
		{
			// With MAX_RETRIES at 5, failures one to five each raise mRetries, to 1 through 5, and
			// regenerate candidates. The sixth failure sets E_ERROR, so at most six idle requests
			// are made.
			if(mRetries == MAX_RETRIES) mStatus = eStatus.E_ERROR;
			else
			{
				mRetries ++;

				mStatus = eStatus.E_GENERATING_NEW_CANDIDATES;
				ManagerGameFlow.getThis().addActionPVPMatchmakingNewCandidates(__newCandidatesDone);
			}
		}
	}
	// Comienza el proceso de configuracion de una partida 1vs1
    //-------------------------------------------------------------------
	public  void	startPVPBattle()
    {
		// Ignored while a request or generation is pending, so a second start cannot run two loops
		// at once.
		if(mStatus == eStatus.E_IDLE || mStatus == eStatus.E_ERROR || mStatus == eStatus.E_FINISHED)
		{
			mRetries = 0;

			mStatus = eStatus.E_GETTING_NEXT_IDLE;
			ManagerGameFlow.getThis().addActionPVPMatchmakingGetNextIdle(false, __nextIdleGot);
		}
    }
    //-------------------------------------------------------------------
    public static ManagerConfigurePVPBattle getThis()
    {
        // Returns null without caching when no object named ManagerConfigurePVPBattle exists.
        if (mThis == null)
        {
            GameObject singletonObject = GameObject.Find("ManagerConfigurePVPBattle");
            if (singletonObject != null)
            {
                mThis = singletonObject.GetComponent<ManagerConfigurePVPBattle>();
            }
            else
                return null;
        }
        return mThis;
    }
    //-------------------------------------------------------------------
    private void Awake()
    {
        gameObject.name = "ManagerConfigurePVPBattle";
    }
}
