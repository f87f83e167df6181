/*
 * Lays out and animates a row of up to five star images that shows a rank. setUp gathers the
 * children named Star1 to Star5, stores the rank and calls __setRank. __setRank can resize the
 * stars, shows only the first mRank of them and places them so the visible ones sit centred around
 * x = 0. animate later builds a VisualFXManager that pops the visible stars in one after another
 * and swaps the last one for a big star with spinning rays behind it. Update ticks that manager
 * every frame, so nothing moves until animate has run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Rank : MonoBehaviour
{
    /// <summary>
    /// Filled by setUp in the order GetComponentsInChildren returns the matching children; stays
    /// null if no Star child is found.
    /// </summary>
    private List<GameObject>    mGOStars;
    private VisualFXManager     mFXs;
    private int                 mRank;
    /// <summary>
    /// Last star height applied; -1 means no height has been forced yet.
    /// </summary>
    private float               mHeight = -1;
    /// <summary>
    /// Horizontal step between star slots, in local units; rescaled only when a new star height is
    /// applied.
    /// </summary>
    private float               mWidth = 17;
    //-----------------------------------------------
    void __setRank(float _starHeight)
    {
        if(mGOStars != null)
        {
            // The default -1 from setUp keeps the stars at their current size and spacing.
            if(_starHeight != -1)
            {
                if(mHeight == -1 || mHeight != _starHeight)
                {
                    mHeight = _starHeight;
                    foreach(GameObject lStar in mGOStars)
                    {
                        // Computed from each star's height before it is resized, so spacing grows
                        // in proportion: a star 34 high set to 68 gives 17 * 68 / 34 = 34.
                        mWidth = 17 * _starHeight / lStar.GetComponent<RectTransform>().sizeDelta.y;
                        lStar.GetComponent<RectTransform>().sizeDelta = new Vector2(lStar.GetComponent<RectTransform>().sizeDelta.x, _starHeight);
                        UIUtils.loadRawImageKeepingHeightAR(lStar, "UI/Assets/Icons/star-yellow-full");
                    }
                }
            }

            for(int i=0; i<mGOStars.Count; ++i)
            {
                // Stars past the rank are hidden with alpha, so they stay in mGOStars and are
                // still positioned below.
                if(i+1 <= mRank)        mGOStars[i].GetComponent<CanvasGroup>().alpha = 1.0f;
                else                    mGOStars[i].GetComponent<CanvasGroup>().alpha = 0.0f;
            }
        }

        if(mRank == 1 || mRank == 3 || mRank == 5)
        {
            mGOStars[0].transform.localPosition = new Vector3(0, 0, 0);
        }
        else
        {
            mGOStars[0].transform.localPosition = new Vector3(mWidth, 0, 0);
        }

        if(mGOStars.Count > 0)
        {
            // Visible stars alternate sides so the group is centred: rank 2 puts star 0 at +w and
            // star 1 at -w, rank 4 gives +w, -w, +3w, -3w, and odd ranks keep star 0 at 0 with
            // pairs at -2w, +2w, -4w, +4w.
            mGOStars[0].transform.localPosition = new Vector3(mWidth * 0 + (mRank == 2 || mRank == 4 ? mWidth: 0), 0, 0);
        }

        if(mGOStars.Count > 1)
        {
            mGOStars[1].transform.localPosition = new Vector3(-mWidth * 1 - (mRank == 3 || mRank == 5 ? mWidth: 0), 0, 0);
        }

        if(mGOStars.Count > 2)
        {
            mGOStars[2].transform.localPosition = new Vector3(mWidth * 2 + (mRank == 4 ? mWidth: 0), 0, 0);
        }

        if(mGOStars.Count > 3)
        {
            mGOStars[3].transform.localPosition = new Vector3(-mWidth * 3 - (mRank == 5 ? mWidth: 0), 0, 0);
        }

        if(mGOStars.Count > 4)
        {
            mGOStars[4].transform.localPosition = new Vector3(mWidth * 4, 0, 0);
        }
    }
    //-----------------------------------------------
    public void setUp(int _rank, float _starHeight = -1)
    {
        if(mGOStars != null)
        {
            // Cleared so a repeated setUp does not append the same stars a second time.
            mGOStars.Clear();
        }

        Transform[] lTransform = gameObject.GetComponentsInChildren<Transform>();
        foreach(Transform luTransform in lTransform)
        {
            for(int i=1; i<=5; ++i)
            {
                // Only the exact names Star1 to Star5 match; matches are added in hierarchy order,
                // not sorted by their number.
                if(luTransform.name == "Star" + i.ToString())
                {
                    if(mGOStars == null)
                    {
                        mGOStars = new List<GameObject>();
                    }
                    mGOStars.Add(luTransform.gameObject);
                }//if
            }//for
        }//for

        mRank = _rank;
        __setRank(_starHeight);
    }
    //-----------------------------------------------
    public void animate()
    {
        if(mGOStars != null)
        {
            List<GameObject> lNoOrderedList = new List<GameObject>();
            // Only the stars that __setRank left visible take part in the animation.
            for(int i=0; i<mRank && i<mGOStars.Count; ++i)
            {
                lNoOrderedList.Add(mGOStars[i]);
            }

            List<GameObject> lStars = new List<GameObject>();
            while(lNoOrderedList.Count > 0)
            {
                GameObject lUpper = null;
                float minPos = float.MinValue;
                // Each pass keeps the last remaining star whose absolute world x is at least the
                // running value, moves it to lStars, and repeats until the unordered list is
                // empty.
                foreach(GameObject luStar in lNoOrderedList)
                {
                    if(Mathf.Abs(luStar.transform.position.x) >= minPos)
                    {
                        lUpper = luStar;
                        minPos = luStar.transform.position.x;
                    }
                }
                lStars.Add(lUpper);
                lNoOrderedList.Remove(lUpper);
            }

            // The reversed list sets the pop-in order; its entry at mRank - 1 becomes the big
            // star.
            lStars.Reverse();
            
            mFXs = new VisualFXManager();

            // Rank 3 gives index 2: stars 0 and 1 scale up from zero over 0.3 s starting at 0 s
            // and 0.5 s, and the last star starts at 1.0 s.
            int lLastStarIdx = mRank - 1;
            for(int i=0; i<lLastStarIdx && i<lStars.Count; ++i)
            {
                lStars[i].transform.localScale = Vector3.zero;
                mFXs.addScale(lStars[i], 0.3f, i*0.5f, IEaseFunction.eType.E_LINEAL, false, false, Vector3.zero, Vector3.one, ICrono.eType.E_FIXED);
            }

            // The last star starts ten times larger and transparent with the big star image, then
            // shrinks to normal size while fading in.
            lStars[lLastStarIdx].transform.localScale = Vector3.one * 10f;
            CanvasGroup lLastStarCG = lStars[lLastStarIdx].GetComponent<CanvasGroup>();
            lLastStarCG.alpha = 0;
            UIUtils.loadRawImageKeepingHeightAR(lStars[lLastStarIdx], "UI/Assets/Icons/rank-star-big");
            mFXs.addScale(lStars[lLastStarIdx], 0.3f, lLastStarIdx*0.5f, IEaseFunction.eType.E_LINEAL, false, false, Vector3.one * 10, Vector3.one, ICrono.eType.E_FIXED);
            mFXs.addAlpha(lStars[lLastStarIdx], 0.3f, lLastStarIdx*0.5f, IEaseFunction.eType.E_LINEAL, false, false, 0, 1, ICrono.eType.E_FIXED);
            
            //Add rays
            GameObject lRaysGO = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/RankUpAnimatedRays"));
            // Parented without keeping world position, then moved onto the last star's world
            // position.
            lRaysGO.transform.SetParent(gameObject.transform, false);
            lRaysGO.transform.position = lStars[lLastStarIdx].transform.position;
            lRaysGO.AddComponent<CanvasGroup>().alpha = 0; 
            // First sibling so the rays are drawn behind the stars.
            lRaysGO.transform.SetAsFirstSibling();
            
            // The rays fade in with the same delay as the last star, then keep rotating around z.
            mFXs.addAlpha(lRaysGO, 0.3f, lLastStarIdx*0.5f, IEaseFunction.eType.E_LINEAL, false, false, 0, 1, ICrono.eType.E_FIXED);

            //----------------
            mFXs.addRotation(lRaysGO, 3, 0, IEaseFunction.eType.E_LINEAL, true, true, new Vector3(0, 0, 0), new Vector3(0, 0, 360), false, ICrono.eType.E_FIXED);
        }//if
    }
    //-----------------------------------------------
    void Update()
    {
        if(mFXs != null)
        {
            // Advances the queued effects each frame; before animate runs mFXs is null and this
            // does nothing.
            mFXs.update();
        }
    }
}
