// Stand-in for the SoundKit audio library (a device: a plain stand-in). Nothing is heard; each
// play or stop prints the clip's name, and the pitch where one is given.
using UnityEngine;

public class SoundKit
{
    public static SoundKit instance { get; internal set; } = new SoundKit();

    public SKSound backgroundSound { get; private set; }

    public SKSound playBackgroundMusic(AudioClip audioClip, float volume, bool loop)
    {
        Debug.Log("Sound: music " + audioClip.name);
        return backgroundSound = new SKSound(audioClip);
    }

    public SKSound playSound(AudioClip audioClip)
    {
        Debug.Log("Sound: " + audioClip.name);
        return new SKSound(audioClip);
    }

    public SKSound playPitchedSound(AudioClip audioClip, float pitch)
    {
        Debug.Log("Sound: " + audioClip.name + " pitch " + pitch.ToString("0.###"));
        return new SKSound(audioClip);
    }

    public class SKSound
    {
        readonly AudioClip clip;
        internal SKSound(AudioClip clip) { this.clip = clip; }
        public void stop() => Debug.Log("Sound: stop " + clip.name);
    }
}
