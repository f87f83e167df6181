/*
 * Drives battle music: the intro plays, the looping parts start after it, and victory or defeat
 * fades the parts out and plays an ending clip. After the victory clip ends, an idle clip follows.
 * Events arrive by name through onEvent after the base class has handled them, and UpdateExtended
 * checks the time for the scheduled idle clip.
 */
#region Includes

using UnityEngine;

#endregion

public class BattleGameAudioComposer : GameAudioComposer
{
    public const string EVENT_CHANGE_WAVE = "changeWave";
    public const string EVENT_VICTORY = "victory";
    public const string EVENT_DEFEAT = "defeat";

    private AudioSource _audioSourceStart;
    private AudioSource _audioSourceVictory;
    private AudioSource _audioSourceVictoryIdle;
    private AudioSource _audioSourceDefeat;

    private float _startingLength;
    private float _playVictoryIdleAt = -1;

    private void Start()
    {
        _audioSourceStart = transform.FindChild("Starting").GetComponent<AudioSource>();
        
        _startingLength = _audioSourceStart.clip.length;
        
        // Each part under Parts is delayed by the intro clip's length, so the music begins as the
        // intro ends.
        AudioSource[] sources = transform.FindChild("Parts").GetComponentsInChildren<AudioSource>();
        for (int i = 0; i < sources.Length; i++)
        {
            sources[i].PlayDelayed(_startingLength);
        }
        
        _audioSourceVictory = transform.FindChild("Ending/Win").GetComponent<AudioSource>();
        _audioSourceVictoryIdle = transform.FindChild("Ending/WinIdle").GetComponent<AudioSource>();
        _audioSourceDefeat = transform.FindChild("Ending/Lose").GetComponent<AudioSource>();
    }

    public override void onEvent(string evt, params string[] p)
    {
        base.onEvent(evt, p);
        switch (evt)
        {
            case EVENT_VICTORY:
                for (int i = 0; i < mMusicParts.Length; i++)
                {
                    // Every music part fades to silence before the ending clip plays.
                    mMusicParts[i].target_volume = 0;
                    mMusicParts[i].fade_offset = 0.05f;
                }
                if (_audioSourceVictory != null)
                {
                    _audioSourceVictory.Play();
                    PerformanceStatusDirty = true;
                    // Schedules the idle clip for when the victory clip ends; UpdateExtended
                    // starts it.
                    _playVictoryIdleAt = Time.time + _audioSourceVictory.clip.length;
                }
                else
                {
                    Debug.LogWarning("audio source victory is null!");
                }
                break;
            case EVENT_DEFEAT:
                for (int i = 0; i < mMusicParts.Length; i++)
                {
                    mMusicParts[i].target_volume = 0;
                    mMusicParts[i].fade_offset = 0.05f;
                }
                if (_audioSourceDefeat != null)
                {
                    _audioSourceDefeat.Play();
                    PerformanceStatusDirty = true;
                }
                else
                {
                    Debug.LogWarning("audio source defeat is null!");
                }
                break;
            case EVENT_CHANGE_WAVE: // wavenum
                if (p.Length > 0 && mMusicParts.Length > 0)
                {
                    // The first parameter is the wave number, capped at the last part: with 3
                    // parts, wave 5 picks index 2.
                    int waveNum = int.Parse(p[0]);
                    mNextMusicPart = mMusicParts[System.Math.Min(waveNum, mMusicParts.Length - 1)];
                }
                break;
        }
    }

    protected override void UpdateExtended()
    {
        float time = Time.time;
        // A value of -1 means nothing is scheduled, so the idle clip plays once and the schedule
        // is cleared.
        if (_playVictoryIdleAt > 0 && time > _playVictoryIdleAt)
        {
            _audioSourceVictoryIdle.Play();
            PerformanceStatusDirty = true;
            _playVictoryIdleAt = -1;
        }
    }
}
