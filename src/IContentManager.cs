/// <summary>
/// Base for managers whose content SingletonManager can reload together.
/// </summary>
public abstract class IContentManager {
	protected IContentManager() {}
	public abstract void reloadContent();
}
