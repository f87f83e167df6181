/// <summary>
/// Shows the translated resist text over a living creature and nothing else. There is no
/// ingredient, so no receive action and no feedback.
/// </summary>
public class ReceiverResisted : IReceiver
{
	//doesn't receive any improvement
	
	//constructor
	public ReceiverResisted(Creature _creature)
	{
		mCreature = _creature;
	}
	
	public override eFamily Family
	{
		get {return eFamily.E_INSTANT;}
	}
	
	public override void execute()
	{
		if (!mCreature.IsDead)
		{
			Debug.TaggedLog(DebugTags.GAMEPLAY_TAG, "Creature resisted!!");
			mCreature.generateResistText(
				TranslationsManager.Instance.get("TID_RESIST", "", "", ""));
		}
	}
}
