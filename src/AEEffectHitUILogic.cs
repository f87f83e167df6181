/*
 * An editor panel for a hit effect that writes its settings into the JSON of the timeline event
 * being edited. Each handler sets one key, copies the whole JSON as a string into the event's
 * assigned actions data, and calls SaveActionsData. The slider listeners and PrepareAEEffect then
 * call UpdateVisuals; the two toggle handlers do not. Initialise must run before PrepareAEEffect
 * touches the toggle, and PrepareAEEffect calls it itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class AEEffectHitUILogic : IAEEffectUILogic
{
    private DamagePercentageListener m_kDamagePercentageListener;

    /// <summary>
    /// Its onChangeValue stores the slider value as a string, so 0.5 becomes "0.5" under
    /// DamagePercentage.
    /// </summary>
    class DamagePercentageListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        public override void onChangeValue(float fValue)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["DamagePercentage"] = string.Empty + fValue;
            // The JSON is re-serialized only after the key is set, so the copied string holds the
            // new value.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals(true);
        }
    }

    private CollateralEffectProbabilityListener m_kCollateralEffectProbabilityListener;

    /// <summary>
    /// Works like DamagePercentageListener but writes CollateralEffectProb.
    /// </summary>
    class CollateralEffectProbabilityListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        public override void onChangeValue(float fValue)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CollateralEffectProb"] = string.Empty + fValue;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals(true);
        }
    }

    private AESliderWithLabelAndIFLogic m_kDamagePercentageSlider;
    private AESliderWithLabelAndIFLogic m_kCollateralEffectProbSlider;

    private Toggle m_kOptionOnlyIngredients;

	/// <summary>
	/// Stores the flag as the string "true" or "false" under AllTargets and saves. Unlike the
	/// slider listeners, it does not refresh the event's visuals.
	/// </summary>
	public void onOptionApplyToAllTargets(bool bSelected)
	{
		if (bSelected)
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AllTargets"] = "true";
		}
		else
		{
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AllTargets"] = "false";
		}

		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData(false);
	}

    /// <summary>
    /// Hooked to the toggle in Initialise. It writes HitOnlyIngredients as "true" or "false" and
    /// then saves the serialized JSON.
    /// </summary>
    public void onOptionOnlyIngredients(bool bSelected)
    {
        if (bSelected)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["HitOnlyIngredients"] = "true";
        }
        else
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["HitOnlyIngredients"] = "false";
        }

        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData(false);
    }

    public override void PrepareAEEffect()
    {
        // called to make sure all of our initialisation happens before we are called
        Initialise();

        // A missing key defaults to "false", so AsBool reads a stored value and the saved JSON
        // always contains the key.
        if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["HitOnlyIngredients"] == null)
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["HitOnlyIngredients"] = "false";

        bool bOnlyIngredients = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["HitOnlyIngredients"].AsBool;
        // In Unity, setting isOn to a different value raises onValueChanged, which runs
        // onOptionOnlyIngredients and saves once more.
        m_kOptionOnlyIngredients.isOn = bOnlyIngredients;

        // The event is saved even when nothing changed, so any defaulted key is stored.
        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData(false);
        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals(true);
    }

    public void Initialise()
    {
        // The null check makes this run only once, though both Awake and PrepareAEEffect call it.
        if (m_kOptionOnlyIngredients == null)
        {
            // The child at this path must exist, or GetComponent is called on null.
            Transform kOptionOnlyIngredientsTransform = transform.Find("Panel/OptionOnlyIngredients");
            m_kOptionOnlyIngredients = kOptionOnlyIngredientsTransform.GetComponent<Toggle>();

            Toggle.ToggleEvent kHitOptionClickEvent = new Toggle.ToggleEvent();
            kHitOptionClickEvent.AddListener(onOptionOnlyIngredients);
            // Assigning a new event replaces any listeners already set on the toggle, leaving
            // onOptionOnlyIngredients as the only one.
            m_kOptionOnlyIngredients.onValueChanged = kHitOptionClickEvent;
        }
    }

    void Awake()
    {
        Initialise();
    }

    // Update is called once per frame
    void Update()
    {
    }
}
