/*
 * Plays sound effects through its own added AudioSource, using the same logic as the music player.
 * Play stops the current sound and starts a clip with the given loop flag, at normal pitch.
 * PlayRandomizeSfx plays one clip from a set once, at a random pitch.
 */
using UnityEngine;

public class EffectPlayer : GenericSingleton<EffectPlayer>{
    public AudioSource audioSource;

    public float lowPitchRange = .95f;
    public float highPitchRange = 1.05f;

    public override void Awake(){
        base.Awake();

        audioSource = this.gameObject.AddComponent<AudioSource>();
    }

    public bool IsPlaying{
        get { return audioSource.isPlaying; }    
    }

    public void Stop(){
        audioSource.Stop();
    }

    public void Play(AudioClip clip, bool isLoop = false){
        if(IsPlaying){
            Stop();
        }

        if(clip == null) return;
        
        audioSource.loop = isLoop;
        audioSource.pitch = 1f;
        audioSource.clip = clip;
        audioSource.Play();
    }

    public void PlayRandomizeSfx(params AudioClip[] clips){
        if(clips == null) return;

        //make a random number range within the length
        int randomIndex = Random.Range(0, clips.Length);
        // Unity's int Range excludes its max, so three clips give an index from 0 to 2; with the
        // defaults this float Range gives a pitch from 0.95 to 1.05.
        float randomPitch = Random.Range(lowPitchRange, highPitchRange);

        //set clip
        audioSource.loop = false;
        audioSource.pitch = randomPitch;
        if(clips[randomIndex] == null) return;
        audioSource.clip = clips[randomIndex];
        audioSource.Play();
    }

    public bool Mute{
        get{ return audioSource.mute; }
        set{ audioSource.mute = value; }
    }

    public float Volume{
        get{ return audioSource.volume; }
        set{ audioSource.volume = value; }
    }
}
