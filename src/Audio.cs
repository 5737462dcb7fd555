using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(AudioSource))]
public class Audio : MonoBehaviour
{
    public AudioSource audioSource;
    public Transform audioListener;
    public float minVolume;
    public float _volume = 1f;
    public float maxVolume = 1f;
    public bool ignoreDistance;
    public float rolloffFactor = 1f;
    public float rolloffThreshold = 1f;
    public float fade = 1f;
    float loudness;
    /// <summary>
    /// Volume is raised to log2(sqrt(10)), about 1.66, to get loudness, so a setting of 0.5 gives
    /// 0.5^1.66, about 0.316 (one over sqrt 10).
    /// </summary>
    float loudnessExponent =  Mathf.Log(Mathf.Sqrt(10), 2);
    float minLoudness;
    float maxLoudness;
    float rolloffExponent;
    Transform thisTransform;

    public AudioClip clip
    {
        get
        {
            return audioSource.clip;
        }
        set
        {
            audioSource.clip = value;
        }
    }
    public bool loop
    {
        get
        {
            return audioSource.loop;
        }
        set
        {
            audioSource.loop = value;
        }
    }
    public bool isPlaying
    {
        get
        {
            return audioSource.isPlaying;
        }
    }
    public void Play()
    {
        audioSource.Play();
    }
    public void Pause()
    {
        audioSource.Pause();
    }
    public float pitch
    {
        get
        {
            return audioSource.pitch;
        }
        set
        {
            audioSource.pitch = value;
        }
    }
    public float time
    {
        get
        {
            return audioSource.time;
        }
        set
        {
            audioSource.time = value;
        }
    }

    public float volume
    {
        get
        {
            // This returns the shaped loudness, not the 0..1 value that was set.
            return loudness;
        }
        set
        {
            _volume = Mathf.Clamp01(value);
            loudness = Mathf.Pow(_volume, loudnessExponent);
            if (audioSource && ignoreDistance)
                audioSource.volume = Mathf.Clamp(loudness, minLoudness, maxLoudness);
            // Apply the new loudness straight away instead of waiting for the next frame.
            Update();
        }
    }

    public float MinVolume
    {
        get
        {
            return minLoudness;
        }
        set
        {
            // The minimum is held between 0 and the current maxVolume, so set MaxVolume first when
            // raising both.
            minVolume = Mathf.Clamp(value, 0, maxVolume);
            minLoudness = Mathf.Pow(minVolume, loudnessExponent);
        }
    }
    public float MaxVolume
    {
        get
        {
            return maxLoudness;
        }
        set
        {
            maxVolume = Mathf.Clamp(value, minVolume, 1);
            maxLoudness = Mathf.Pow(maxVolume, loudnessExponent);
        }
    }
    public float RolloffFactor
    {
        get
        {
            return rolloffExponent;
        }
        set
        {
            rolloffFactor = Mathf.Max(value, 0);
            // Each (1/rolloffFactor + 1)-fold increase in distance halves the volume. A factor of
            // 1 gives an exponent of -1, so doubling the distance halves the volume.
            rolloffExponent = Mathf.Log(.5f, (1f / rolloffFactor) + 1);
        }
    }

    public float RolloffThreshold
    {
        set
        {
            rolloffThreshold = Mathf.Max(value, 0);
        }
    }

    void Start()
    {
        //If there is only one AudioSource attached to this game object, automatically set it at the AudioSource we'll use. This saves time when using a single, or multiple audio sources on a single game object.
        if (GetComponents(typeof(AudioSource)).Length < 2 && GetComponents(GetType()).Length < 2)
            audioSource =  audio;

        //If there is no audio listener attached, find one using FindObjectOfType. Obviously fairly inefficient when used at runtime for some reason, but suffices for our purposes.
        if (!audioListener)
        {
           Component tempAudioListener = FindObjectOfType(typeof(AudioListener)) as Component;
            if (tempAudioListener)
                audioListener = tempAudioListener.gameObject.transform;
        }

        //And then get some default values
        thisTransform = transform;

        // Feed the fields through their setters so the derived loudness and rolloff values exist
        // before Update uses them.
        volume = _volume;
        MinVolume = minVolume;
        MaxVolume = maxVolume;
        RolloffFactor = rolloffFactor;

        // Only in play mode inside the editor, so that inspector edits keep being applied.
        if(Application.isEditor  & Application.isPlaying)
        {
            StartCoroutine("RefreshProperties");
        }
    }
    /// <summary>
    /// Re-applies one property per frame, so a full pass takes four frames.
    /// </summary>
    IEnumerator RefreshProperties()
    {
        while (true)
        {
            volume = _volume;
            yield return 0;
            MinVolume = minVolume;
            yield return 0;
            MaxVolume = maxVolume;
            yield return 0;
            RolloffFactor = rolloffFactor;
            yield return 0;
        }
    }
    /// <summary>
    /// Setting volume also calls this directly.
    /// </summary>
    void Update()
    {
        //If the game is playing, and there is an audio source, and we haven't opted to use the default unity distance rolloff, calculate the loudness using attenuation, and likewise calculate the distance if using Audio distance rolloff.
        if (Application.isPlaying && audioSource && audioListener && !ignoreDistance)
        {
                //Get the distance from this transform to the audioListener
                float distance = Vector3.Distance(thisTransform.position, audioListener.position);
                //Get the distance relative to the rolloff threshold
                float thresholdDist = distance / rolloffThreshold;
                //Calculate the appropriate audioSource volume
                float vol = (Mathf.Pow((thresholdDist), (rolloffExponent))) * loudness;
                //and set it
                audioSource.volume = Mathf.Clamp(vol, minLoudness, maxLoudness) * fade;
        }
    }

    public static Audio AddAudio(GameObject g)
    {
        AudioSource source = g.AddComponent<AudioSource>();
        // The new source starts silent until Update sets its volume.
        source.volume = 0;
        return AddAudio(g, source);
    }

    public static Audio AddAudio(GameObject g, AudioSource a)
    {
        Audio audio = g.AddComponent<Audio>();
        audio.audioSource = a;
        return audio;
    }

    internal static Audio AddAudio(GameObject audioSourceLocation, float rolloffThresholdDistance, float rolloffFactor)
    {
        var audio = AddAudio(audioSourceLocation);
        // These set the fields directly. Start later turns them into the rolloff exponent.
        audio.rolloffThreshold = rolloffThresholdDistance;
        audio.rolloffFactor = rolloffFactor;
        return audio;
    }
}
