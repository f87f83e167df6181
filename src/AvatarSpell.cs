using UnityEngine;


/// <summary>
/// The avatar's spell: ingredients built as avatar ingredients, no cooldown (the avatar casts when
/// its gauge is full), skill-ups and ingredients added by the progression nodes.
/// </summary>
public class AvatarSpell : Spell
{
	// Attributes ----------------------------------------------
	private string mImagePath;
	private string mNameTID;
	private string mDescriptionTID;
	// Attributes ----------------------------------------------

	private AvatarSpell()
	{
	}

	public AvatarSpell(string _imgPath, DefinitionNode _defNode, string _skillUpsSku)
	{
		this.mImagePath = _imgPath;

		this.__addSkillUps(false, _skillUpsSku);
		this.__addIngredients(true, _defNode);
	}

	// Properties ----------------------------------------------------
	public string ImagePath
	{
		get { return this.mImagePath; }
	}
	public string NameTID
	{
		set { this.mNameTID = value; }
		get { return this.mNameTID; }
	}
	public string DescriptionTID
	{
		set { this.mDescriptionTID = value; }
		get { return this.mDescriptionTID; }
	}
	// Properties ----------------------------------------------------

	// Operations between instances ----------------------------------
	public AvatarSpell clone()
	{
		AvatarSpell cloned = new AvatarSpell();
		cloned.mImagePath = this.mImagePath;
		cloned.mNameTID = this.mNameTID;
		cloned.mDescriptionTID = this.mDescriptionTID;
		this.__setIngredients(cloned);
		this.__setSkillUps(cloned);

		return cloned;
	}
	// Operations between instances ----------------------------------
}
