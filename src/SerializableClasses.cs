/*
 * Wraps Vector3 and Quaternion as [Serializable] classes with public float fields. Implicit
 * conversion turns a Unity value into a new wrapper. The V3 and Q properties rebuild the Unity
 * value or refill the fields from one.
 */
using UnityEngine;

public class SerializableClasses : MonoBehaviour
{
	[System.Serializable]
	public class Vector3Serializer
	{	
		public float x,y,z;			
		public Vector3Serializer(Vector3 value)
		{ Fill(value);
		}
		
		/// <summary>
		/// Copies the components into a separate wrapper, so later changes to one leave the other
		/// as it was.
		/// </summary>
		public Vector3Serializer(Vector3Serializer value)
		{	x = value.x;
			y = value.y; 
			z = value.z;		
		}		
	    /// <summary>
	    /// Each conversion allocates a new wrapper.
	    /// </summary>
	    public static implicit operator Vector3Serializer(Vector3 value)
		{	return new Vector3Serializer(value);	
		}
		
		public void Fill( Vector3 v3 ) { x=v3.x; y=v3.y;z=v3.z; }						
		public Vector3 V3 { get{ return new Vector3(x,y,z);} set{ Fill (value); } } 
	}
	

	[System.Serializable]
	public class QuaternionSerializer
	{	
		public float x,y,z,w;					
		public QuaternionSerializer(Quaternion value) 		
		{ Fill(value);
		}
		
		public QuaternionSerializer(QuaternionSerializer value)
		{	x = value.x;
			y = value.y; 
			z = value.z;
			w = value.w;
		}		
	    public static implicit operator QuaternionSerializer(Quaternion value) 		
		{	return new QuaternionSerializer(value);	
		}
		
		public void Fill( Quaternion q ) { x=q.x; y=q.y;z=q.z;w=q.w; }	
		
		/// <summary>
		/// Builds the quaternion from the stored components as they are, without normalizing.
		/// </summary>
		public Quaternion Q { get{ return new Quaternion(x,y,z,w);} set{ Fill (value); } } 
	}
}
