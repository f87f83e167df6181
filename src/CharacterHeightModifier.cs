/*
 * Snaps its parent object onto the ground every frame by casting a ray down onto the ground
 * collider layer. It then lifts the parent by the model's default height, taken from the parent's
 * events controller. The first height update also registers the parent with ActionsManager as a
 * battle creature when IsCreature is set, and destruction unregisters it.
 */
using UnityEngine;

public class CharacterHeightModifier : MonoBehaviour
{
	public bool IsCreature
	{
		get { return m_bIsCreature; }
		set { m_bIsCreature = value; }
	}
	
	private bool m_bIsCreature = true;

	// Use this for initialization
	private void Awake()
	{
		m_kNewPosition = new Vector3();
		m_pEventsController = transform.parent.GetComponent<AEEventsController>();
		m_bFirstTimeCalculated = true;
    }
	
	// Update is called once per frame
    void Update()
    {
		UpdateHeight();
    }

	void OnDestroy()
	{
		if(ActionsManager.IsAlive())
		{
			ActionsManager.SharedInstance.RemoveBattleCreature( transform.parent.gameObject );
		}
    }
	
	public void UpdateHeight()
	{
		//
		// Calc ground position
		//
		
		m_kNewPosition = transform.parent.position;
        // Starts 1000 units above and casts 2000 units down, so ground up to 1000 below the parent
        // is found.
        m_kNewPosition.y = transform.parent.position.y + 1000;
        
		Ray kRay 			= new Ray( m_kNewPosition, Vector3.down );
        RaycastHit kHit;

        if ( Physics.Raycast(kRay, out kHit, 2000, GlobalConstants.LAYER_GROUND_COLLIDER ) )
        {
			Vector3 kHitPosition = kRay.GetPoint(kHit.distance);
			m_kNewPosition.y = kHitPosition.y;
			
			float fModelDefaultHeight = 0.0f;
			if( m_pEventsController != null && m_pEventsController.m_kActionsData != null  )
			{	
				// Scaled by the x axis only. For example, a default height of 0.5 at scale 2 over
				// ground at y 3 puts the parent at y 4.
				fModelDefaultHeight = m_pEventsController.m_kActionsData.m_fModelDefaultHeight*transform.lossyScale.x;
			}
			
			m_kNewPosition.y += fModelDefaultHeight;

	        transform.parent.position = m_kNewPosition;
		}
		
		//Primera vez que se calcula tambien nos apuntamos la posicion inicial de la criatura de las Actions
		if(m_bFirstTimeCalculated == true)
		{
			if(m_bIsCreature)
			{
				ActionsManager.SharedInstance.AddBattleCreature( transform.parent.gameObject );
			}
			m_bFirstTimeCalculated = false;
		}
    }
	
	private Vector3 m_kNewPosition;
	private AEEventsController m_pEventsController;
	private bool m_bFirstTimeCalculated;
}
