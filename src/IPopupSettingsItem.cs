using UnityEngine;

/// <summary>
/// Base of the settings rows; configure() reads the current setting into the row, so
/// PopupSettingsTabOptions.reconfigure can refresh every row after one of them changes.
/// </summary>
public abstract class IPopupSettingsItem : IScrollBoxItem
{
	public abstract void configure();
}
