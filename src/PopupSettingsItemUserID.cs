/*
 * A settings row that shows the player's UID and the build version, and has a button that opens
 * the legal page in the external browser. configure finds the children named Title, Status and
 * ButtonPP, then fills in the texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupSettingsItemUserID : IPopupSettingsItem 
{
	private GameObject mGOUID;
	private GameObject mGOVersion;

	private void __openPP()
	{
		Application.OpenURL(GlobalConstants.LEGAL_URL);
	}

	public override void configure()
	{
		Transform[] all = this.gameObject.GetComponentsInChildren<Transform>();
		for (int i = 0; i < all.Length; i++)
		{
			if (all[i].name == "Title")
				mGOUID = all[i].gameObject;
			else if (all[i].name == "Status")
				mGOVersion = all[i].gameObject;
			else if (all[i].name == "ButtonPP")
				all[i].gameObject.GetComponent<Button>().onClick.AddListener(__openPP);
		}
		translate();
	}

	public override void clone(GameObject _go)
	{
	}
	
	public override void translate()
	{
		if (mGOUID != null)
		{
			mGOUID.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_SETTINGS_UID", GameSessionManager.SharedInstance.GetUID());
		}
		if (mGOVersion != null)
		{
			// The version text is the client build version, a dot, and the server revision. For
			// example "1.2" and "45" give "1.2.45". If the CaletySettings resource fails to load,
			// the version text is left unchanged.
			CaletySettings cfg = (CaletySettings)Resources.Load("CaletySettings");
            if (cfg != null)
            {
                mGOVersion.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_SETTINGS_VERSION", cfg.GetClientBuildVersion()+"."+ServerManager.SharedInstance.GetRevisionVersion());
            }
		}
	}
}
