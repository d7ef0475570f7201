// Stand-in for Audio Toolkit's AudioController: tracks which audio events play and the category volumes; nothing sounds.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    static readonly Dictionary<string, AudioObject> playing = new Dictionary<string, AudioObject>();
    static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

    public static AudioObject Play(string audioID)
    {
        AudioObject obj = new AudioObject(audioID);
        // Nothing ever finishes on its own: IsPlaying stays true until Stop, unlike real playback
        // that ends.
        playing[audioID] = obj;
        return obj;
    }

    public static bool Stop(string audioID)
    {
        return playing.Remove(audioID);
    }

    public static bool IsPlaying(string audioID)
    {
        return playing.ContainsKey(audioID);
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        categoryVolumes[name] = volume;
    }

    public static float GetCategoryVolume(string name)
    {
        float v;
        return categoryVolumes.TryGetValue(name, out v) ? v : 1f;
    }
}
