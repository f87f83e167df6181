/*
 * Runs a paged, horizontally scrolling info popup. configure scans the child transforms by name:
 * it counts the pages, finds the page label, the bullets and the scroll view, and hooks the drag
 * events and the bullet buttons. Dragging, drag end and bullet clicks all go through __setSlide.
 * __setSlide keeps mCurrentPage, the active bullet marker, the page label and, when asked to snap,
 * the scroll target in step with each other. Closing asks the game flow to change to the god altar
 * state, and the popup closes only when that change calls back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using System;
using System.Collections.Generic;

public class PopupGodAltarInfo : IPopup {
    GameObject mGOPage;
    GameObject mGOBullets;
    GameObject mGOActiveBullet;
    GameObject mGOScroll;

    int mCurrentPage;
    int mNumPages;

    ScreenGodAltar.eAction mAction = ScreenGodAltar.eAction.E_NONE;

    /// <summary>
    /// Keeps the listener added to each bullet button, so a second configure removes the old
    /// listener before adding a new one and a click does not fire twice.
    /// </summary>
    Dictionary<Transform, UnityAction> mSetSlides = new Dictionary<Transform, UnityAction>();

    public override string NavBar {
        get {
            return string.Empty;
        }
    }

    public override INavBar.eItem[] NavBarComponents {
        get {
            return null;
        }
    }

    public override Action BackCallback {
        get {
            return __ok;
        }
    }

    public override bool IsFullyLoaded {
        get {
            return true;
        }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction {
        get {
            return ManagerBack.eBackSecondaryAction.E_NONE;
        }
    }

    /// <summary>
    /// An index at or past the bullet count leaves mCurrentPage and the marker unchanged, but the
    /// label and snap still run. Snap example with 3 pages: slide 2 gives 2/2 = 1.0 and slide 1
    /// gives 0.5.
    /// </summary>
    void __setSlide(int _slide, bool _snap) {
        if(_slide < mGOBullets.transform.childCount) {
            mCurrentPage = _slide;
            mGOActiveBullet.transform.position = mGOBullets.transform.GetChild(_slide).position;
        }
        if (mGOPage != null) {
            mGOPage.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_NUM_PAGE", (mCurrentPage + 1).ToString(), mNumPages.ToString());
        }
        if(_snap) {
            // Snapping maps the slide index to a normalized position, 0 for the first slide and 1
            // for the last.
            mGOScroll.GetComponent<ScrollEvents>().TargetHorizontalPosition = mNumPages > 1 ? (float)_slide / (mNumPages - 1) : 0f;
        }
    }

    public override void forceClose() {
        __ok();
    }

    /// <summary>
    /// Back and forceClose both come here. close() waits for the state change to call __okDone.
    /// </summary>
    void __ok() {
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GOD_ALTAR, __okDone);
    }

    void __okDone() {
        close();
    }

    public void __scrolLDrag(PointerEventData eventData) {
        if(mGOScroll != null && mGOScroll.GetComponent<ScrollRect>() != null) {
            // While dragging, the bullet and page label follow the page nearest the normalized position,
            // without snapping, so the user keeps control of the scroll.
            __setSlide(Mathf.RoundToInt(mGOScroll.GetComponent<ScrollRect>().horizontalNormalizedPosition * Mathf.Max(0, mNumPages - 1)), false);
        }
    }

    /// <summary>
    /// Same rounding as during the drag, but this one snaps. Example with 4 pages: a normalized
    /// position of 0.4 gives 0.4 × 3 = 1.2, which rounds to slide 1, and the target becomes 1/3.
    /// </summary>
    public void __scrollDragEnd(PointerEventData eventData) {
        if(mGOScroll != null && mGOScroll.GetComponent<ScrollRect>() != null) {
            __setSlide(Mathf.RoundToInt(mGOScroll.GetComponent<ScrollRect>().horizontalNormalizedPosition * Mathf.Max(0, mNumPages - 1)), true);
        }
    }

    public override void configure(string _params = "") {
        if (_params != null) {
            int i = 0;
            // GetComponentsInChildren also returns the popup's own transform, and by default it
            // skips inactive children.
            Transform[] lChildren = gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform child in lChildren) {
                if (child.name == "Amount") {
                    mGOPage = child.gameObject;
                } else if (child.name.StartsWith("Slide")) {
                    // Each child whose name starts with "Slide" counts as one page.
                    mNumPages++;
                } else if (child.name == "Bullets") {
                    mGOBullets = child.gameObject;
                } else if (child.name == "ActiveBullet") {
                    mGOActiveBullet = child.gameObject;
                } else if (child.name == "Scroll") {
                    mGOScroll = child.gameObject;
                    if (mGOScroll.GetComponent<ScrollEvents>() != null) {
                        // Registers __scrolLDrag and __scrollDragEnd so that scrolling updates the
                        // bullet and the label.
                        mGOScroll.GetComponent<ScrollEvents>().configure(
                            3f,
                            null,
                            __scrolLDrag,
                            __scrollDragEnd
                        );
                    }
                } else if (child.name.StartsWith("BulletAnchorButton")) {
                    // Copies i so that each lambda captures its own index; capturing i itself
                    // would give every button the value it has after the loop. Indices follow
                    // hierarchy order and count only anchors that have a Button.
                    int tempInt = i;
                    if(child.GetComponent<Button>() != null) {
                        if(mSetSlides.ContainsKey(child)) {
                            child.GetComponent<Button>().onClick.RemoveListener(mSetSlides[child]);
                        }
                        mSetSlides[child] = (() => __setSlide(tempInt, true));
                        child.GetComponent<Button>().onClick.AddListener(mSetSlides[child]);
                        i++;
                    }
                }
            }
        }
        // With one page or none, no slide is set here, so the label is not written.
        if (mNumPages > 1) {
            __setSlide(0, true);
        }
    }

    public override void update() {
        
    }

    public override void translate() {
        
    }
}
