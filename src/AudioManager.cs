/*
 * Plays background music and one-shot sound effects in answer to game signals, and keeps the music
 * on/off choice in step with IOManager. Awake loads the saved preference and subscribes the
 * handlers. Start applies the preference through updateAudio, which every toggle also calls, so
 * the preference is written back each time music starts or stops. Effects go through the SoundKit
 * singleton.
 */
using UnityEngine;
using Prime31.ZestKit;

public class AudioManager : MonoBehaviour
{
    private static AudioManager instance;
    public static AudioManager Instance
    {
        get
        {
            if (instance == null) { instance = FindObjectOfType<AudioManager>(); }

            return instance;
        }
    }

    public AudioClip bgMusic;
    public AudioClip sfxTilesAllTransitionIn;
    public AudioClip sfxTilesAllTransitionOut;
    public AudioClip sfxTilesPieceRaise;
    public AudioClip sfxTilesPieceLower;
    public AudioClip sfxTilesPieceInterlocked;
    public AudioClip sfxStarEmit;
    public AudioClip sfxPuzzleComplete;
    public AudioClip sfxPuzzlePackComplete;

    /// <summary>
    /// Tells whether background music should play. It is loaded in Awake and flipped by
    /// OnToggleAudio.
    /// </summary>
    private bool isPlaying;

    public void Awake()
    {
        isPlaying = IOManager.Instance.GetAudioPreference();

        // Signal Listeners
        Signals.OnToggleAudio += OnToggleAudio;

        Signals.OnTilesTransitionIn += OnTilesTransitionIn;
        Signals.OnTilesTransitionOut += OnTilesTransitionOut;

        Signals.OnTilePieceRaised += OnTilePieceRaised;
        Signals.OnTilePieceLowered += OnTilePieceLowered;
        Signals.OnTilePieceInterlocked += OnTilePieceInterlocked;
        Signals.OnTilePieceLockedParticleEmission += OnTilePieceLockedParticleEmission;

        Signals.OnLevelComplete += OnLevelComplete;

        Signals.OnWorldComplete += OnWorldComplete;

    }

    public void Start()
    {
        updateAudio();
    }

    public bool getIsPlaying()
    {
        return isPlaying;
    }

    /// <summary>
    /// Either starts the looping background music at full volume or stops it, skipping the stop
    /// when no background sound exists yet. Then it saves the current flag.
    /// </summary>
    private void updateAudio()
    {
        if (isPlaying)
        {
            SoundKit.instance.playBackgroundMusic(bgMusic, 1f, true);
        }
        else
        {
            if (SoundKit.instance.backgroundSound != null)
            {
                SoundKit.instance.backgroundSound.stop();
			}
        }

        IOManager.Instance.SetAudioPreference(isPlaying);

    }

    public void OnToggleAudio()
    {
        isPlaying = !isPlaying;

        updateAudio();
    }

    private void OnTilesTransitionIn()
    {
        SoundKit.instance.playSound(sfxTilesAllTransitionIn);
    }

    private void OnTilesTransitionOut()
    {
        SoundKit.instance.playSound(sfxTilesAllTransitionOut);
    }

    private void OnTilePieceRaised()
    {
        SoundKit.instance.playSound(sfxTilesPieceRaise);
    }

    private void OnTilePieceLowered()
    {
        SoundKit.instance.playSound(sfxTilesPieceLower);
    }

    private void OnTilePieceInterlocked()
    {
        SoundKit.instance.playSound(sfxTilesPieceInterlocked);
    }

    /// <summary>
    /// Schedules emitCount star sounds 0.12 apart, starting at 0.05, so the delays are 0.05, 0.17,
    /// 0.29 and so on. All callbacks share the captured pitch variable and raise it before playing,
    /// so in firing order they sound at 1.025, 1.05, 1.075. A count of zero or less schedules
    /// nothing.
    /// </summary>
    private void OnTilePieceLockedParticleEmission(int emitCount)
    {
        float startDelay = 0.05f;

        float pitch = 1f;

        for (int i = 0; i < emitCount; i++)
        {
            ActionTask.afterDelay(startDelay, this, (ActionTask task) => {

                pitch += 0.025f;

                SoundKit.instance.playPitchedSound(sfxStarEmit, pitch);

            });

            startDelay += 0.12f;

        }

    }

    private void OnLevelComplete()
    {
        SoundKit.instance.playSound(sfxPuzzleComplete);
    }

    private void OnWorldComplete()
    {
        SoundKit.instance.playSound(sfxPuzzlePackComplete);
    }

}
