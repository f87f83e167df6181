/*
 * Navigation bar for popups, which get a close button instead of a back button.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupNavigationBar : INavBar
{
    protected override bool IsScreen { get { return false; } }
}
