/*
 * Navigation bar for screens, which get a back button instead of a close button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenNavigationBar : INavBar
{
    protected override bool IsScreen { get { return true; } }
}
