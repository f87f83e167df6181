using UnityEngine;

public class TextureAnimator : MonoBehaviour {
	[Range(-1f, 1f)]
	public float m_fGlobalSpeedH;
	[Range(-1f, 1f)]
	public float m_fGlobalSpeedV;
	
	public bool m_bDiffuseSpecific;
	[Range(-1f, 1f)]
	public float m_fDiffuseSpeedH;
	[Range(-1f, 1f)]
	public float m_fDiffuseSpeedV;
	
	public bool m_bEmissiveSpecific;
	[Range(-1f, 1f)]
	public float m_fEmissiveSpeedH;
	[Range(-1f, 1f)]
	public float m_fEmissiveSpeedV;
	
	private Material            m_kMeshMaterial;
	private Renderer            m_kRenderer;
	
	private Vector2             m_kTempVector = new Vector2();

	void	Awake()
	{
		// Grab a handle to the Renderer component
		m_kRenderer = transform.GetComponent<Renderer>();
	}

	/// <summary>
	/// Scrolls the offset of one texture property by speed times deltaTime; specific speeds replace
	/// the global ones when the flag is set.
	/// </summary>
	void	SetProcessedUVs(	string 	strTextureMap,
	                        	bool 	bSpecificCoords,
	                         	float 	bSpecificSpeedH,
	                         	float 	bSpecificSpeedV )
	{
		float fFinalSpeedH = m_fGlobalSpeedH;
		float fFinalSpeedV = m_fGlobalSpeedV;

		//El update de 2 elementos que usan un mismo material y tienen MaterialScrollLib se vuelve loco
		//la manera que tengo de detectar esto y asi arreglarlo es comprobar la velocidad de las texturas,
		//pero esto es llamado dos veces por frame si tienes una textura en difusa y en emissive, no se si
		//es correcto dejarlo de esta manera.
		if( bSpecificCoords == true )
		{
			fFinalSpeedH = bSpecificSpeedH;
			fFinalSpeedV = bSpecificSpeedV;
		}

		// With both speeds zero the material is not touched, so objects sharing a material are not
		// pushed twice per frame.
		if (fFinalSpeedH == 0f && fFinalSpeedV == 0f)
			return;

		// Skips materials lacking the property, such as ones without _EmissiveTex.
		if ( m_kRenderer.material.HasProperty( strTextureMap ) != true )
		{
			return;
		}
		
		m_kTempVector = m_kRenderer.material.GetTextureOffset( strTextureMap);

        m_kTempVector.x += ( Time.deltaTime * fFinalSpeedH );
        // Keeps each offset within -1..1 by wrapping one whole tile, which leaves the texture
        // looking the same.
        if (m_kTempVector.x > 1)
        {
            m_kTempVector.x -= 1;
        }

        if (m_kTempVector.x < -1)
        {
            m_kTempVector.x += 1;
        }

        m_kTempVector.y += ( Time.deltaTime * fFinalSpeedV );
        if (m_kTempVector.y > 1)
        {
            m_kTempVector.y -= 1;
        }

        if (m_kTempVector.y < -1)
        {
            m_kTempVector.y += 1;
        }

        m_kRenderer.material.SetTextureOffset( strTextureMap, m_kTempVector );
    }
    
	void	Update ()
	{
        if ( m_kRenderer.material != null )
        {
            SetProcessedUVs(	"_MainTex",
                            	m_bDiffuseSpecific,
                          		m_fDiffuseSpeedH,
                          		m_fDiffuseSpeedV );

            SetProcessedUVs(	"_EmissiveTex",
                            	m_bEmissiveSpecific,
                       			m_fEmissiveSpeedH,
                          		m_fEmissiveSpeedV );
        }
	}
}
