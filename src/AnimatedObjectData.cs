/// <summary>
/// Holds an animation resource path read from a definition's "animation" key; FileName returns the
/// part after the slash when the path has exactly one slash ("a/b" gives "b"), and otherwise the
/// whole path.
/// </summary>
public class AnimatedObjectData
{
	protected string mAnimationPath;

	public AnimatedObjectData(AnimatedObjectData _toClone)
	{
		this.mAnimationPath = _toClone.mAnimationPath;
	}

	public AnimatedObjectData(DefinitionNode _defNode)
	{
		if (_defNode != null)
		{
			this.mAnimationPath = _defNode.Get("animation");
		}
	}

	public string AnimationPath
	{
		get
		{
			return this.mAnimationPath;
		}
	}

	public string FileName
	{
		get
		{
			char[] separator = new char[] { '/' };
			string[] strArray = this.mAnimationPath.Split(separator);
			if (strArray.Length == 2)
			{
				return strArray[1];
			}
			return this.mAnimationPath;
		}
	}

	public AnimatedObjectData clone()
	{
		return new AnimatedObjectData(this);
	}
}
