/*
 * Shows a tooltip with a slider's current value while the pointer is over this object, and hides
 * it on exit. It shows and hides the tooltip by changing a CanvasGroup's alpha, without
 * deactivating the tooltip object. configure must run first; until then both handlers do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SliderTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private GameObject mGOSlider;
    private GameObject mGOTooltipRoot;
    private GameObject mGOTooltipText;

    //--------------------------------------------------------------------------------//
    public void configure(GameObject _GOSlider, GameObject _GOTooltipRoot, GameObject _GOTooltipText)
    {
        mGOSlider = _GOSlider;
        mGOTooltipRoot = _GOTooltipRoot;
        mGOTooltipText = _GOTooltipText;
    }
    //------------------------------------------------------------------------//
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (mGOSlider != null)
        {
            // The root needs a CanvasGroup and the text object a Text; the value is read once on
            // enter, so it is not refreshed while hovering.
            mGOTooltipRoot.GetComponent<CanvasGroup>().alpha = 1.0f;
            mGOTooltipText.GetComponent<Text>().text = mGOSlider.GetComponent<Slider>().value.ToString();
        }
    }
    //------------------------------------------------------------------------//
    public void OnPointerExit(PointerEventData eventData)
    {
        if (mGOSlider != null)
        {
            mGOTooltipRoot.GetComponent<CanvasGroup>().alpha = 0.0f;
        }
    }
}
