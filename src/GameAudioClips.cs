/*
 * Declares an empty MonoBehaviour component without any fields or methods.
 */
#region Includes

using UnityEngine;

#endregion

public class GameAudioClips : MonoBehaviour
{

}
