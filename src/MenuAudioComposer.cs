using UnityEngine;
public class MenuAudioComposer : GameAudioComposer
{
    private static readonly float OFFSET = 1.0f; 
		
    /// <summary>
    /// Indices of the upcoming parts. Slot 0 is the one played next.
    /// </summary>
    private int[ ] mMusicQueueIndex;
    private float mNextSongAt;

    private void Start()
    {
        // initial the queue
        mMusicQueueIndex = new int[2];
        // just out of the queue and ranodmize one
        for(int i = 0; i < mMusicQueueIndex.Length; ++i)
        {
            __randomSongAt(i);
        }
		
        __playSong();
    }
	
	
    private void __playSong()
    {
        // The next switch is due at clip length plus a 1 s gap. A 120 s clip started at t=10
        // switches after t=131.
        mNextSongAt = (Time.time + mMusicParts[mMusicQueueIndex[0]].mAudioSource.clip.length) + OFFSET;
		
        // set to play next music ;
        mNextMusicPart = mMusicParts[mMusicQueueIndex[0]];
            

        // Playback starts now, but the audible switch happens in the base Update on the next
        // frame.
        mNextMusicPart.mAudioSource.Play();
        PerformanceStatusDirty = true;
        // re arrange items !
        for(int i = 1; i < mMusicQueueIndex.Length; ++i)
        {
            mMusicQueueIndex[i-1] = mMusicQueueIndex[i];
        }
		
        // random last queue item to a new area;
        __randomSongAt(mMusicQueueIndex.Length -1);
    }
	
    private void __randomSongAt(int position)
    {
        // Draws from the indices not held by earlier slots, then bumps past each taken index. With
        // 3 parts and slot 0 holding 1, a draw of 1 becomes 2. There must be more parts than
        // position.
        int randItem = Random.Range(0, mMusicParts.Length - position);
		
        // lets modif the items before this pos 
        for(int j = 0; j < position; ++j)
        {
            //  if(posible incurre en un repes)
            if(randItem >= mMusicQueueIndex[j])
            {
                // incrementar 1 items para asemurar de no incurrir en representate 
                randItem++;
            }
        }
        mMusicQueueIndex[position] = randItem;
    }
	
	
    public override void onEvent(string evt, params string[] p)
    {
        base.onEvent(evt, p);
    }
	
    protected override void UpdateExtended()
    {
        float current  = Time.time;
        if(current > mNextSongAt)
        {
            __playSong();
        }		
    }
	
}
