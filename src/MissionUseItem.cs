/// <summary>
/// Abstract base for item-use missions: adds mItem and re-declares Type, Text and checkGranted as
/// abstract.
/// </summary>
public abstract class MissionUseItem : IMission
{
	protected IMission.eItem mItem;

	public abstract override IMission.eType Type
	{
		get;
	}

	public abstract override string Text
	{
		get;
	}

	public abstract override void checkGranted(SimpleJSON.JSONNode _progress, bool _track);
}
