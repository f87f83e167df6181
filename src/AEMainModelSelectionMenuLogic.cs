/*
 * Empty MonoBehaviour: it holds no state, and its constructor only calls the base one.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEditor;

public class AEMainModelSelectionMenuLogic : MonoBehaviour
{
	public AEMainModelSelectionMenuLogic() :
		base()
	{
	}
}
