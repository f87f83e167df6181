/*
 * Keeps the registered content managers in registration order, so a single reloadContent call
 * refreshes each of them in turn.
 */
using System.Collections.Generic;
	
public class SingletonManager { 
	//Constructors
	private SingletonManager() {
		mSingletons = new List<IContentManager>();
	}

	//Vars
	private List<IContentManager> mSingletons;
	
	//Singleton Manager
	private static SingletonManager sInstance;

	public static SingletonManager Instance {
		get {	
			//Create singleton if it doesn't exists
			if (sInstance == null) {		
				sInstance = new SingletonManager();
			}
			return sInstance;
		}
	}

	//addSingleton
	public void addSingleton(IContentManager _singleton) {
		// A null manager is ignored. A manager added twice reloads twice.
		if (_singleton != null && mSingletons != null) {
			mSingletons.Add(_singleton);
		}
	}

	//reloadContent
	public void reloadContent() {
		if (mSingletons != null) {
			foreach(IContentManager manager in mSingletons) {
				manager.reloadContent();
			}
		}
	}
}
