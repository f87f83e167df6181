using UnityEngine;


/// <summary>
/// Class to use with any ActiveSpell action
/// </summary>
public class CreatureActiveSpell : CreatureSpell
{
	// Atributes -----------------------------------------------
	private int mMaxTurns;
	private int mRemainingTurns;
	// Atributes -----------------------------------------------
	
	private CreatureActiveSpell()
	{
	}
	
	/// <summary>
	/// Cooldown starts full, so a freshly built spell cannot be cast until updateCooldown has
	/// counted RemainingTurns down to zero.
	/// </summary>
	public CreatureActiveSpell(string _imgPath, int _turns, DefinitionNode _defNode, string _skillUpsSku) : base(_imgPath)
	{
		// Properties
		this.mMaxTurns = this.mRemainingTurns = _turns;
		
		this.__addSkillUps(true, _skillUpsSku);
		this.__addIngredients(false, _defNode);
	}
	
	// Properties ----------------------------------------------------
	public int RemainingTurns
	{
		get {return this.mRemainingTurns;}
	}
	public int Turns
	{
		get { return this.mMaxTurns; }
	}
	// Properties ----------------------------------------------------
	
	// Operations between instances ----------------------------------
	public CreatureActiveSpell clone()
	{
		// The private constructor skips the base image-path constructor and the definition
		// parsing, so every field is copied by hand here.
		CreatureActiveSpell cloned = new CreatureActiveSpell();
		cloned.mImagePath = this.mImagePath;
		cloned.mMaxTurns = this.mMaxTurns;
		cloned.mRemainingTurns = this.mRemainingTurns;
		cloned.mNameTID = this.mNameTID;
		cloned.mDescriptionTID = this.mDescriptionTID;
		this.__setIngredients(cloned);
		this.__setSkillUps(cloned);
		
		return cloned;
	}
	// Operations between instances ----------------------------------
	
	/// <summary>
	/// Resets remaining turns
	/// </summary>
	public override void reset()
	{
		this.mRemainingTurns = this.mMaxTurns;
	}
	
	/// <summary>
	/// Active this spell
	/// </summary>
	public override void active()
	{
		// Zero remaining turns is the only state canUse accepts, so this makes the spell castable
		// at once.
		this.mRemainingTurns = 0;
	}
	
	/// <summary>
	/// Decrements max turns
	/// </summary>
	/// <param name='_turns'>_turns.</param>
	protected override void __decMaxTurns(int _turns)
	{
		this.mMaxTurns -= _turns;
	}
	
	/// <summary>
	/// Increments remaining turns
	/// </summary>
	/// <param name='_turns'>_turns.</param>
	protected override void __incRemainingTurns(int _turns)
	{
		// Remaining turns stay clamped to 0..mMaxTurns; a negative _turns shortens the wait, e.g.
		// max 3, remaining 1, plus -2 gives 0.
		this.mRemainingTurns += _turns;
		if(this.mRemainingTurns < 0)
		{
			this.mRemainingTurns = 0;
		}
		if(this.mRemainingTurns > this.mMaxTurns)
		{
			this.mRemainingTurns = this.mMaxTurns;
		}
	}

	public override bool canUse(CharacterActions _character)
	{
		// Any cooldown left blocks the cast before the base checks run.
		if(this.mRemainingTurns != 0)
		{
			return false;
		}
		
		return base.canUse(_character);
	}

	/// <summary>
	/// Updates the cooldown.
	/// </summary>
	public override void updateCooldown()
	{
		// Stops at zero and never goes negative.
		if(this.mRemainingTurns > 0)
		{
			this.mRemainingTurns--;
		}
	}
}
