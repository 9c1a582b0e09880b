// Stand-in for the Unity engine's AudioSource and AudioClip: there is no sound device. A source keeps
// its settings and, stand-in-only, the names of the clips it was asked to play (`played`, in order).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public List<string> played = new List<string>();

        public void Play()
        {
            if (clip != null)
            {
                played.Add(clip.name);
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            played.Add(clip.name);
        }
    }
}
