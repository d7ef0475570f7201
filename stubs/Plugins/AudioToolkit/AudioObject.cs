// Stand-in for Audio Toolkit's AudioObject: one playing audio event, with its fade-in; nothing sounds.
using UnityEngine;

public class AudioObject
{
    public readonly string audioID;
    float fadeStart, fadeTime;

    internal AudioObject(string audioID)
    {
        this.audioID = audioID;
    }

    public void FadeIn(float fadeInTime)
    {
        fadeStart = Time.time;
        fadeTime = fadeInTime;
    }

    // 0..1 while fading in, then 1.
    public float volume
    {
        get { return fadeTime <= 0f ? 1f : Mathf.Clamp01((Time.time - fadeStart) / fadeTime); }
    }
}
