/*
 * Plays music and sound effects from one persistent object. The first instance claims it, and
 * later duplicates destroy themselves. Static methods forward to that instance. Music goes through
 * one looping source, and Update fades its clip changes and stops. Each effect goes to the first
 * idle source in a small pool of one-shot sources. The music and effect volumes are stored in
 * PlayerPrefs and applied to the sources.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Sets how many effects can overlap; when all sources are busy, a new effect is dropped rather
    /// than queued.
    /// </summary>
    private const int NUM_SFX_SOURCES = 5;

    private AudioSource _musicSource;
    private AudioSource[] _soundFXSources;

    [Header("Music Tracks")]
    [SerializeField]
    private AudioClip _menuMusic;
    [SerializeField]
    private AudioClip _dungeonMusic;
    [SerializeField]
    private AudioClip _bossMusic;

    [Header("Audio Clips")]
    [SerializeField]
    private AudioClip _btnClick;
    [SerializeField]
    private AudioClip _cardDraw;
    [SerializeField]
    private AudioClip _cardHighlight;
    [SerializeField]
    private AudioClip _cardUse;
    [SerializeField]
    private AudioClip _clearFloor;
    [SerializeField]
    private AudioClip _gameOverDeath;
    [SerializeField]
    private AudioClip _gameOverWin;
    [SerializeField]
    private AudioClip _hit;
    [SerializeField]
    private AudioClip _smash;
    [SerializeField]
    private AudioClip _itemBuy;
    [SerializeField]
    private AudioClip _move;
    [SerializeField]
    private AudioClip _turnPhaseIn;
    [SerializeField]
    private AudioClip _turnPhaseOut;
    [SerializeField]
    private AudioClip _discard;
    [SerializeField]
    private AudioClip _dungeonPopup;
    [SerializeField]
    private AudioClip _healthRecovery;
    [SerializeField]
    private AudioClip _stairUnlock;
    [SerializeField]
    private AudioClip _gemConvert;
    [SerializeField]
    private AudioClip _gemMultiRoll;
    [SerializeField]
    private AudioClip _evilPurpleOrb;

    /// <summary>
    /// Volume change per second during fades: a track at volume 1.0 fades out in 0.5 seconds and
    /// comes back in over the same time.
    /// </summary>
    private const float MUSIC_FADE_SPEED = 2.0f;

    /// <summary>
    /// Update fades toward _desiredMusicClip unless _shouldStopMusic is set, which takes priority
    /// and fades the music to silence.
    /// </summary>
    private AudioClip       _desiredMusicClip = null;
    private bool            _shouldStopMusic = false;

    /// <summary>
    /// PlayerPrefs keys under which the two volume settings persist between sessions.
    /// </summary>
    private const string MUSIC_VOLUME_KEY = "MUSIC_VOLUME";
    private const string SFX_VOLUME_KEY = "SFX_VOLUME";

    private static AudioManager _instance = null;

    private void Awake()
    {
        // The first instance becomes the singleton and survives scene loads; any later copy
        // destroys its whole GameObject.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);

            _musicSource = gameObject.AddComponent<AudioSource>();
            _musicSource.playOnAwake = false;
            _musicSource.loop = true;

            _soundFXSources = new AudioSource[NUM_SFX_SOURCES];
            for (int i = 0; i < NUM_SFX_SOURCES; i++)
            {
                _soundFXSources[i] = gameObject.AddComponent<AudioSource>();
                _soundFXSources[i].playOnAwake = false;
                _soundFXSources[i].loop = false;
            }


            // _instance is already set at this point, so StopMusic can run; the music stays silent
            // until a Play call clears the stop flag.
            StopMusic();
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // Applies the stored volumes once Awake has created the sources.
        SetMusicVolume(MusicVolume);
        SetSFXVolume(SFXVolume);
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    void Update()
    {
        // The stop fade repeats every frame while the flag is set, holding the volume at zero
        // after Stop.
        if (_shouldStopMusic)
        {
            _musicSource.volume -= Time.deltaTime * MUSIC_FADE_SPEED;
            if (_musicSource.volume <= 0.0f)
            {
                _musicSource.volume = 0.0f;
                _musicSource.Stop();
            }
        }
        else if (_desiredMusicClip != null)
        {
            // For a clip switch, the old clip fades out, then the new one is swapped in and played
            // at about zero volume. On later frames the branch below raises it back to
            // MusicVolume.
            if (_musicSource.clip != _desiredMusicClip)
            {
                _musicSource.volume -= Time.deltaTime * MUSIC_FADE_SPEED;
                if (_musicSource.volume <= 0.0f)
                {
                    _musicSource.clip = _desiredMusicClip;
                    _musicSource.Play();
                }
            }
            else if (_musicSource.volume < MusicVolume)
            {
                _musicSource.volume += Time.deltaTime * MUSIC_FADE_SPEED;
            }
        }
    }

    private void PlayMusic(AudioClip inAudioClip)
    {
        if (inAudioClip == null)
        {
            _shouldStopMusic = true;
            return;
        }

        _shouldStopMusic = false;

        // There are three cases. A different clip already playing is queued for the crossfade in
        // Update. With nothing playing, the clip starts at once at the stored volume. When the
        // same clip is playing, only its stop flag is cleared, so Update fades it back up.
        if (_musicSource.isPlaying && _musicSource.clip != inAudioClip)
        {
            _desiredMusicClip = inAudioClip;
        }
        else if (_musicSource.isPlaying == false)
        {
            _desiredMusicClip = inAudioClip;
            _musicSource.clip = inAudioClip;
            _musicSource.volume = MusicVolume;
            _musicSource.Play();
        }
    }

    /// <summary>
    /// These static calls read _instance directly, so an AudioManager must have run Awake first.
    /// </summary>
    public static void PlayMenuMusic()
    {
        _instance.PlayMusic(_instance._menuMusic);
    }

    public static void PlayDungeonMusic()
    {
        _instance.PlayMusic(_instance._dungeonMusic);
    }
    
    public static void PlayBossMusic()
    {
        _instance.PlayMusic(_instance._bossMusic);
    }

    public static void StopMusic()
    {
        _instance.PlayMusic(null);
    }

    private static void PlaySoundFX(AudioClip inAudioClip)
    {
        if (_instance != null)
        {
            // Picks the first source that is not playing and stops searching.
            for (int i = 0; i < NUM_SFX_SOURCES; i++)
            {
                AudioSource audioSource = _instance._soundFXSources[i];
                if (audioSource.isPlaying == false)
                {
                    audioSource.clip = inAudioClip;
                    audioSource.Play();
                    break;
                }
            }
        }
    }

    public static void PlayBtnClick()
    {
        PlaySoundFX(_instance._btnClick);
    }

    public static void PlayCardDraw()
    {
        PlaySoundFX(_instance._cardDraw);
    }
    
    public static void PlayCardHighlight()
    {
        PlaySoundFX(_instance._cardHighlight);
    }

    public static void PlayCardUse()
    {
        PlaySoundFX(_instance._cardUse);
    }

    public static void PlayClearFloor()
    {
        PlaySoundFX(_instance._clearFloor);
    }

    public static void PlayGameOverDeath()
    {
        PlaySoundFX(_instance._gameOverDeath);
    }

    public static void PlayGameOverWin()
    {
        PlaySoundFX(_instance._gameOverWin);
    }
    
    public static void PlayHit()
    {
        PlaySoundFX(_instance._hit);
    }

    public static void PlaySmash()
    {
        PlaySoundFX(_instance._smash);
    }

    public static void PlayItemBuy()
    {
        PlaySoundFX(_instance._itemBuy);
    }
    
    public static void PlayMove()
    {
        PlaySoundFX(_instance._move);
    }

    public static void PlayTurnPhaseIn()
    {
        PlaySoundFX(_instance._turnPhaseIn);
    }
    
    public static void PlayTurnPhaseOut()
    {
        PlaySoundFX(_instance._turnPhaseOut);
    }
    
    public static void PlayDiscard()
    {
        PlaySoundFX(_instance._discard);
    }

    public static void PlayDungeonPopup()
    {
        PlaySoundFX(_instance._dungeonPopup);
    }

    public static void PlayHealthRecovery()
    {
        PlaySoundFX(_instance._healthRecovery);
    }

    public static void PlayStairUnlock()
    {
        PlaySoundFX(_instance._stairUnlock);
    }

    public static void PlayGemConvert()
    {
        PlaySoundFX(_instance._gemConvert);
    }

    public static void PlayGemMultiRoll()
    {
        PlaySoundFX(_instance._gemMultiRoll);
    }

    public static void PlayEvilPurpleOrb()
    {
        PlaySoundFX(_instance._evilPurpleOrb);
    }

    public static float MusicVolume
    {
        get
        {
            // A missing key is first written as 1.0; the getter then calls itself once and finds
            // the key.
            if(PlayerPrefs.HasKey(MUSIC_VOLUME_KEY))
            {
                return PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY);
            }
            else
            {
                PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, 1.0f);
                return MusicVolume;
            }
        }
        set
        {
            // Saves the value and applies it to the music source at once, even in the middle of a
            // fade.
            PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, value);
            _instance.SetMusicVolume(value);
        }
    }

    public void SetMusicVolume(float inVolume)
    {
        // Sets the live volume directly; the fade-in in Update stops raising it once it reaches
        // MusicVolume.
        _musicSource.volume = inVolume;
    }

    public static float SFXVolume
    {
        get
        {
            if (PlayerPrefs.HasKey(SFX_VOLUME_KEY))
            {
                return PlayerPrefs.GetFloat(SFX_VOLUME_KEY);
            }
            else
            {
                PlayerPrefs.SetFloat(SFX_VOLUME_KEY, 1.0f);
                return SFXVolume;
            }
        }
        set
        {
            PlayerPrefs.SetFloat(SFX_VOLUME_KEY, value);
            _instance.SetSFXVolume(value);
        }
    }

    public void SetSFXVolume(float inVolume)
    {
        // Uses the singleton's sources rather than this object's, so any call sets the volume of
        // the singleton's pool.
        for (int i = 0; i < _instance._soundFXSources.Length; i++)
        {
            _instance._soundFXSources[i].volume = inVolume;
        }
    }
}
