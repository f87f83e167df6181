/*
 * Base class for the currency displays. Its CanBeUsed property walks up from this object, itself
 * included, to the nearest transform with a UIBase. It returns false only when that object has an
 * IScreen or IPopup whose IsFullyLoaded is false.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;

public class ICurrency : MonoBehaviour
{
    protected bool CanBeUsed
    {
        get
        {
            bool canBeUsed = true;
            Transform screen = transform;

            // locate object relative to a screen/popup parent to be able to locate the object
            while (screen != null)
            {
                if (screen.GetComponent<UIBase>() != null)
                {
                    break;
                }

                screen = screen.parent;
            }

            // With no UIBase anywhere up the chain, the display counts as usable. If both
            // components are present, IScreen is checked and IPopup is ignored.
            if (screen == null) return canBeUsed;
            // first try casting to screen, then popup
            if (screen.GetComponent<IScreen>() != null)
            {
                if (screen.GetComponent<IScreen>().IsFullyLoaded == false)
                {
                    canBeUsed = false;
                }
            }
            else if (screen.GetComponent<IPopup>() != null)
            {
                if (screen.GetComponent<IPopup>().IsFullyLoaded == false)
                {
                    canBeUsed = false;
                }
            }

            return canBeUsed;
        }
    }
}
