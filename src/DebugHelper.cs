/*
 * Builds one log line that lists every enemy and every ally with their element, current life and
 * total life. It sends the line under the gameplay tag in the given color, and does so only when
 * the UI screen already exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugHelper {

	public static void LogCharactersLifes ( string _color = "#ffffff" ) {
		string tLogMsg = string.Empty;
		if (ScreenManager.Instance.exists("UI"))
		{//the screen is already loaded
			// The returned object must carry a ScreenUI whose GameScene holds the enemy and ally
			// lists.
			GameObject tObj = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			List<GameObject> tEnemies = tObj.GetComponent<ScreenUI>().GameScene.Enemies;
			tLogMsg += "Enemies (" + tEnemies.Count + "): ";
			foreach (GameObject itEnemy in tEnemies) {
				// Each entry reads [element|life/total], so a creature at 30 of 100 life ends with
				// |30/100].
				tLogMsg += "[" + itEnemy.GetComponent<Creature> ().Element + "|" + itEnemy.GetComponent<Creature> ().Life + "/" + itEnemy.GetComponent<Creature> ().TotalLife + "]";
			}
			List<GameObject> tAllies = tObj.GetComponent<ScreenUI>().GameScene.Allies;
			tLogMsg += " - Allies (" + tAllies.Count + "): ";
			foreach (GameObject itEnemy in tAllies) {
				tLogMsg += "[" + itEnemy.GetComponent<Creature> ().Element + "|" + itEnemy.GetComponent<Creature> ().Life + "/" + itEnemy.GetComponent<Creature> ().TotalLife + "]";
			}
			// Wraps the message in rich-text color tags, so the default color gives
			// <color=#ffffff>…</color>.
			Debug.TaggedLog (DebugTags.GAMEPLAY_TAG, "<color=" + _color + ">" + tLogMsg + "</color>");
		}
	}
}
