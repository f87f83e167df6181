/*
 * Fetches server-driven customizations for the logged-in session and turns the reply into
 * definition changes and queued popups. GetCustomizationsFromServer empties the popup queue and
 * sends the customizer command; the reply reaches OnCustomizerResponseCMD through the callback
 * that Initialise registers when SharedInstance first builds the object. Each experiment and
 * customization entry goes to ProcessContent, which rewrites definition attributes through
 * AlterRulesFiles and then builds popup configs with ProcessPopup and the Parse helpers. The
 * current entry's code and popup key sit in fields so reward buttons can carry them. Callers take
 * popups with GetCustomiserPopupByType and hear progress through the optional listener.
 */
using Facebook.Unity;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomizerManager
{

    /// <summary>
    /// What a popup button does when pressed, chosen in ParseButton from the button's "action"
    /// string.
    /// </summary>
    public enum ePopupButtonAction
    {
        CLOSE,
        BUY_PRODUCT,
        OPEN_SHOP,
        OPEN_URL,
        REWARD
    }

    /// <summary>
    /// Reported through onCustomizationError when a rule names a definition or attribute that the
    /// definitions lookup does not know.
    /// </summary>
    public enum eCustomizerError
    {
        E_NO_DEFINITION_FOUND,
        E_NO_ATTRIBUTE_FOUND
    }

    /// <summary>
    /// UNKNOWN is never assigned by ProcessPopup; GetCustomiserPopupByType takes it as "any type".
    /// </summary>
    public enum eCustomiserPopupType
    {
        E_CUSTOMISER_POPUP_DEFAULT,
        E_CUSTOMISER_POPUP_INFO,
        E_CUSTOMISER_POPUP_QUERY,
        E_CUSTOMISER_POPUP_URL,
        E_CUSTOMISER_POPUP_STARTERPACK,
        E_CUSTOMISER_POPUP_UNKNOWN
    }

    /// <summary>
    /// Every callback is an empty virtual, so a subclass overrides only the events it needs, and a
    /// listener that overrides nothing is harmless.
    /// </summary>
    public class CustomizerListener
    {
        public virtual void onCustomizationError(eCustomizerError eError, string strSKU, string strAttrib) { }
        public virtual void onNewPopupReceived() { }
        public virtual void onCustomizationFinished() { }
    }

    /// <summary>
    /// The customizer code and popup type are filled in only for reward buttons; other actions
    /// leave them at their defaults.
    /// </summary>
    public class CustomiserPopupButton : CaletyConstants.PopupButton
    {
        public ePopupButtonAction m_eButtonAction;
        public long m_iCustomizerCode;
        public string m_strCustomizerPopupType;
    }

    /// <summary>
    /// Built only for starter pack popups, where every field comes from that popup's "texts" and
    /// "params".
    /// </summary>
    public class Campaign
    {
        public string m_strName;
        public float m_fDuration;
        public string m_strTIDTitleName;
        /// <summary>
        /// Holds two offer variants, the A1 to A4 lines and the B1 to B4 lines, in that order.
        /// </summary>
        public List<List<string>> m_kCustomLinesOffers = new List<List<string>>();
        /// <summary>
        /// Stays 0 when "maxTimesShown" is missing or not an integer.
        /// </summary>
        public int m_iMaxTimesToOfferStarterPack;
        public int m_iMaxTimesToBoughtStarterPack;
    }

    public class CustomiserPopupConfig : CaletyConstants.PopupConfig
    {
        public eCustomiserPopupType m_eType;
        public Campaign m_kCampaign;
    }

    /// <summary>
    /// One entry per experiment in a server reply, with fallback name, group name and a group code
    /// of -1 for absent fields.
    /// </summary>
    public struct Experiment
    {
        public string m_strName;
        public long m_iGroupCode;
        public string m_strGroupName;
    }

    // Singleton
    private static CustomizerManager s_pInstance = null;

    // LISTENER
    private CustomizerListener m_kCustomizationListener = null;

    // CMD Network
    private static readonly string CMD_CUSTOMIZER = "customizer";

    // POPUPS
    private List<CustomiserPopupConfig> m_kPopupsToShow = new List<CustomiserPopupConfig>();
    /// <summary>
    /// Lock object guarding m_kPopupsToShow, taken by the enqueue in ProcessPopup, by the clear
    /// before each request and by GetCustomiserPopupByType.
    /// </summary>
    private readonly UnityEngine.Object m_kPopupsMutex = new UnityEngine.Object();

    // EXPERIMENTS
    private List<Experiment> m_kExperiments = new List<Experiment>();

    /// <summary>
    /// Code of the experiment or customization entry being processed; reward buttons copy it, so it
    /// must be set before ProcessContent runs for that entry.
    /// </summary>
    private long m_iCustomizationCode = -1;
    /// <summary>
    /// Key of the popup being processed, set by ProcessContent just before ProcessPopup so a reward
    /// button can record which popup produced it.
    /// </summary>
    private string m_strCustomizationPopupType = string.Empty;

    public static CustomizerManager SharedInstance
    {
        get
        {
            // Creating the instance also registers the network callback, so the response handler
            // exists before any request can be sent.
            if (s_pInstance == null)
            {
                s_pInstance = new CustomizerManager();
                s_pInstance.Initialise();
            }
            return s_pInstance;
        }
    }

    /// <summary>
    /// Handles the customizer reply: experiments are processed before customizations, so when both
    /// change the same attribute the customization is applied last. It returns true whatever the
    /// reply holds.
    /// </summary>
    private bool OnCustomizerResponseCMD(string strResponse, string strCmd, int iResponseCode)
    {
        JSONNode kResultGlobal = JSON.Parse(strResponse);

        if (kResultGlobal != null)
        {
            // A non-200 status or an unparsable body does nothing, and onCustomizationFinished is
            // not called in either case.
            if (iResponseCode == 200)
            {
                JSONArray kExperimentsArr = kResultGlobal["data"]["res"]["experiments"].AsArray;
                if (kExperimentsArr != null)
                {
                    // The experiment list only grows; nothing in this class clears it, so repeated
                    // requests append the same experiments again.
                    for (int iIndex = 0; iIndex < kExperimentsArr.Count; iIndex++)
                    {

                        JSONNode kExperimentsObj = kExperimentsArr[iIndex];
                        if (kExperimentsObj != null)
                        {

                            Experiment actuaExp = new Experiment();
                            actuaExp.m_strName = "nonamedExp";
                            actuaExp.m_strGroupName = "nonamedGroup";
                            actuaExp.m_iGroupCode = -1;

                            if (!string.IsNullOrEmpty(kExperimentsObj["name"]))
                            {
                                actuaExp.m_strName = kExperimentsObj["name"];
                            }
                            if (!string.IsNullOrEmpty(kExperimentsObj["group"]))
                            {
                                // A present group that is not a number is read by the JSON
                                // library's long conversion rather than left at -1.
                                actuaExp.m_iGroupCode = kExperimentsObj["group"].AsLong;
                            }
                            if (!string.IsNullOrEmpty(kExperimentsObj["groupName"]))
                            {
                                actuaExp.m_strGroupName = kExperimentsObj["groupName"];
                            }

                            m_kExperiments.Add(actuaExp);

                            // Set before ProcessContent so reward buttons built for this
                            // experiment carry its code.
                            m_iCustomizationCode = kExperimentsObj["code"].AsLong;

                            ProcessContent(kExperimentsObj, false);

                        }
                    }
                }

                JSONArray kCustomizationsArr = kResultGlobal["data"]["res"]["customizations"].AsArray;

                if (kCustomizationsArr != null)
                {
                    for (int iIndex = 0; iIndex < kCustomizationsArr.Count; iIndex++)
                    {

                        JSONNode kCustomizationObj = kCustomizationsArr[iIndex];
                        if (kCustomizationObj != null)
                        {

                            m_iCustomizationCode = kCustomizationObj["code"].AsLong;

                            ProcessContent(kCustomizationObj, false);

                        }
                    }
                }

                // Called once per successful reply, after all rules and popups of both arrays have
                // been applied and queued.
                if (m_kCustomizationListener != null)
                {
                    m_kCustomizationListener.onCustomizationFinished();
                }

            }

        }

        return true;
    }

    private void Initialise()
    {
        // The callback is bound to the customizer command on the game end point, matching the
        // command sent by GetCustomizationsFromServer.
        NetworkManager.SharedInstance.RegistryCmdToEndPoint(GameSessionManager.GAME_END_POINT, CMD_CUSTOMIZER, OnCustomizerResponseCMD);
    }

    /// <summary>
    /// Applies one entry's "content": rules first, then popups. Both callers pass false; true would
    /// queue popups without changing any definition.
    /// </summary>
    private void ProcessContent(JSONNode kBodyJObj, bool bOnlyPopups = false)
    {
        JSONNode kContents = kBodyJObj["content"];
        if (kContents != null)
        {

            if (!bOnlyPopups)
            {
                JSONNode kRulesJObj = kContents["rules"];
                if (kRulesJObj != null)
                {
                    AlterRulesFiles(kRulesJObj);
                }
            }

            JSONNode kPopupsObj = kContents["popups"];
            if (kPopupsObj != null)
            {
                // Each key of "popups" is a popup type such as "info" or "starterPack", so an
                // entry can queue several popups, one per type.
                foreach (string kPopupType in kPopupsObj.AsObject.m_Dict.Keys)
                {
                    m_strCustomizationPopupType = kPopupType;
                    JSONNode kPopupJObj = kPopupsObj[kPopupType];
                    ProcessPopup(kPopupType, kPopupJObj);
                }
            }
        }
    }

    /// <summary>
    /// Rules nest three deep, a grouping key, then a definition key, then attribute names with new
    /// values. The grouping key only groups; the definition is looked up by the inner key alone.
    /// </summary>
    private void AlterRulesFiles(JSONNode kRulesObj)
    {
        foreach (string kKeysComponent in kRulesObj.AsObject.m_Dict.Keys)
        {
            JSONNode kKeyCompObj = kRulesObj[kKeysComponent];
            if (kKeyCompObj != null)
            {
                foreach (string kKeysConfig in kKeyCompObj.AsObject.m_Dict.Keys)
                {

                    DefinitionNode kDefinition = DefinitionsManager.SharedInstance.GetDefinition(kKeysConfig);

                    JSONNode kComponentJObj = kKeyCompObj[kKeysConfig];
                    // An unknown definition is reported once and its attributes are skipped; the
                    // other definitions still apply.
                    if (kDefinition == null)
                    {
                        if (m_kCustomizationListener != null)
                        {
                            m_kCustomizationListener.onCustomizationError(eCustomizerError.E_NO_DEFINITION_FOUND, kKeysConfig, string.Empty);
                        }
                    }
                    else if (kComponentJObj != null)
                    {
                        foreach (string kKeysDef in kComponentJObj.AsObject.m_Dict.Keys)
                        {
                            if (kDefinition.Has(kKeysDef))
                            {

                                // Only attributes the definition already has are changed; unknown
                                // names are reported instead, so rules cannot add new attributes.
                                kDefinition.ChangeValueByCustomizer(kKeysDef, kComponentJObj[kKeysDef]);

                            }
                            else
                            {
                                if (m_kCustomizationListener != null)
                                {
                                    m_kCustomizationListener.onCustomizationError(eCustomizerError.E_NO_ATTRIBUTE_FOUND, kKeysConfig, kKeysDef);
                                }
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Builds one popup config from its type key and queues it; a type not handled here leaves the
    /// config null, so nothing is queued and no listener call is made.
    /// </summary>
    private void ProcessPopup(string strPopupType, JSONNode kPopupObj)
    {

        // SE HACEN ASI PORQUE PARA INFO O DEFAULT NO HAY URL
        CustomiserPopupConfig kPopupToShow = null;
        if (strPopupType.Equals("info") || strPopupType.Equals("default"))
        {
            kPopupToShow = new CustomiserPopupConfig();

            if (strPopupType.Equals("info"))
            {
                kPopupToShow.m_eType = eCustomiserPopupType.E_CUSTOMISER_POPUP_INFO;
            }
            else if (strPopupType.Equals("default"))
            {
                kPopupToShow.m_eType = eCustomiserPopupType.E_CUSTOMISER_POPUP_DEFAULT;
            }
            kPopupToShow.m_strTitle = ParseText(kPopupObj, "title");
            kPopupToShow.m_strMessage = ParseText(kPopupObj, "message");
            kPopupToShow.m_strIconURL = ParseImageURL(kPopupObj, "icon");
            // Single-button popups take "button" and fall back to "buttonAccept", so either key
            // works for the one button.
            CustomiserPopupButton kBtnOk = ParseButton(kPopupObj, "button", "buttonAccept");
            kPopupToShow.m_kPopupButtons.Add(kBtnOk);

        }
        else if (strPopupType.Equals("query") || strPopupType.Equals("url"))
        {
            // QUERY Y URL SON LO MISMO PERO ABRE UNA URL O NO
            kPopupToShow = new CustomiserPopupConfig();
            if (strPopupType.Equals("query"))
            {
                kPopupToShow.m_eType = eCustomiserPopupType.E_CUSTOMISER_POPUP_QUERY;
            }
            else if (strPopupType.Equals("url"))
            {
                kPopupToShow.m_eType = eCustomiserPopupType.E_CUSTOMISER_POPUP_URL;
            }
            kPopupToShow.m_strTitle = ParseText(kPopupObj, "title");
            kPopupToShow.m_strMessage = ParseText(kPopupObj, "message");
            kPopupToShow.m_strIconURL = ParseImageURL(kPopupObj, "icon");
            // Accept is always first and cancel second in the button list. ParseButton returns
            // null when a button or its action is missing, so either entry can be null.
            CustomiserPopupButton kBtnAccept = ParseButton(kPopupObj, "buttonAccept", "button");
            CustomiserPopupButton kBtnCancel = ParseButton(kPopupObj, "buttonCancel");
            kPopupToShow.m_kPopupButtons.Add(kBtnAccept);
            kPopupToShow.m_kPopupButtons.Add(kBtnCancel);

        }
        else if (strPopupType.Equals("starterPack"))
        {
            kPopupToShow = new CustomiserPopupConfig();
            kPopupToShow.m_eType = eCustomiserPopupType.E_CUSTOMISER_POPUP_STARTERPACK;

            // Duration is given in hours. With "duration" "2" the campaign lasts 2 * 60 * 60 =
            // 7200 seconds; with no duration it stays 1, so 3600 seconds; an unparsable value
            // makes TryParse give 0 seconds.
            float fCampaignDuration = 1f;
            string strCampaignDuration = ParseParams(kPopupObj, "duration");
            if (!string.IsNullOrEmpty(strCampaignDuration))
            {
                float.TryParse(strCampaignDuration, out fCampaignDuration);
            }

            // The starter pack's title text is also copied to the campaign as its title name, and
            // this popup gets no message, icon or buttons.
            kPopupToShow.m_strTitle = ParseText(kPopupObj, "title");

            List<string> kLinesMix1 = new List<string>();
            kLinesMix1.Add(ParseText(kPopupObj, "A1"));
            kLinesMix1.Add(ParseText(kPopupObj, "A2"));
            kLinesMix1.Add(ParseText(kPopupObj, "A3"));
            kLinesMix1.Add(ParseText(kPopupObj, "A4"));

            List<string> kLinesMix2 = new List<string>();
            kLinesMix2.Add(ParseText(kPopupObj, "B1"));
            kLinesMix2.Add(ParseText(kPopupObj, "B2"));
            kLinesMix2.Add(ParseText(kPopupObj, "B3"));
            kLinesMix2.Add(ParseText(kPopupObj, "B4"));

            // CAMPAIGNS
            string strCampaignPass = ParseParams(kPopupObj, "campaign");
            Campaign campaign = new Campaign();
            campaign.m_strTIDTitleName = kPopupToShow.m_strTitle;
            campaign.m_fDuration = fCampaignDuration * 60f * 60f;
            campaign.m_kCustomLinesOffers.Add(kLinesMix1);
            campaign.m_kCustomLinesOffers.Add(kLinesMix2);
            // Without a "campaign" param the campaign name stays null.
            if (!string.IsNullOrEmpty(strCampaignPass))
            {
                campaign.m_strName = strCampaignPass;
            }

            // MAX TIMES TO SHOW STARTERPACK
            string strCamapaignMaxTimesShown = ParseParams(kPopupObj, "maxTimesShown");
            if (!string.IsNullOrEmpty(strCamapaignMaxTimesShown))
            {
                int iCamapaignMaxTimesShown = 0;
                if (int.TryParse(strCamapaignMaxTimesShown, out iCamapaignMaxTimesShown))
                {
                    campaign.m_iMaxTimesToOfferStarterPack = iCamapaignMaxTimesShown;
                }
            }

            // MAX TIMES TO BOUGHT STARTERPACK
            string strCamapaignMaxTimesBought = ParseParams(kPopupObj, "maxTimesBought");
            if (!string.IsNullOrEmpty(strCamapaignMaxTimesBought))
            {
                int iCamapaignMaxTimesBought = 0;
                if (int.TryParse(strCamapaignMaxTimesBought, out iCamapaignMaxTimesBought))
                {
                    campaign.m_iMaxTimesToBoughtStarterPack = iCamapaignMaxTimesBought;
                }
            }

            kPopupToShow.m_kCampaign = campaign;
        }

        if (kPopupToShow != null)
        {

            // Queued in arrival order, which is the order GetCustomiserPopupByType searches.
            lock (m_kPopupsMutex)
            {
                m_kPopupsToShow.Add(kPopupToShow);
            }

            if (m_kCustomizationListener != null)
            {
                m_kCustomizationListener.onNewPopupReceived();
            }
        }



    }

    /// <summary>
    /// Reads a string from the popup's "texts" object, falling back to strOtherKey when the first
    /// key gives nothing. The result is never null: missing "texts" or both keys empty give an
    /// empty string.
    /// </summary>
    private string ParseText(JSONNode kPopupObj, string strKey, string strOtherKey = null)
    {
        JSONNode kTexts = kPopupObj["texts"];
        if (kTexts != null)
        {

            string strText = kTexts[strKey];
            if (string.IsNullOrEmpty(strText) && !string.IsNullOrEmpty(strOtherKey))
            {
                strText = kTexts[strOtherKey];
            }

            if (string.IsNullOrEmpty(strText))
            {
                strText = string.Empty;
            }

            return strText;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Unlike ParseText this may return null when "pictures" is absent or has no such key.
    /// </summary>
    private string ParseImageURL(JSONNode kPopupObj, string strKey)
    {
        JSONNode kPictures = kPopupObj["pictures"];
        if (kPictures != null)
        {
            return kPictures[strKey];
        }
        else
        {
            return null;
        }
    }


    /// <summary>
    /// Looks up strKey in the popup's "params" object; callers check the result with
    /// string.IsNullOrEmpty before using it.
    /// </summary>
    private string ParseParams(JSONNode kPopupObj, string strKey)
    {
        JSONNode kParams = kPopupObj["params"];
        if (kParams != null)
        {
            return kParams[strKey];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The same key pair that finds the button finds its label in "texts", so with "button" falling
    /// back to "buttonAccept" the label follows that fallback too.
    /// </summary>
    private CustomiserPopupButton ParseButton(JSONNode kPopupObj, string strKey, string strOtherKey = null)
    {
        JSONNode kButtons = kPopupObj["buttons"];
        if (kButtons != null)
        {

            JSONNode kButton = kButtons[strKey];
            if (kButton == null && !string.IsNullOrEmpty(strOtherKey))
            {
                kButton = kButtons[strOtherKey];
            }

            if (kButton != null)
            {

                string strAction = kButton["action"];
                // A button without an "action" is dropped entirely and null is returned.
                if (!string.IsNullOrEmpty(strAction))
                {

                    // Default close
                    CustomiserPopupButton kButtonToReturn = new CustomiserPopupButton();
                    // Set before the switch so "buy" can clear it; an action matching no case
                    // keeps this label and the default CLOSE action.
                    kButtonToReturn.m_strText = ParseText(kPopupObj, strKey, strOtherKey);

                    switch (strAction)
                    {
                        case "close":
                            {
                                kButtonToReturn.m_eButtonAction = ePopupButtonAction.CLOSE;
                                break;
                            }

                        case "buy":
                            {
                                kButtonToReturn.m_eButtonAction = ePopupButtonAction.CLOSE;
                                kButtonToReturn.m_strText = string.Empty;

                                break;
                            }

                        case "shop":
                            {
                                kButtonToReturn.m_eButtonAction = ePopupButtonAction.OPEN_SHOP;

                                break;
                            }

                        case "url":
                            {
                                kButtonToReturn.m_eButtonAction = ePopupButtonAction.OPEN_URL;
                                // The URL comes straight from the button's own "param".
                                kButtonToReturn.m_strParam = kButton["param"];
                                break;
                            }

                        case "reward":
                            {
                                kButtonToReturn.m_eButtonAction = ePopupButtonAction.REWARD;
                                // Here the button's "param" names a key in the popup's "params",
                                // and the value under that key becomes the reward parameter, so
                                // "param" "gems" with params {"gems": "50"} yields "50".
                                kButtonToReturn.m_strParam = ParseParams(kPopupObj, kButton["param"]);
                                kButtonToReturn.m_iCustomizerCode = m_iCustomizationCode;
                                kButtonToReturn.m_strCustomizerPopupType = m_strCustomizationPopupType;
                                break;
                            }
                    }

                    return kButtonToReturn;
                }

            }
        }
        return null;
    }

    public void SetListener(CustomizerListener kCustomizationListener)
    {
        m_kCustomizationListener = kCustomizationListener;
    }

    public CustomizerListener GetListener()
    {
        return m_kCustomizationListener;
    }

    public List<Experiment> GetExperiments()
    {
        return m_kExperiments;
    }

    /// <summary>
    /// Removes and returns the first queued popup of the given type, or the oldest of any type for
    /// UNKNOWN. With queue [INFO, QUERY, INFO], asking for INFO returns the first INFO and leaves
    /// [QUERY, INFO]; no match returns null.
    /// </summary>
    public CustomiserPopupConfig GetCustomiserPopupByType(eCustomiserPopupType eType = eCustomiserPopupType.E_CUSTOMISER_POPUP_UNKNOWN)
    {
        CustomiserPopupConfig kCustomiserPopupConfig = null;

        lock (m_kPopupsMutex)
        {
            for (int iIndex = 0; iIndex < m_kPopupsToShow.Count; iIndex++)
            {
                if (eType == eCustomiserPopupType.E_CUSTOMISER_POPUP_UNKNOWN || m_kPopupsToShow[iIndex].m_eType == eType)
                {
                    kCustomiserPopupConfig = m_kPopupsToShow[iIndex];
                    m_kPopupsToShow.RemoveAt(iIndex);
                    break;
                }
            }
        }

        return kCustomiserPopupConfig;
    }

    public void GetCustomizationsFromServer()
    {
        // Without a logged-in session nothing is sent and the queued popups stay as they were.
        if (GameSessionManager.SharedInstance.IsLogged())
        {

            lock (m_kPopupsMutex)
            {
                // Popups left from an earlier reply are dropped before the new request, so the
                // queue only holds the latest reply's popups.
                m_kPopupsToShow.Clear();
            }

            Dictionary<string, string> strHeaders = new Dictionary<string, string>();
            strHeaders["cmd"] = CMD_CUSTOMIZER;

            JSONClass kRootObject = new JSONClass();
            kRootObject.Add("sid", new JSONData(GameSessionManager.SharedInstance.GetSessionID()));

            // Sends the session id under the customizer command right away; the reply is handled
            // by OnCustomizerResponseCMD.
            ServerManager.SharedInstance.FlushActionsNow(GameSessionManager.GAME_END_POINT, CMD_CUSTOMIZER, kRootObject, null);
        }
    }
}
