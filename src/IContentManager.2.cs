/// <summary>
/// Base for content managers that can rebuild their data on request.
/// </summary>
public abstract class IContentManager {
	
	
	public abstract void reloadContent();
}
