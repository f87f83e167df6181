/*
 * Backs the news tab. configure wires each named button to a handler that opens an external page.
 * The support button builds a feedback email with player and device details when an email account
 * is available. Otherwise it opens the support page.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupInboxNews : MonoBehaviour
{
	void __openFB()
	{
		Application.OpenURL( GlobalConstants.INBOX_FACEBOOK );
	}

	void __openTwitter()
	{
		Application.OpenURL( GlobalConstants.INBOX_TWITTER );
	}
	
	void __openYoutube()
	{
		Application.OpenURL( GlobalConstants.INBOX_YOUTUBE );
	}

	void __openForum()
	{
		Application.OpenURL( GlobalConstants.INBOX_FORUM );
	}

	void __openFAQ()
	{
		Application.OpenURL( GlobalConstants.INBOX_FAQ );
	}

	void __openSupport()
	{
		// useIntent is always false, so the branch depends only on the email account check.
		bool useIntent = false;
		if (useIntent || DeviceUtilsManager.SharedInstance.CheckEmailAccountAvailable())
		{
			string to = "mailto:support@elementalguardians.example";
			// The subject goes in the query string, and "&body=" is left open so the escaped body
			// is appended straight after it in the URL.
			string subject = "?subject=" + Uri.EscapeUriString("MM Elemental Guardians - Feedback") + "&body=";
			string body = string.Empty;
			body += "[" + TranslationsManager.Instance.get("TID_SUPPORT_FEEDBACK") + "]\n";
			body += "=================================\n";
			body += "Name: " + AvatarManager.Instance.Name + "\n";
			body += "Level: " + AvatarManager.Instance.Level + "\n";
			body += "Device: " + SystemInfo.deviceModel + "\n";
			body += "OS Software: " + SystemInfo.operatingSystem + "\n";
			// The version line is added only when the settings asset loads; it joins the client
			// build version and the server revision with a dot.
			CaletySettings caletySettings = (CaletySettings)Resources.Load("CaletySettings");
			if (caletySettings != null)
				body += "Game version: " + caletySettings.GetClientBuildVersion() + "." + ServerManager.SharedInstance.GetRevisionVersion().ToString() + "\n";
			body += "Language: " + TranslationsManager.Instance.Language + "\n";
			// The whole body is escaped once, so spaces and newlines survive inside the mailto
			// URL.
			body = Uri.EscapeUriString(body);
			Application.OpenURL(to + subject + body);
		}
		else
		{
			Application.OpenURL(GlobalConstants.INBOX_SUPPORT);
		}
	}


	public void configure()
	{
		Transform[] components = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform component in components)
		{
			if ( component.name == "ButtonFB" )
			{
				// Each button removes its handler before adding it, so calling configure again
				// does not make one click open a page twice.
				component.gameObject.GetComponent<Button>().onClick.RemoveListener( __openFB );
				component.gameObject.GetComponent<Button>().onClick.AddListener( __openFB );
			}
			else if ( component.name == "ButtonTwitter" )
			{
				component.gameObject.GetComponent<Button>().onClick.RemoveListener( __openTwitter );
				component.gameObject.GetComponent<Button>().onClick.AddListener( __openTwitter );
			}
			else if ( component.name == "ButtonYoutube" )
			{
				component.gameObject.GetComponent<Button>().onClick.RemoveListener( __openYoutube );
				component.gameObject.GetComponent<Button>().onClick.AddListener( __openYoutube );
			}
			else if ( component.name == "ButtonForum" )
			{
				component.gameObject.GetComponent<Button>().onClick.RemoveListener( __openForum );
				component.gameObject.GetComponent<Button>().onClick.AddListener( __openForum );
			}
			else if ( component.name == "ButtonFAQ" )
			{
				component.gameObject.GetComponent<Button>().onClick.RemoveListener( __openFAQ );
				component.gameObject.GetComponent<Button>().onClick.AddListener( __openFAQ );
			}
			else if ( component.name == "ButtonSupport" )
			{
				component.gameObject.GetComponent<Button>().onClick.RemoveListener( __openSupport );
				component.gameObject.GetComponent<Button>().onClick.AddListener( __openSupport );
			}
		}
	}
}
