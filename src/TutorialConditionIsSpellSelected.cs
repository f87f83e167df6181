/*
 * Met when the battle scene has a matching spell selected. Any of a comma-separated list of spell
 * indexes can match, or a negative entry accepts any selected spell.
 */
using System;
using UnityEngine;

internal class TutorialConditionIsSpellSelected : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isSpellSelected";

	//------------------------------------------------------------------
	private Scene _scene;
	private int[] _spells;

	//------------------------------------------------------------------
	public TutorialConditionIsSpellSelected(string spell = "-1")
	{
		// For example, "2,5" yields {2, 5}, and the default "-1" yields {-1}, which means any
		// selected spell.
		string[] s = spell.Split(new[]{ ',' });
		_spells = new int[s.Length];
		for(int i = 0; i < s.Length; i++)
		{
			_spells[i] = int.Parse(s[i]);
		}
	}

	//------------------------------------------------------------------
	public override void Activate()
	{
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null)
			{
			ScreenUI s = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenUI>();
			if(s != null)
			{
				_scene = s.GameScene;
			}
			}
	}
	
	//------------------------------------------------------------------
	public override bool IsMet()
	{
		// if the controller is still null we have to check again cause
		// the controller wasn't available when it was tried to get it
		if (_scene == null)
		{
			// This is tried again because ScreenUI may appear only after the condition was
			// activated.
			Activate();
		}

		if(_scene != null)
		{
			for(int i = 0; i < _spells.Length; i++)
			{
				// A negative entry ends the loop with whether any spell is selected, and later
				// entries are ignored. With {2, -1} and spell 2 selected, the first entry already
				// returns true.
				if(_spells[i] < 0)
				{
					return _scene.IsSpellSelected;
				}
				else if(_scene.GetSpellSelected == _spells[i])
				{
					return true;
				}
			}
		}
		// Also reached when no scene is found or when no listed spell matches.
		return false;
	}
}
