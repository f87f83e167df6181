/*
 * Shows the outcome of a god altar action. configure parses a parameter string shaped like
 * "mode,sku[,newSku];creature,creature,...". It picks the child panel whose name matches the mode,
 * hides the other two, and hands the skus to that panel through IScreenGodAltarResultPanel.config.
 * Each update polls that panel's Done flag, and the first time it is set the screen switches to
 * its continue state and reveals the continue panel and button. Both the continue button and back
 * call __click, which reloads the enqueued GodAltar screen, changes game state and closes this
 * screen in the state-change callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenGodAltarResult : IScreen
{
	/// <summary>
	/// Two-step state machine: E_IDLE while the result panel is still running, E_CONTINUE once it
	/// reports Done.
	/// </summary>
	private enum eScreenState
	{
		E_IDLE,
		E_CONTINUE,
	};

	// MEMBERS --------------------------------------------
	private GameObject mGOPanel = null;
	private GameObject mGOContinuePanel = null;
	private GameObject mGOContinueButton = null;
	/// <summary>
	/// Only update moves this to E_CONTINUE, and nothing here moves it back to idle.
	/// </summary>
	private ScreenGodAltarResult.eScreenState mScreenState = ScreenGodAltarResult.eScreenState.E_IDLE;
	/// <summary>
	/// Raw first token of the mode field, stored even when it matches none of the three actions.
	/// </summary>
	private string mComesFrom;
	/// <summary>
	/// Stays E_NONE when the first token is not one of the three action names; then configure binds
	/// no panel and update does nothing.
	/// </summary>
	private ScreenGodAltar.eAction mMode = ScreenGodAltar.eAction.E_NONE;
	private string mSku = string.Empty;
	/// <summary>
	/// Optional third comma field; stays empty when only mode and sku are given.
	/// </summary>
	private string mNewSku = string.Empty;

	// PROPERTIES -----------------------------------------
	public override string NavBar 		{ get { return string.Empty; } }
	public override INavBar.eItem[] RightNavBarComponents { get { return null; } }
	public override INavBar.eItem[] LeftNavBarComponents { get { return null; } }
	/// <summary>
	/// Back behaves exactly like pressing the continue button.
	/// </summary>
	public override System.Action BackCallback 	{ get { return __click; } }
	/// <summary>
	/// The screen counts as loaded only once the selected result panel exists and reports Done, so
	/// loading waits on the panel itself.
	/// </summary>
	public override bool IsFullyLoaded		{ get { return mGOPanel != null && mGOPanel.GetComponent<IScreenGodAltarResultPanel>() != null && mGOPanel.GetComponent<IScreenGodAltarResultPanel>().Done; } }
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }

	//-------------------------------------------------------
	private void __click() 
	{
		// The GodAltar screen is enqueued and reloaded before the state change, so it is refreshed
		// by the time this screen closes.
		ScreenManager.Instance.enqueue("GodAltar", string.Empty, UIManager.eUILayer.E_NORMAL_UI).GetComponent<ScreenGodAltar>().reload();
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GOD_ALTAR, new System.Action(__clickDone), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
	}

	//-------------------------------------------------------
	private void __clickDone()
	{
		close();
	}

	//-------------------------------------------------------
	private void __enablePanel( GameObject _panel, bool _enabled )
	{
		// Null panels are skipped; a non-null panel is expected to carry a CanvasGroup.
		if( _panel != null )
		{
			CanvasGroup lCanvasGroup = _panel.GetComponent<CanvasGroup>();
			// Only alpha and interactable are toggled; blocksRaycasts is left as authored.
			if( _enabled )
			{
				lCanvasGroup.alpha = 1; 
				lCanvasGroup.interactable = true;
			}
			else
			{
				lCanvasGroup.alpha = 0; 
				lCanvasGroup.interactable = false;
			}
		}		
	}

	//-------------------------------------------------------
	private void __configPanel()
	{
		// Idle shows just the result panel; continue adds the continue panel and button on top and
		// leaves the result panel as it is.
		if( mScreenState == eScreenState.E_IDLE )
		{
			__enablePanel( mGOContinuePanel, false );
			__enablePanel( mGOContinueButton, false );
			__enablePanel( mGOPanel, true );
		}
		else
		{
			__enablePanel( mGOContinuePanel, true );
			__enablePanel( mGOContinueButton, true );
		}
	}

	// Use this for initialization
	override public void configure (string _params = "")
	{
		List<string> lCreatures = new List<string>();
		// Example: "E_SKILL_UP,a;b,c" gives ["E_SKILL_UP,a", "b,c"]. Split returns at least one
		// element, so the check below passes even for an empty string, which then yields a single
		// empty field and no mode.
		string[] lParamsSplitted = _params.Split(';');
		if(lParamsSplitted.Length>=1)
		{
			string[] lModSkuSplitted = lParamsSplitted[0].Split(',');
			if(lModSkuSplitted!=null && lModSkuSplitted.Length>=2)
			{
				// Modes are matched against the enum names as text, e.g. "E_EVOLVE".
				if(lModSkuSplitted[0]==ScreenGodAltar.eAction.E_EVOLVE.ToString())
				{
					mMode = ScreenGodAltar.eAction.E_EVOLVE;
				}
				else if(lModSkuSplitted[0]==ScreenGodAltar.eAction.E_RANK_UP.ToString())
				{
					mMode = ScreenGodAltar.eAction.E_RANK_UP;
				}
				else if(lModSkuSplitted[0]==ScreenGodAltar.eAction.E_SKILL_UP.ToString())
				{
					mMode = ScreenGodAltar.eAction.E_SKILL_UP;
				}

				// The sku is stored whenever two fields exist, even if the mode was not
				// recognised.
				mSku = lModSkuSplitted[1];
				mComesFrom = lModSkuSplitted[0];

				if(lModSkuSplitted.Length>=3)
				{
					mNewSku = lModSkuSplitted[2];
				}
			}
		}

		// The second segment lists sacrificed creatures and is read only in skill-up mode.
		if(lParamsSplitted.Length>=2 && mMode==ScreenGodAltar.eAction.E_SKILL_UP)
		{
			string[] lSplited = lParamsSplitted[1].Split(new char[] { ',' });
			foreach(var it in lSplited)
			{
				lCreatures.Add(it);
			}
		}
		
		if(mMode!=ScreenGodAltar.eAction.E_NONE)
		{
			// Seek panel in children
			Transform[] lTransforms = this.gameObject.GetComponentsInChildren<Transform>();
			foreach( Transform lTransform in lTransforms )
			{
				// If several descendants share a panel name, the last matching one becomes
				// mGOPanel.
				if( lTransform.name == "SkillUp" )
				{
					if(mMode==ScreenGodAltar.eAction.E_SKILL_UP)
					{
						mGOPanel = lTransform.gameObject;
						__enablePanel( lTransform.gameObject, true );
					}
					else
						__enablePanel( lTransform.gameObject, false );
				}
				else if( lTransform.name == "RankUp" )
				{
					if(mMode==ScreenGodAltar.eAction.E_RANK_UP)
					{
						mGOPanel = lTransform.gameObject;
						__enablePanel( lTransform.gameObject, true );
					}
					else
						__enablePanel( lTransform.gameObject, false );
				}
				else if( lTransform.name == "Evolve" )
				{
					if(mMode==ScreenGodAltar.eAction.E_EVOLVE)
					{
						mGOPanel = lTransform.gameObject;
						__enablePanel( lTransform.gameObject, true );
					}
					else
						__enablePanel( lTransform.gameObject, false );
				}
				else if( lTransform.name == "NewItemFeedback" )
				{
					mGOContinuePanel = lTransform.gameObject;
					__enablePanel( lTransform.gameObject, false );
				}
				else if( lTransform.name == "ButtonContinue" )
				{
					mGOContinueButton = lTransform.gameObject;
					__enablePanel( lTransform.gameObject, false );

					// Removing before adding keeps a repeated configure from registering __click
					// twice.
					mGOContinueButton.GetComponent<Button>().onClick.RemoveListener(__click);
					mGOContinueButton.GetComponent<Button>().onClick.AddListener(__click);
				}
			}
		}
		
		if( mGOPanel != null
		 && mGOPanel.GetComponent<IScreenGodAltarResultPanel>() != null )
		{
			// Runs after the child scan so the panel chosen for the mode receives the skus.
			mGOPanel.GetComponent<IScreenGodAltarResultPanel>().config(mSku, mNewSku);

			if(mMode==ScreenGodAltar.eAction.E_SKILL_UP)
			{
				// In skill-up mode the selected panel is expected to also carry
				// ScreenGodAltarResultSkillUpPanel, which receives the creature list.
				mGOPanel.GetComponent<ScreenGodAltarResultSkillUpPanel>().setSacrifiedCreaturesSku(lCreatures);
			}
		}
	}

	// Update is called once per frame
	override public void update () 
	{
		if( mGOPanel != null
		 && mGOPanel.GetComponent<IScreenGodAltarResultPanel>() != null )
		{
			switch( mScreenState )
			{
			case ScreenGodAltarResult.eScreenState.E_IDLE:
				// The transition fires once: after it, the E_CONTINUE branch does nothing.
				if( mGOPanel.GetComponent<IScreenGodAltarResultPanel>().Done )
				{
					mScreenState = ScreenGodAltarResult.eScreenState.E_CONTINUE;
					// The trigger is sent before __configPanel makes the continue panel visible.
					UIUtils.uiTrigger("Completed", mGOContinuePanel);
					
					__configPanel();
				}
				break;
			
			case ScreenGodAltarResult.eScreenState.E_CONTINUE:
				break;
			}
		}
	}
	
	// ----------------------------------------------------
	override public void translate()
	{
		if( mGOPanel != null )
		{
			mGOPanel.GetComponent<IScreenGodAltarResultPanel>().translate();
		}
	}
}
