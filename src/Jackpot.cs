/*
 * Runs a vertical slot-reel animation over items supplied by an IJackpotFilter. configure finds
 * the Content child and starts the filter's loading coroutine. Update then drives a state machine:
 * it waits for loading, lays the items out in a column, sizes the reel and speeds the items
 * downward. Each item that falls below the reel wraps back to the top, and after a random number
 * of wraps an elastic curve brings the reel to a stop. The second-lowest item is then handed to
 * the filter and exposed as Reward, and Done turns true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Jackpot : MonoBehaviour 
{
    #region INTERNAL _________________________________________________________
    private enum eState
    {
        E_NONE,
        E_LOADING,
        E_INIT,
        E_INITIALIZING,
        E_RUNNING,
        E_FINISHING,
        E_FINISHED
    }
    #endregion
    #region PROPERTIES ________________________________________________________
    public bool Done { get { return this.mState == eState.E_FINISHED; } }
    public GameObject Reward { get { return this.mGOReward; } }
    #endregion

	#region ATTRIBUTES ________________________________________________________
    private Vector3 mTemp = Vector3.zero;
    private eState mState = eState.E_NONE;
    private IJackpotFilter mFilter = null;
    private List<GameObject> mObjects = null;
    private float mSpeed;
    private GameObject mGOContent;
    private GameObject mGOReward = null;
    /// <summary>
    /// Wraps left before the stopping phase begins; chosen at random in E_INIT.
    /// </summary>
    private int mIterations;
    /// <summary>
    /// Distance from the new lowest item to the wrap threshold, measured at the latest wrap; it
    /// scales the elastic stop.
    /// </summary>
    private float mDistance;
    private EaseFunctionExpoIn mIn = null;
    private EaseFunctionElasticIn mOut = null;
    private Crono mCrono;
    /// <summary>
    /// Eased value from the previous frame of the stopping phase; each frame moves by the
    /// difference from it.
    /// </summary>
    private float mLastSpeed;
    #endregion
    #region METHODS ___________________________________________________________
	public void configure(IJackpotFilter _filter)
	{
        this.mFilter = _filter;
	
		Transform[] childs = this.gameObject.GetComponentsInChildren<Transform>();
		foreach( Transform child in childs )
		{
			if ( child.name == "Content" )
			{
                this.mGOContent = child.gameObject;
			}
		}

        // Without a Content child or a filter, the state stays E_NONE and Update does nothing.
        if (this.mGOContent != null && _filter != null)
        {
            this.StartCoroutine(_filter.loadResources());
            this.mState = eState.E_LOADING;
        }
	}
    private void __addSpeed(float _speed)
    {
        foreach (GameObject go in this.mObjects)
        {
            this.mTemp.x = go.transform.localPosition.x;
            this.mTemp.y = go.transform.localPosition.y + _speed;
            this.mTemp.z = go.transform.localPosition.z;
            go.transform.localPosition = this.mTemp;
        }
    }
    void Update()
    {
        switch (this.mState)
        {
            case (eState.E_NONE):
                {
                    break;
                }
            case (eState.E_LOADING):
                {
                    if (this.mFilter != null && this.mFilter.DoneLoading)
                    {
                        this.mState = eState.E_INITIALIZING;
                    }
                    break;
                }
            case (eState.E_INITIALIZING):
                {
                    this.mObjects = new List<GameObject>();
                    foreach (GameObject go in this.mFilter.Objects)
                    {
                        this.mObjects.Add(go);
                    }
                    // Appends clones of the whole filtered set until there are at least three
                    // items. One item becomes three; two become four after a single round of two
                    // clones.
                    while (this.mFilter.Objects.Count != 0 && this.mObjects.Count < 3)
                    {
                        foreach (GameObject go in this.mFilter.Objects)
                        {
                            this.mObjects.Add(this.mFilter.clone(go));
                        }
                    }

                    // Setting the size of the container depending on the first three items.
                    float maxHeight = 0.0f;
                    // The reel is sized to three item heights, each scaled by localScale.y; with
                    // fewer than three items only the first item's height is used.
                    if (this.mObjects.Count >= 3)
                    {
                        for (int i = 0; (i < 3); ++i)
                        {
                            maxHeight += this.mObjects[i].GetComponent<RectTransform>().rect.height * this.mObjects[i].transform.localScale.y;
                        }
                    }
                    else
                    {
                        for (int i = 0; (i < 1); ++i)
                        {
                            maxHeight += this.mObjects[i].GetComponent<RectTransform>().rect.height * this.mObjects[i].transform.localScale.y;
                        }
                    }

                    for (int i = 0; i < this.mObjects.Count; ++i)
                    {
                        this.mObjects[i].transform.SetParent(this.mGOContent.transform, false);
                        RectTransform transform = this.mObjects[i].GetComponent<RectTransform>();
                        // Item i sits (i - 1) scaled heights from the origin, so item 0 starts one
                        // row below it, item 1 at it and item 2 one row above.
                        this.mObjects[i].transform.localPosition = new Vector3(0.0f, transform.rect.height * (i - 1) * this.mObjects[i].transform.localScale.y, 0.0f);
                    }
                    RectTransform targetTransform = this.gameObject.GetComponent<RectTransform>();
                    Rect targetRect = targetTransform.rect;
                    Vector2 v2 = new Vector2(targetRect.width, maxHeight);
                    this.gameObject.GetComponent<RectTransform>().sizeDelta = v2;


                    this.mState = eState.E_INIT;
                    break;
                }
            case (eState.E_INIT):
                {
                    this.mIn = new EaseFunctionExpoIn();
                    this.mCrono = new Crono(0.5f);
                    // Random.Range with int bounds excludes the upper bound, so with 3 items this
                    // picks 3, 4 or 5 wraps.
                    this.mIterations = UnityEngine.Random.Range(this.mObjects.Count, this.mObjects.Count * 2);
                    this.mState = eState.E_RUNNING;
                    break;
                }
            case (eState.E_RUNNING):
                {
                    RectTransform rt0 = this.mObjects[0].GetComponent<RectTransform>();
                    if (this.mIn != null)
                    {
                        // For the first 0.5 s the speed follows the expo-in curve times 75. When
                        // the timer ends, mIn is cleared and the last speed is kept as a constant
                        // spin.
                        if (this.mCrono.Finished)
                        {
                            this.mIn = null;
                        }
                        else
                        {
                            this.mSpeed = -this.mIn.getValue(this.mCrono.CurrentTime, this.mCrono.TotalTime);
                            this.mSpeed *= 75.0f;
                        }
                        this.__addSpeed(this.mSpeed);
                    }
                    else if (this.mOut != null)
                    {
                        if (this.mCrono.Finished)
                        {
                            this.mOut = null;
                            this.mState = eState.E_FINISHING;
                        }
                        else
                        {
                            // The time argument counts down from TotalTime as the timer advances.
                            // Each frame moves by the change since the previous sample times
                            // mDistance, so the whole stop covers mDistance times the curve's
                            // overall change.
                            float value = this.mOut.getValue(this.mCrono.TotalTime - this.mCrono.CurrentTime, this.mCrono.TotalTime);
                            float aux = value;
                            value = this.mLastSpeed - value;
                            this.mLastSpeed = aux;
                            value *= this.mDistance;
                            this.__addSpeed(-value);
                        }
                    }
                    else
                    {
                        this.__addSpeed(this.mSpeed);
                    }

                    // An item is off the reel once it is more than two scaled heights below the
                    // origin. It is then lifted by one height per item, which puts it above the
                    // topmost item. It is also moved to the end of the list, which keeps the list
                    // in bottom-to-top order.
                    if (this.mObjects[0].transform.localPosition.y < -2 * rt0.rect.height * this.mObjects[0].transform.transform.localScale.y)
                    {
                        rt0 = this.mObjects[0].GetComponent<RectTransform>();
                        this.mTemp.x = this.mObjects[0].transform.localPosition.x;
                        this.mTemp.y = this.mObjects[0].transform.localPosition.y + rt0.rect.height * this.mObjects[0].transform.transform.localScale.y * this.mObjects.Count;
                        this.mTemp.z = this.mObjects[0].transform.localPosition.z;

                        this.mObjects[0].transform.localPosition = this.mTemp;
                        this.mObjects.Add(this.mObjects[0]);
                        this.mObjects.RemoveAt(0);

                        this.mDistance = this.mObjects[0].transform.localPosition.y + 2 * rt0.rect.height * this.mObjects[0].transform.transform.localScale.y;
                        this.mDistance = Mathf.Abs(this.mDistance);
                        this.mIterations--;

                        // When the count reaches 1, the 2 s elastic stop begins. mLastSpeed is
                        // seeded with the curve sampled at time equal to its duration, where the
                        // stop's samples also start. Wraps during the stop still refresh
                        // mDistance.
                        if (this.mIterations == 1)
                        {
                            this.mCrono = new Crono(2.0f);
                            this.mOut = new EaseFunctionElasticIn();
                            this.mLastSpeed = this.mOut.getValue(1.0f, 1.0f);
                        }
                    }
                    break;
                }
            case (eState.E_FINISHING):
                {
                    // Works on a copy so the lowest item can be dropped without altering mObjects.
                    // The lowest of the rest, the second-lowest item overall, becomes the winner.
                    List<GameObject> aux = new List<GameObject>();
                    foreach (GameObject go in this.mObjects)
                    {
                        aux.Add(go);
                    }
                    float minPosition = float.MaxValue;
                    GameObject winner = null;
                    foreach (GameObject go in aux)
                    {
                        if (go.transform.localPosition.y < minPosition)
                        {
                            minPosition = go.transform.localPosition.y;
                            winner = go;
                        }
                    }
                    aux.Remove(winner);

                    minPosition = float.MaxValue;
                    foreach (GameObject go in aux)
                    {
                        if (go.transform.localPosition.y < minPosition)
                        {
                            minPosition = go.transform.localPosition.y;
                            winner = go;
                        }
                    }
                    this.mFilter.selected(winner);

                    this.mGOReward = winner;
                    
                    this.mState = eState.E_FINISHED;
                    break;
                }
            case (eState.E_FINISHED):
                {
                    break;
                }
        }
    }
    #endregion
}
