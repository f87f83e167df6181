/*
 * Abstract base for missions to obtain something, holding the item kind and item sku.
 */
using SimpleJSON;

public abstract class MissionGet : IMission
{
	protected IMission.eGet mItem;
	protected string mItemSku;

	public abstract override eType Type
	{
		get;
	}
	public abstract override string Text
	{
		get;
	}
	public abstract override void checkGranted(JSONNode _progress, bool _track);
}
