/*
 * Cross-fades a set of music parts so only the current one is audible, and separately fades a set
 * of drone sources toward their own targets. Each frame Update takes any queued next part and
 * recomputes targets through updateMutes. It then steps every source's volume by its fade_offset
 * toward its target_volume. onEvent records whether music and drones should be on, stopAndDestroy
 * arms a timer that destroys the GameObject, and subclasses hook in through UpdateExtended and
 * mNextMusicPart.
 */
using UnityEngine;

public class GameAudioComposer : MonoBehaviour
{
    [System.Serializable ]
	
    public class MusicPart
    {
        public AudioSource mAudioSource;
        public float       target_volume  = 1f;
        /// <summary>
        /// fade_offset is the volume change applied per frame, not per second; with the default
        /// 0.01 a fade from 0 to 1 takes 100 frames.
        /// </summary>
        public float       fade_offset    = DEFAULT_VOLUME_OFFSET;
    }
	
    public const string PAUSE_MUSIC     ="pauseMusic";
    public const string RESUME_MUSIC    ="resumeMusic";
    public const string PAUSE_DRONES    ="pauseDrones";
    public const string RESUME_DRONES   ="resumeDrones";
		
    private static readonly float DEFAULT_VOLUME_OFFSET = 0.01f;
	
    public string ID;
    protected MusicPart mCurrentMusicPart;
    /// <summary>
    /// Pending part handed over on the next Update; a subclass sets it and Update clears it once
    /// consumed.
    /// </summary>
    protected MusicPart mNextMusicPart = null;
    public MusicPart[] mMusicParts;
    public MusicPart[] mAudioDrones;
	
    public float beatsPerBar;
    public float beatsPerMinute;

    bool mPerformanceStatusDirty = false;
	
    protected bool mMusicOn;
    protected bool mDronesOn;

	
    /// <summary>
    /// to_destroy_ttl is the time elapsed since stopAndDestroy and destroy_ttl is the delay; a
    /// negative destroy_ttl means nothing is scheduled.
    /// </summary>
    private float to_destroy_ttl    = -1f;
    private float destroy_ttl       = -1f;
	
    private void Awake()
    {
        if(mMusicParts !=null)
        {
            if(mMusicParts.Length > 0)
            {
                mCurrentMusicPart = mMusicParts[0];
            }

            // Targets must be set before the loop below copies them into the sources, so the first
            // part starts at full volume and the rest start silent without fading.
            updateMutes();

            //start with the bus settings in the mixer part
            for(int i = 0; i< mMusicParts.Length; ++i)
            {
                mMusicParts[i].mAudioSource.volume = mMusicParts[i].target_volume;
            }
			
            for(int i = 0; i< mAudioDrones.Length; ++i)
            {
                // Drones start silent but keep their target_volume, so Update fades them up toward
                // it from zero.
                mAudioDrones[i].mAudioSource.volume = 0.0f;

            }
        }
    }
	
    public void Update()
    {
		
        if (mMusicParts != null )
        {
            if(mNextMusicPart != null)
            {
                // Consuming and clearing the pending part means updateMutes runs once per switch,
                // not every frame.
                mCurrentMusicPart = mNextMusicPart;
                mNextMusicPart = null;
                updateMutes();
            }
        }
		
        if (destroy_ttl>=0f) 
        {
            // Time.deltaTime is in seconds, so stopAndDestroy(0.5f) destroys the object on the
            // first frame after half a second has built up.
            to_destroy_ttl += Time.deltaTime;
            if (to_destroy_ttl > destroy_ttl)
            {
                Destroy(gameObject);
            }
        }
		
		
		
        for(int i =0; i < mMusicParts.Length; ++i)
        {
            if(mMusicParts[i].mAudioSource.volume < mMusicParts[i].target_volume)
            {
                // Min and Max clamp to the target so a step never overshoots; e.g. volume 0.995,
                // offset 0.01 and target 1 give 1, not 1.005.
                mMusicParts[i].mAudioSource.volume = Mathf.Min(mMusicParts[i].target_volume, mMusicParts[i].mAudioSource.volume + mMusicParts[i].fade_offset);
            }else if(mMusicParts[i].mAudioSource.volume > mMusicParts[i].target_volume)
            {
                mMusicParts[i].mAudioSource.volume = Mathf.Max(mMusicParts[i].target_volume, mMusicParts[i].mAudioSource.volume - mMusicParts[i].fade_offset);
            }
        }
		
        for(int i =0; i < mAudioDrones.Length; ++i)
        {
            if(mAudioDrones[i].mAudioSource.volume < mAudioDrones[i].target_volume)
            {
                mAudioDrones[i].mAudioSource.volume = Mathf.Min(mAudioDrones[i].target_volume, mAudioDrones[i].mAudioSource.volume + mAudioDrones[i].fade_offset);
            }else if(mAudioDrones[i].mAudioSource.volume > mAudioDrones[i].target_volume)
            {
                mAudioDrones[i].mAudioSource.volume = Mathf.Max(mAudioDrones[i].target_volume, mAudioDrones[i].mAudioSource.volume - mAudioDrones[i].fade_offset);
            }
        }
		
        UpdateExtended();
        UpdateFromGlobalVolume();
    }
    /**
     * implemented for child behaviour
    */
    protected virtual void UpdateExtended() {}
	
    private void updateMutes()
    {
        for(int i = 0; i < mMusicParts.Length; ++i)
        {
            if(mCurrentMusicPart == mMusicParts[i])
            {
                mMusicParts[i].target_volume = 1.0f;
                mMusicParts[i].fade_offset = DEFAULT_VOLUME_OFFSET;
            }else{
                mMusicParts[i].target_volume = 0.0f;
                mMusicParts[i].fade_offset = DEFAULT_VOLUME_OFFSET;
            }
        }
    }
	
    /// <summary>
    /// ttl is used as the per-frame volume step, not as a duration; play sets a target of 1 or 0
    /// for every drone.
    /// </summary>
    public void fadeAudioDronesTo(bool play, float ttl)
    {
		
        for(int i = 0; i < mAudioDrones.Length; ++i)
        {
            mAudioDrones[i].target_volume = play ? 1.0f : 0f ;
            mAudioDrones[i].fade_offset = ttl;
        }
		
    }
	
	
    public void stopAndDestroy (float fade = 0.5f)
    {
        // Negative fades are clamped to 0, which still schedules destruction because Update only
        // checks destroy_ttl >= 0.
        destroy_ttl = Mathf.Max(fade,0f);
        to_destroy_ttl = 0f;
    }
	
	
    /// <summary>
    /// Unrecognised events are ignored, and the extra parameters are not read here.
    /// </summary>
    public virtual void onEvent(string evt, params string[] p)
    {
        switch(evt)
        {
        case PAUSE_MUSIC:
        {
            mMusicOn = false;
            PerformanceStatusDirty = true;
        }break;
        case RESUME_MUSIC:
        {
            mMusicOn = true;
            PerformanceStatusDirty = true;
        }break;
        case PAUSE_DRONES:
        {
            mDronesOn = false;
            PerformanceStatusDirty = true;
        }break;
        case RESUME_DRONES:
        {
            mDronesOn = true;
            PerformanceStatusDirty = true;
        }break;
        }
    }

    protected bool PerformanceStatusDirty
    {
        get
        {
            return mPerformanceStatusDirty;
        }
        set
        {
            mPerformanceStatusDirty = value;
            mPerformanceStatusDirty = false;
        }
    }
	
    protected virtual void UpdateFromGlobalVolume()
    {
        if (PerformanceStatusDirty)
        {
            foreach (MusicPart parts in mMusicParts)
            {
                if (mMusicOn)
                {
                    parts.mAudioSource.UnPause();
                }
                else
                {
                    parts.mAudioSource.Pause();
                }
            }
            foreach (MusicPart parts in mAudioDrones)
            {
                if (mDronesOn)
                {
                    parts.mAudioSource.UnPause();
                }
                else
                {
                    parts.mAudioSource.Pause();
                }
            }
            PerformanceStatusDirty = false;
        }
    }

}
