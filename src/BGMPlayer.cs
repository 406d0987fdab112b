/*
 * Plays music through one AudioSource that it adds to its own GameObject on wake-up. Play restarts
 * that source with a given clip and loop flag, at normal pitch. PlayRandomizeSfx plays one clip from
 * a set once, at a random pitch. Mute, Volume and Clip read or write that source directly.
 */
using UnityEngine;

public class BGMPlayer : GenericSingleton<BGMPlayer>{
    public AudioSource audioSource;

    public float lowPitchRange = .95f;
    public float highPitchRange = 1.05f;

    public override void Awake(){
        base.Awake();

        // Replaces any value already in audioSource, so every later call uses this added source.
        audioSource = this.gameObject.AddComponent<AudioSource>();
    }

    public bool IsPlaying{
        get { return audioSource.isPlaying; }    
    }

    public void Stop(){
        audioSource.Stop();
    }

    public void Play(AudioClip clip, bool isLoop = true){
        if(IsPlaying){
            Stop();
        }

        // A null clip still stops what was playing, so Play(null, false) acts as a stop.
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
        float randomPitch = Random.Range(lowPitchRange, highPitchRange);

        //set clip
        audioSource.loop = false;
        audioSource.pitch = randomPitch;
        // Loop and pitch are already changed when this returns, so a null pick alters the source
        // without playing anything.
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

    public AudioClip Clip{
        get{ return audioSource.clip;}
    }
}
