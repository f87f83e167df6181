/*
 * Wraps the Facebook Unity SDK in one MonoBehaviour that starts the SDK, logs the user in, reads
 * the profile, friends, page likes and page posts through the Graph API, and publishes feed
 * stories, links and photos. SDK callbacks update the init and login state fields, fill m_kFriends
 * and m_kPosts, and notify the single registered FacebookListenerBase. Login takes two steps: the
 * login callback requests the profile, and only the profile callback sets the logged state and
 * reports success. Publish and login calls made too early are queued in m_kPendingRequests and
 * replayed one at a time from Update. Graph and share replies are decoded according to
 * m_eCurrentRequest, so only the request type started last is remembered.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using Facebook.MiniJSON;
using SimpleJSON;

public class FacebookManager : MonoBehaviour
{
    /// <summary>
    /// Receiver for every result this manager reports; only one listener is held at a time, and
    /// each notification is skipped while none is set.
    /// </summary>
    public abstract class FacebookListenerBase
    {
        public abstract void onLogInCompleted();
        public abstract void onLogInFailed();
        public abstract void onLogOut();
        public abstract void onPublishCompleted();
        public abstract void onPublishFailed();
        /// <summary>
        /// Also raised when the friends request fails, in which case m_kFriends still holds
        /// whatever the previous successful request stored.
        /// </summary>
        public abstract void onFriendsReceived();
        /// <summary>
        /// Raised only when a likes reply succeeds and contains a data list; true when that list
        /// has at least one entry.
        /// </summary>
        public abstract void onLikesReceived(bool bIsLiked);
        public abstract void onPostsReceived();
    }

    /// <summary>
    /// Guards Initialise and GetAndroidKeyHash; it moves forward only, through Initialise and then
    /// OnInitCallBack.
    /// </summary>
    public enum EInitState
    {
        E_NOT_INITIALIZED = 0,
        E_INITIALIZING,
        E_INITIALIZED,
    }

    /// <summary>
    /// E_LOGGING covers the time from the login prompt, or from an already signed-in SDK at init,
    /// until the profile reply arrives.
    /// </summary>
    public enum ELoginState
    {
        E_NOT_LOGGED = 0,
        E_LOGGING,
        E_LOGGED
    }

    /// <summary>
    /// FB_REQUEST_UNKNOWN marks that no Graph or share reply is expected. A queued
    /// FB_REQUEST_PUBLISH_OPENGRAPH entry is removed from the queue without any action.
    /// </summary>
    public enum EFacebookRequestType
    {
        FB_REQUEST_LOGIN = 0,
        FB_REQUEST_LOGOUT,
        FB_REQUEST_PUBLISH_FEED,
        FB_REQUEST_PUBLISH_APP_LINK,
        FB_REQUEST_PUBLISH_OPENGRAPH,
        FB_REQUEST_PUBLISH_IMAGE,
        FB_REQUEST_FRIENDS,
        FB_REQUEST_LIKES,
        FB_REQUEST_POSTS,
        FB_REQUEST_UNKNOWN,
    };

    /// <summary>
    /// One entry of the friends reply; fields stay at their defaults when the matching key is
    /// absent.
    /// </summary>
    public struct sFacebookFriend
    {
        public string       m_strID;
        public string       m_strName;
        public bool         m_bIsPlayingTheGame;
    }

    /// <summary>
    /// One entry of the page posts reply; m_iSharesCount stays 0 when the post has no shares
    /// object.
    /// </summary>
    public struct sFacebookPost
    {
        public string      m_strMessage;
        public string      m_strLink;
        public string      m_strPicture;
        public string      m_strIcon;
        public string      m_strCreatedTime;
        public long        m_iSharesCount;
    }

    /// <summary>
    /// Arguments of a queued call. Feed and app-link entries use title, text, link and picture;
    /// image entries use only text and the image.
    /// </summary>
    public struct sFacebookRequest
    {
        public EFacebookRequestType     m_eType;
        public string                   m_strTitle;
        public string                   m_strText;
        public string                   m_strLink;
        public string                   m_strPicture;
        public Texture2D                m_pImage;
    }

    /// <summary>
    /// Created lazily by SharedInstance.
    /// </summary>
    private static FacebookManager s_pInstance = null;

    /// <summary>
    /// Decides how FacebookDelegate and FacebookShareDelegate read the next reply. It is reset to
    /// FB_REQUEST_UNKNOWN after a successful reply, but keeps its value when the reply carries an
    /// error.
    /// </summary>
    private EFacebookRequestType                            m_eCurrentRequest       = EFacebookRequestType.FB_REQUEST_UNKNOWN;
    /// <summary>
    /// FIFO queue of deferred login and publish calls; created in Awake and drained from the front
    /// by CheckPendingRequests.
    /// </summary>
    private List<sFacebookRequest>                          m_kPendingRequests;
    /// <summary>
    /// Time of the last dispatch from the queue, on the same scale as Time.time multiplied by
    /// c_fPendingRequestInterval.
    /// </summary>
    private float                                           m_fLastPendingRequest;
    /// <summary>
    /// Serves both as the factor that turns Time.time seconds into milliseconds and as the minimum
    /// gap in those units, so queued requests are sent more than one second apart.
    /// </summary>
    private const float                                     c_fPendingRequestInterval = 1000f;

    private const string FACEBOOK_PERMISSION_PUBLISH_ACTIONS = "publish_actions";

    /// <summary>
    /// Permissions requested by the plain login in LogIn.
    /// </summary>
    private IEnumerable<string> FACEBOOK_PERMISSIONS_READ = new List<string>() 
        {       "public_profile",
                "user_friends",         
                "email",
               
        };

    /// <summary>
    /// Requested on top of the read login by the publish methods when publish_actions is missing
    /// from the current token.
    /// </summary>
    private IEnumerable<string> FACEBOOK_PERMISSIONS_READ_AND_PUBLISH = new List<string>()
        {       FACEBOOK_PERMISSION_PUBLISH_ACTIONS
                
        };

    /// <summary>
    /// Whole parsed profile reply from RequestProfile, including the friends list of up to 100
    /// entries asked for there.
    /// </summary>
    public JSONNode                                         m_kUserProfileJSON              = null;
    private string                                          m_strUserName                   = null;
    private string                                          m_strAppPageID                  = null;    

    private EInitState                                      m_eInitState                    = EInitState.E_NOT_INITIALIZED;
    public ELoginState                                      m_eLoginState                   = ELoginState.E_NOT_LOGGED;

    /// <summary>
    /// Switched off permanently by Initialise when no app ID is configured; every public entry
    /// point that checks it then returns without effect, and IsLoggedIn reports false.
    /// </summary>
    private bool                                            m_bUseFacebookApp               = true;
    /// <summary>
    /// Set only by OnInitCallBack and read by CheckIfInitialised and the queue; it tracks the same
    /// moment as E_INITIALIZED.
    /// </summary>
    private bool                                            m_bInitialised;
    /// <summary>
    /// True while an SDK login or permission dialog is open; set after each login call and cleared
    /// in OnLoginCallback, and it holds the queue back meanwhile.
    /// </summary>
    private bool                                            m_bIsLoggingOrGrantingPermissions;
    
    /// <summary>
    /// Rebuilt by each successful friends reply that has a data list.
    /// </summary>
    public  List<sFacebookFriend>                           m_kFriends;
    /// <summary>
    /// Rebuilt by each successful posts reply that has a data list.
    /// </summary>
    public  List<sFacebookPost>                             m_kPosts;

    private FacebookListenerBase                            m_kFacebookListener             = null;

    /// <summary>
    /// Returns the existing instance, or on first access creates it through
    /// GameContext.AddMainComponent and caches it in s_pInstance.
    /// </summary>
    static public FacebookManager SharedInstance 
	{	
		get
		{
			if(s_pInstance == null)
			{
				s_pInstance = GameContext.AddMainComponent<FacebookManager>();
			}
			return s_pInstance;
		}
	}

    /// <summary>
    /// Reads as an empty string until the profile reply supplies a name.
    /// </summary>
    public string UserName
    {
        get
        {
            return (m_strUserName != null ? m_strUserName : string.Empty);
        }
        set
        {
            m_strUserName = value;           
        }
    }

    /// <summary>
    /// The two result lists are created here so they can be read before any reply arrives; the
    /// queue is created later, in Awake.
    /// </summary>
    public FacebookManager()
    {
        m_kFriends = new List<sFacebookFriend>();
        m_kPosts = new List<sFacebookPost>();
    }

    /// <summary>
    /// Runs once FB.Init finishes. If the SDK already reports a logged-in session, the manager
    /// enters E_LOGGING and requests the profile, so OnProfileCallback completes the login without
    /// showing a dialog.
    /// </summary>
    void OnInitCallBack()
    {
        Debug.Log("OnInitCallBack()");

         m_eInitState = EInitState.E_INITIALIZED;
        m_bInitialised = true;
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            PrintAccessTokenInfo();
            m_eLoginState = ELoginState.E_LOGGING;
            RequestProfile();          
        }        
    }
    
    /// <summary>
    /// Shared by the read login in LogIn and by the publish-permission requests. On success it
    /// requests the profile again; when the user was already logged, OnProfileCallback only
    /// refreshes the data and does not report login again.
    /// </summary>
    void OnLoginCallback(ILoginResult result)
    {
        Debug.Log("OnLoginCallBack()");

        if (result.Error != null)
        {
            Debug.Log("ERROR: " + result.Error.ToString());
        }

        // A missing error together with FB.IsLoggedIn being false, for example a cancelled dialog,
        // is also handled as a failure: the state returns to E_NOT_LOGGED and onLogInFailed is
        // raised.
        if (result.Error != null || !FB.IsLoggedIn)
        {
            m_eLoginState = ELoginState.E_NOT_LOGGED;

            OnLoginError();
        }
        else if (FB.IsLoggedIn)
        {
            AccessToken tokenDetails = AccessToken.CurrentAccessToken;
            if (tokenDetails != null)
            {
                string userId = tokenDetails.UserId;
                string token = tokenDetails.TokenString;

                PrintAccessTokenInfo();

                RequestProfile();
            }
        }

        // Cleared on every outcome so the queue can resume after the dialog closes.
        m_bIsLoggingOrGrantingPermissions = false;
    }

    /// <summary>
    /// The only point that raises onLogInCompleted, called from OnProfileCallback or directly by
    /// LogIn when the user is already logged.
    /// </summary>
    void OnLoginDone()
    {
        if (m_kFacebookListener != null)
        {
            m_kFacebookListener.onLogInCompleted();
        }
    }

    void OnLoginError()
    {
        if (m_kFacebookListener != null)
        {
            m_kFacebookListener.onLogInFailed();
        }
    }

    /// <summary>
    /// Final step of login. A failed profile reply resets the state to E_NOT_LOGGED without raising
    /// onLogInFailed; a successful one stores the JSON and user name and, only when the state is
    /// E_LOGGING, sets E_LOGGED and reports the login.
    /// </summary>
    void OnProfileCallback(IGraphResult result)
    {
        Debug.Log("OnRequestProfileCallBack()");

        if (result.Error != null)
        {
            m_eLoginState = ELoginState.E_NOT_LOGGED;

            Debug.Log("ERROR: " + result.Error);
        }
        else
        {
            Debug.Log("Profile returned: " + result.RawResult);
            m_kUserProfileJSON = JSONNode.Parse(result.RawResult);

            UserName = (string)m_kUserProfileJSON["name"];

            JSONArray                   kFriends = new JSONArray();
            try
            {
                kFriends = m_kUserProfileJSON["friends"]["data"] as JSONArray;
            }
            catch { }

            if(m_eLoginState == ELoginState.E_LOGGING)
            { 
                    m_eLoginState = ELoginState.E_LOGGED;
                    OnLoginDone();
            }
        }        
    }

    /// <summary>
    /// Handles every FB.API reply for friends, likes, posts and photo upload, choosing the parse by
    /// m_eCurrentRequest. On an error only image uploads and friends requests reach the listener;
    /// failed likes and posts replies produce no notification.
    /// </summary>
    public void FacebookDelegate(IGraphResult result)
    {
        if (result.Error != null)
        {
            Debug.Log("FacebookDelegate " + m_eCurrentRequest + " Error: " + result.Error);

            if (m_kFacebookListener != null)
            {
                if (m_eCurrentRequest == EFacebookRequestType.FB_REQUEST_PUBLISH_IMAGE)
                {
                    m_kFacebookListener.onPublishFailed();
                }
                else if (m_eCurrentRequest == EFacebookRequestType.FB_REQUEST_FRIENDS)
                {
                    m_kFacebookListener.onFriendsReceived();
                }
            }
        }
        else
        {
            // MiniJSON yields Dictionary<string, object> for objects, List<object> for arrays and
            // long for integers, which the casts below depend on.
            Dictionary<string, object> json = Json.Deserialize(result.RawResult) as Dictionary<string, object>;

            switch(m_eCurrentRequest)
            { 
                case EFacebookRequestType.FB_REQUEST_PUBLISH_IMAGE:
                    {

                        object obj;
                        // A cancelled flag of true or of a non-bool type counts as failure, false
                        // counts as success, and a reply with no such key counts as success. A
                        // reply of {"cancelled":true} therefore raises onPublishFailed, while
                        // {"id":"..."} raises onPublishCompleted.
                        if (json.TryGetValue("cancelled", out obj))
                        {
                            System.Type t = obj.GetType();
                            if (t == typeof(bool))
                            {
                                if ((bool)obj == true)
                                {
                                    if (m_kFacebookListener != null)
                                    {
                                        m_kFacebookListener.onPublishFailed();
                                    }
                                }
                                else
                                {
                                    if (m_kFacebookListener != null)
                                    {
                                        m_kFacebookListener.onPublishCompleted();
                                    }
                                }
                            }
                            else
                            {
                                if (m_kFacebookListener != null)
                                {
                                    m_kFacebookListener.onPublishFailed();
                                }
                            }
                        }
                        else
                        {
                            if (m_kFacebookListener != null)
                            {
                                m_kFacebookListener.onPublishCompleted();
                            }
                        }
                    }
                    break;

                case EFacebookRequestType.FB_REQUEST_FRIENDS:
                    {
                        object obj;
                        // The list is cleared only when the reply has a data array, and the
                        // listener is notified either way.
                        if (json.TryGetValue("data", out obj))
                        {
                            m_kFriends.Clear();
                            List<object> data = (List<object>)obj;
                            for (int friendIter = 0; friendIter < data.Count; friendIter++)
                            {
                                sFacebookFriend friend; 
                                friend = new sFacebookFriend();
                                
                               
                                // Each entry is read key by key; installed is cast to bool, so it
                                // must be a JSON boolean.
                                Dictionary<string, object> friendIter1 = (Dictionary<string, object>)data[friendIter]; 

                                foreach (KeyValuePair<string, object> innerIter in friendIter1)
                                {
                                    if (innerIter.Key == "id")
                                    {
                                        friend.m_strID = (string)(innerIter.Value);
                                    }
                                    else if (innerIter.Key == "name")
                                    {
                                        friend.m_strName = (string)(innerIter.Value);
                                    }
                                    else if (innerIter.Key == "installed")
                                    {
                                        friend.m_bIsPlayingTheGame = (bool)(innerIter.Value);
                                    }
                                }

                                 m_kFriends.Add(friend);                            
                            }
                        }                        

                        if (m_kFacebookListener != null)
                        {
                            m_kFacebookListener.onFriendsReceived();
                        }
                    }
                    break;

                case EFacebookRequestType.FB_REQUEST_LIKES:
                    {
                        object obj;
                        if (json.TryGetValue("data", out obj))
                        {
                            bool   bLiked = false;                            

                            List<object> data = (List<object>)obj;
                            // Any entry in the data list counts as liked: one entry gives true, an
                            // empty list gives false.
                            if(data.Count > 0)
                            {
                                bLiked = true;
                            }

                            if (m_kFacebookListener != null)
                            {
                                m_kFacebookListener.onLikesReceived(bLiked);
                            }
                        }
                    }
                    break;
                
                case EFacebookRequestType.FB_REQUEST_POSTS:
                    {
                        object obj;
                        // As with friends, the old posts are kept when data is missing, but
                        // onPostsReceived is still raised.
                        if (json.TryGetValue("data", out obj))
                        {
                            m_kPosts.Clear();
                            List<object> data = (List<object>)obj;
                            for (int postIter = 0; postIter < data.Count; postIter++)
                            {
                                Dictionary<string, object> postValue = (Dictionary<string, object>)data[postIter];

                                sFacebookPost post;
                                post = new sFacebookPost();

                                // obj is reused as the out variable for every field; each field is
                                // set only when its key is present.
                                if (postValue.TryGetValue("message", out obj))
                                {
                                    post.m_strMessage = (string)obj;
                                }
                                if (postValue.TryGetValue("picture", out obj))
                                {
                                    post.m_strPicture = (string)obj;
                                }
                                if (postValue.TryGetValue("link", out obj))
                                {
                                    post.m_strLink = (string)obj;
                                }
                                if (postValue.TryGetValue("icon", out obj))
                                {
                                    post.m_strIcon = (string)obj;
                                }
                                if (postValue.TryGetValue("created_time", out obj))
                                {
                                    post.m_strCreatedTime = (string)obj;
                                }
                                if (postValue.TryGetValue("shares", out obj))
                                {
                                    Dictionary<string, object> objDict = (Dictionary<string, object>)obj;
                                    if(objDict.TryGetValue("count", out obj))
                                    { 
                                        // The nested shares.count value is cast straight to long,
                                        // matching the integer type MiniJSON produces.
                                        post.m_iSharesCount = (long)obj;
                                    }
                                }                        

                                m_kPosts.Add(post);
                            }
                        }

                        if (m_kFacebookListener != null)
                        {
                            m_kFacebookListener.onPostsReceived();
                        }
                    }
                    break;
            }

            m_eCurrentRequest = EFacebookRequestType.FB_REQUEST_UNKNOWN;
        }
    }

    /// <summary>
    /// Handles replies from the feed and link share dialogs. Replies for any request type other
    /// than the four publish types are ignored apart from resetting m_eCurrentRequest.
    /// </summary>
    public void FacebookShareDelegate(IShareResult result)
    {
        if (result.Error != null)
        {
            Debug.Log("FacebookDelegate " + m_eCurrentRequest + " Error: " + result.Error);

            if (m_kFacebookListener != null)
            {
                m_kFacebookListener.onPublishFailed();
            }
        }
        else
        {
            Dictionary<string, object> json = Json.Deserialize(result.RawResult) as Dictionary<string, object>;

            switch (m_eCurrentRequest)
            {
                case EFacebookRequestType.FB_REQUEST_PUBLISH_FEED:
                case EFacebookRequestType.FB_REQUEST_PUBLISH_APP_LINK:
                case EFacebookRequestType.FB_REQUEST_PUBLISH_OPENGRAPH:
                case EFacebookRequestType.FB_REQUEST_PUBLISH_IMAGE:
                    {

                        object obj;
                        // Uses the same cancelled rule as photo uploads in FacebookDelegate: true
                        // or a non-bool value fails, false or no key succeeds.
                        if (json.TryGetValue("cancelled", out obj))
                        {
                            System.Type t = obj.GetType();
                            if (t == typeof(bool))
                            {
                                if ((bool)obj == true)
                                {
                                    if (m_kFacebookListener != null)
                                    {
                                        m_kFacebookListener.onPublishFailed();
                                    }
                                }
                                else
                                {
                                    if (m_kFacebookListener != null)
                                    {
                                        m_kFacebookListener.onPublishCompleted();
                                    }
                                }
                            }else
                            {
                                if (m_kFacebookListener != null)
                                {
                                    m_kFacebookListener.onPublishFailed();
                                }
                            }
                        }
                        else
                        {
                            if (m_kFacebookListener != null)
                            {
                                m_kFacebookListener.onPublishCompleted();
                            }
                        }
                    }
                    break;
            }

            m_eCurrentRequest = EFacebookRequestType.FB_REQUEST_UNKNOWN;
        }
    }

    /// <summary>
    /// Logs when initialisation has not finished; the caller decides whether to skip or queue its
    /// work.
    /// </summary>
    public bool CheckIfInitialised()
    {
        if (!m_bInitialised)
        {
            Debug.Log("Facebook is not initialised!");
        }
        return m_bInitialised;
    }

    /// <summary>
    /// In debug builds only, logs the user ID and each granted permission followed by a comma; when
    /// no one is logged in it logs an empty line.
    /// </summary>
    void PrintAccessTokenInfo()
    {
        if (Debug.isDebugBuild)
        {
            string token = string.Empty;
            if (FB.IsLoggedIn)
            {
                AccessToken tokenDetails = AccessToken.CurrentAccessToken;
                if (tokenDetails != null)
                {
                    token += "userId " + tokenDetails.UserId + " permissions granted = ";
                    foreach (string permission in tokenDetails.Permissions)
                    {
                        token += permission + ",";
                    }
                }
            }

            Debug.Log(token);
        }        
    }

    /// <summary>
    /// The reply goes to OnProfileCallback; the field list asks for basic profile data and up to
    /// 100 friends with first name and ID.
    /// </summary>
    public void RequestProfile()
    {
        if (!m_bUseFacebookApp) return;

        Debug.Log("RequestProfile()");
        FB.API("/me?fields=id,name,first_name,last_name,gender,locale,age_range,friends.limit(100).fields(first_name,id)", HttpMethod.GET, OnProfileCallback);
    }

    /// <summary>
    /// Acts only from E_NOT_INITIALIZED, so repeated calls during or after initialisation are
    /// ignored. An empty or missing app ID turns Facebook off and leaves the init state unchanged.
    /// </summary>
    public void Initialise()
    {
        if (m_eInitState == EInitState.E_NOT_INITIALIZED)
        {
            string value = FacebookSettings.AppId;
            if( value == null || value.Length == 0)
            {
                m_bUseFacebookApp = false;
            }
            
            if (!m_bUseFacebookApp) return;

            m_eInitState = EInitState.E_INITIALIZING;
            FB.Init(OnInitCallBack);  
        }
    }

    /// <summary>
    /// E_NOT_LOGGED opens the read-permission dialog, E_LOGGED reports success again at once, and
    /// E_LOGGING does nothing, so callers waiting on a login still in progress receive the pending
    /// callback.
    /// </summary>
    public void LogIn()
    {
        if (!m_bUseFacebookApp) return;

        // Before init completes, the login is queued; it is retried once init has completed and
        // no login or permission prompt is open.
        if (CheckIfInitialised())
        {
            if (m_eLoginState == ELoginState.E_NOT_LOGGED)
            {
                m_eCurrentRequest = EFacebookRequestType.FB_REQUEST_LOGIN;
                m_eLoginState = ELoginState.E_LOGGING;
                FB.LogInWithReadPermissions(FACEBOOK_PERMISSIONS_READ, OnLoginCallback);
                m_bIsLoggingOrGrantingPermissions = true;
            }
            else if (m_eLoginState == ELoginState.E_LOGGED)
            {
                OnLoginDone();
            }
        }
        else
        {
            Initialise();

            sFacebookRequest request;
            request = new sFacebookRequest();
            request.m_eType = EFacebookRequestType.FB_REQUEST_LOGIN;
            // Each call made before init adds another login entry; CheckPendingRequests replays
            // the first by calling LogIn again.
            m_kPendingRequests.Add(request);
        }
    }

    /// <summary>
    /// Only a fully logged user is logged out. The listener hears onLogOut before the state is
    /// reset, so IsLoggedIn still returns true inside that callback.
    /// </summary>
    public void LogOut()
    {
        if (!m_bUseFacebookApp) return;

        if (m_eLoginState == ELoginState.E_LOGGED)
        {
            FB.LogOut();

            if (m_kFacebookListener != null)
            {
                m_kFacebookListener.onLogOut();
            }
            m_eLoginState = ELoginState.E_NOT_LOGGED;
        }
    }

    //	EVENTS
    public void LogAppEvent(string strEventName, float? fValueToSum, ref Dictionary<string, object> kParams)
    {
        if (CheckIfInitialised())
        {
            FB.LogAppEvent (strEventName, fValueToSum, kParams);
        }
    }
    //	PURCHASE
    public void LogPurchase(float fLogPurchase, string strCurrency, ref Dictionary<string, object> kParams)
    {
        if (CheckIfInitialised())
        {
            FB.LogPurchase(fLogPurchase, strCurrency, kParams);
        }
    }

    //  GRAPH API
    public void RequestFriends()
    {
        if (IsLoggedIn())
        {
            m_eCurrentRequest = EFacebookRequestType.FB_REQUEST_FRIENDS;

            FB.API("/me/friends?fields=id,name,installed", HttpMethod.GET, FacebookDelegate);
        }
    
    }

    /// <summary>
    /// Requires SetAppPageID first; a null page ID concatenates as an empty string, so the path
    /// becomes /me/likes/.
    /// </summary>
    public void RequestLikes()
    {
        if (IsLoggedIn())
        {
            m_eCurrentRequest = EFacebookRequestType.FB_REQUEST_LIKES;

            FB.API("/me/likes/" + GetAppPageID(), HttpMethod.GET, FacebookDelegate);     
        }
    }

    /// <summary>
    /// Reads the app page's posts with the fields that FacebookDelegate copies into sFacebookPost.
    /// </summary>
    public void RequestPosts()
    {
        if (IsLoggedIn())
        {
            m_eCurrentRequest = EFacebookRequestType.FB_REQUEST_POSTS;

            FB.API("/" + GetAppPageID() + "/posts?fields=message,picture,link,icon,created_time,shares", HttpMethod.GET, FacebookDelegate);
        }
    }

    /// <summary>
    /// Logged in with publish_actions, the dialog opens now. Logged in without it, a fresh call
    /// asks for the permission and queues itself. Not logged in, a fresh call starts LogIn and
    /// queues itself. A replay from the queue passes bIsPendingRequest as true and fails instead of
    /// queuing again, so each call is retried at most once.
    /// </summary>
    public void PublishFeed(string strTitle, string strText, string strLink, string strPicture, bool bIsPendingRequest = false)
    {
        bool bError = false;
        bool bIsNewPendingRequest = false;

        if (IsLoggedIn())
        {
            if (IsPermissionGranted(FACEBOOK_PERMISSION_PUBLISH_ACTIONS))
            {
                m_eCurrentRequest = EFacebookRequestType.FB_REQUEST_PUBLISH_FEED;

                System.Uri link = null;
                // An empty link or picture is sent as null; an invalid non-empty string throws
                // UriFormatException.
                if (strLink.Length > 0)
                {
                    link = new System.Uri(strLink);
                }
                System.Uri picture = null;
                if (!string.IsNullOrEmpty(strPicture))
                {
                    picture = new System.Uri(strPicture);
                }

                 FB.FeedShare(
                    toId: string.Empty,
                    link: link,
                    linkName: strTitle,
                    linkCaption: string.Empty,
                    linkDescription: strText,
                    picture: picture,
                    mediaSource: string.Empty,
                    callback: FacebookShareDelegate
                 );
            }
            else if (!bIsPendingRequest)
            {
                FB.LogInWithPublishPermissions(FACEBOOK_PERMISSIONS_READ_AND_PUBLISH, OnLoginCallback);
                m_bIsLoggingOrGrantingPermissions = true;
                bIsNewPendingRequest = true;
            }
            else
            {
                bError = true;
            }
        }
        else if (!bIsPendingRequest)
        {        
            LogIn();
            // If LogIn itself queued a login because init had not finished, the queue now holds
            // the login first and this feed request second, and they replay in that order.
            bIsNewPendingRequest = true;
        }
        else
        {
            bError = true;
        }

        if(bIsNewPendingRequest)
        {
            sFacebookRequest kRequest;
            kRequest = new sFacebookRequest();
            kRequest.m_eType = EFacebookRequestType.FB_REQUEST_PUBLISH_FEED;
            kRequest.m_strTitle = strTitle;
            kRequest.m_strText = strText;
            kRequest.m_strLink = strLink;
            kRequest.m_strPicture = strPicture;
            m_kPendingRequests.Add(kRequest);
        }

        // The listener hears of failure immediately only on a replay; a fresh call that was queued
        // reports nothing until it is replayed.
        if (bError)
        {
            if (m_kFacebookListener != null)
            {
                m_kFacebookListener.onPublishFailed();
            }
        }
    }

    /// <summary>
    /// Follows the same decision flow as PublishFeed, but both strings go straight to System.Uri,
    /// so link and picture must be valid absolute URIs when the share runs.
    /// </summary>
    public void PublishAppLink(string strTitle, string strText, string strLink, string strPicture, bool bIsPendingRequest = false)
    {
        bool bError = false;
        bool bIsNewPendingRequest = false;

        if (IsLoggedIn())
        {
            if (IsPermissionGranted(FACEBOOK_PERMISSION_PUBLISH_ACTIONS))
            {
                m_eCurrentRequest = EFacebookRequestType.FB_REQUEST_PUBLISH_APP_LINK;

                System.Uri link = new System.Uri(strLink);
                System.Uri picture = new System.Uri(strPicture);
                // The reply is handled by FacebookShareDelegate under FB_REQUEST_PUBLISH_APP_LINK.
                FB.ShareLink(link, strTitle, strText, picture, FacebookShareDelegate);

            }
            else if (!bIsPendingRequest)
            {
                FB.LogInWithPublishPermissions(FACEBOOK_PERMISSIONS_READ_AND_PUBLISH, OnLoginCallback);
                m_bIsLoggingOrGrantingPermissions = true;
                bIsNewPendingRequest = true;
            }
            else
            {
                bError = true;
            }
        }
        else if (!bIsPendingRequest)
        {
            LogIn();
            bIsNewPendingRequest = true;
        }
        else
        {
            bError = true;
        }

        if (bIsNewPendingRequest)
        {
            sFacebookRequest kRequest;
            kRequest = new sFacebookRequest();
            kRequest.m_eType = EFacebookRequestType.FB_REQUEST_PUBLISH_APP_LINK;
            kRequest.m_strTitle = strTitle;
            kRequest.m_strText = strText;
            kRequest.m_strLink = strLink;
            kRequest.m_strPicture = strPicture;
            m_kPendingRequests.Add(kRequest);
        }
        if (bError)
        {
            if (m_kFacebookListener != null)
            {
                m_kFacebookListener.onPublishFailed();
            }
        }
    }

    /// <summary>
    /// Follows the same flow as PublishFeed, but uploads the texture as a photo through the Graph
    /// API; the reply therefore goes to FacebookDelegate rather than the share handler.
    /// </summary>
    public void PublishImage(string strText, Texture2D kImage, bool bIsPendingRequest = false)
    {
        bool bError = false;
        bool bIsNewPendingRequest = false;

        if (IsLoggedIn())
        {
            if (IsPermissionGranted(FACEBOOK_PERMISSION_PUBLISH_ACTIONS))
            {
                m_eCurrentRequest = EFacebookRequestType.FB_REQUEST_PUBLISH_IMAGE;
           
                // The texture is PNG-encoded and posted as a multipart form with a message field
                // and an image file field.
                var bytes = kImage.EncodeToPNG();
                var wwwForm = new WWWForm();
                wwwForm.AddField("message", strText);
                wwwForm.AddBinaryData("image", bytes);

                FB.API("me/photos", HttpMethod.POST, FacebookDelegate, wwwForm);

            }
            else if (!bIsPendingRequest)
            {
                FB.LogInWithPublishPermissions(FACEBOOK_PERMISSIONS_READ_AND_PUBLISH, OnLoginCallback);
                m_bIsLoggingOrGrantingPermissions = true;
                bIsNewPendingRequest = true;
            }
            else
            {
                bError = true;
            }
        }
        else if (!bIsPendingRequest)
        {
            LogIn();
            bIsNewPendingRequest = true;
        }
        else
        {
            bError = true;
        }

        if (bIsNewPendingRequest)
        {
            sFacebookRequest kRequest;
            kRequest = new sFacebookRequest();
            kRequest.m_eType = EFacebookRequestType.FB_REQUEST_PUBLISH_IMAGE;
            kRequest.m_strText = strText;
            // The queued entry holds a reference to the texture, so it must still exist when the
            // request is replayed.
            kRequest.m_pImage = kImage;
            m_kPendingRequests.Add(kRequest);
        }
        if (bError)
        {
            if (m_kFacebookListener != null)
            {
                m_kFacebookListener.onPublishFailed();
            }
        }
    }

    
    /// <summary>
    /// Replaces any earlier listener; passing null silences all notifications.
    /// </summary>
    public void SetFacebookListener(FacebookListenerBase kListener)
    {
        m_kFacebookListener = kListener;
    }

    /// <summary>
    /// Needed before RequestLikes and RequestPosts, which build their paths from this ID.
    /// </summary>
    public void SetAppPageID(string strAppPageID)
    {
        m_strAppPageID = strAppPageID;
    }

    /// <summary>
    /// Only E_LOGGED counts; E_LOGGING returns false, which is why queued work waits for the
    /// profile reply.
    /// </summary>
    public bool IsLoggedIn()
    {
        if (!m_bUseFacebookApp) return false;

        return (m_eLoginState == ELoginState.E_LOGGED);
    }

    public string GetAppID()
    {
        return FB.AppId;
    }

    public string GetAppPageID()
    {
        return m_strAppPageID;
    }

    /// <summary>
    /// Available only after OnInitCallBack; before that it logs and returns an empty string.
    /// </summary>
    public string GetAndroidKeyHash()
    {
        if (m_eInitState == EInitState.E_INITIALIZED)
        {
            return FB.Android.KeyHash;
        }

        Debug.Log("ERROR: Cannot get Android KEYHASH because FB is not initialised yet.");
        return string.Empty;        
    }

    /// <summary>
    /// Exact, case-sensitive match against the permissions on the current access token; false when
    /// nobody is logged in or no token exists.
    /// </summary>
    private bool IsPermissionGranted(string permission)
    {
        bool isPermissionGranted = false;

        if (IsLoggedIn())
        {

            var tokenDetails = AccessToken.CurrentAccessToken;
            if (tokenDetails != null)
            {
                foreach (string perm in tokenDetails.Permissions)
                {
                    if (perm == permission)
                    {
                        isPermissionGranted = true;
                        break;
                    }
                }              
            }
        }

        return isPermissionGranted;
    }

    /// <summary>
    /// Runs before any Update, so the queue exists once the component is live; calls reaching LogIn
    /// or the publish methods before Awake would find m_kPendingRequests null.
    /// </summary>
    void Awake()
    {
        m_bInitialised = false;
        m_bIsLoggingOrGrantingPermissions = false;
        m_kPendingRequests = new List<sFacebookRequest>();
        m_fLastPendingRequest = 0f;
        m_eCurrentRequest = EFacebookRequestType.FB_REQUEST_UNKNOWN;
    }

    /// <summary>
    /// Sends at most one queued request per call. With the last dispatch at Time.time 2.5 s, stored
    /// as 2500, the next one goes only when Time.time passes 3.5 s, giving 3500 &gt; 2500 + 1000.
    /// </summary>
    void CheckPendingRequests()
    {
        float fTime = Time.time * c_fPendingRequestInterval;
        // Queued requests run only once the user is logged in and no login or permission prompt is
        // open, so a request queued before sign-in waits here until the profile callback sets the
        // logged state; a queued login at the head runs as soon as init has completed.
        if ((IsLoggedIn() || (m_bInitialised && (m_kPendingRequests.Count > 0) && (m_kPendingRequests[0].m_eType == EFacebookRequestType.FB_REQUEST_LOGIN)))
            && !m_bIsLoggingOrGrantingPermissions && (m_kPendingRequests.Count > 0) 
            && ( (fTime) > m_fLastPendingRequest + c_fPendingRequestInterval))
        {
            // The entry is removed after dispatch whatever the outcome; a replay that needs a
            // dialog queues nothing new and fails instead, because it runs with bIsPendingRequest
            // set.
            sFacebookRequest kRequest = m_kPendingRequests[0];

            switch (kRequest.m_eType)
            {
                case EFacebookRequestType.FB_REQUEST_LOGIN:
                    // LogIn runs without a pending flag, so if init were somehow incomplete again
                    // it would queue another login entry.
                    LogIn();
                    break;

                case EFacebookRequestType.FB_REQUEST_PUBLISH_FEED:
                    PublishFeed(kRequest.m_strTitle, kRequest.m_strText, kRequest.m_strLink, kRequest.m_strPicture, true);
                    break;

                case EFacebookRequestType.FB_REQUEST_PUBLISH_OPENGRAPH:
                    break;

                case EFacebookRequestType.FB_REQUEST_PUBLISH_APP_LINK:
                    PublishAppLink(kRequest.m_strTitle, kRequest.m_strText, kRequest.m_strLink, kRequest.m_strPicture, true);
                    break;

                case EFacebookRequestType.FB_REQUEST_PUBLISH_IMAGE:
                    PublishImage(kRequest.m_strText, kRequest.m_pImage, true);
                    break;
            }

            m_kPendingRequests.RemoveAt(0);
            m_fLastPendingRequest = fTime;
        }
    } 

    /// <summary>
    /// Polls the queue every frame; the interval check in CheckPendingRequests limits the actual
    /// rate.
    /// </summary>
    void Update()
    {
        CheckPendingRequests();
    }
}
