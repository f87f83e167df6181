/**
 * @file SummonAnimation.cs
 * Class that controls the summon animation format, allies and enemies
 */

public abstract class SummonAnimation
{
	protected Scene mScene;				//!< Instance of scene

	/// <summary>
	/// Chooses which summon format the subclass plays.
	/// </summary>
	protected bool mIsAllies;			//!<	True if this is an animation of the allies

	/// <summary>
	/// Subclasses set this from Update, and IsFinished reports it to callers.
	/// </summary>
	protected bool mIsFinished;			//!< True when the animation has reach its end

	protected ICrono mCrono;			//!< Auxiliare Timer for some cases

	//!< Update function for each class
	public abstract void Update();

	//!< Constructor de clase
	protected SummonAnimation() {}

	//!< Get Method for know if the summon sequence is finished
	public bool IsFinished()
	{ return mIsFinished; }

	/**
	 * Funciton that creates one of the two types of summon animations, if true is allies
	 * @param kScene Scene Info
	 * @param kSceneConfig	Scene configuration
	 * @param bAllies Toggle for summon allies or enemies
	 * @return Returns the summon object
	 */
	static public SummonAnimation GetSummonAnimation(Scene kScene, SceneConfig kSceneConfig, bool bAllies)
	{
		// Only the allies animation ignores the scene configuration. Enemies need it for their
		// summon sequence.
		SummonAnimation kSummonAnimatio;
		if (bAllies)
		{
			kSummonAnimatio = new AlliesSummonAnimation(kScene);
		}
		else
		{
			kSummonAnimatio = new EnemiesSummonAnimation(kScene, kSceneConfig);
		}

		return kSummonAnimatio;
	}
}
