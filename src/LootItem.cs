using UnityEngine;

/// <summary>
/// Has no fields or behaviour of its own.
/// </summary>
public class LootItem : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
