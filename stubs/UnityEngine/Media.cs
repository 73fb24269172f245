// Stand-in for the Unity engine's animation and audio: AnimationClip with its events, Animation,
// Animator (plays a clip by state name on unscaled time and sends each event's message),
// AudioClip and AudioSource (state only; nothing is heard). Not the engine itself.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool Play() => clip != null;
    }

    public class Animator : Behaviour
    {
        /// <summary>The clips of this Animator's states, named as the states (set by the host).</summary>
        public List<AnimationClip> clips = new List<AnimationClip>();
        AnimationClip current;
        float t;

        public void Play(string stateName)
        {
            current = clips.First(c => c.name == stateName);
            t = -1f;
        }

        internal void Tick(float dt)
        {
            if (current == null || !enabled) return;
            AnimationClip clip = current;
            float from = t;
            t = from < 0f ? 0f : t + dt;
            foreach (AnimationEvent e in clip.events.Where(e => e.time > from && e.time <= t || from < 0f && e.time <= 0f))
                foreach (MonoBehaviour mb in gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (current == clip) mb.Call(e.functionName);
            if (current == clip && t >= clip.length) current = null;
        }
    }

    public class AudioClip : Object
    {
        public float length = 0.5f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute, loop;
        float left;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            isPaused = false;
            left = clip?.length ?? 0f;
            if (isPlaying && !mute) EngineHost.Played.Add(name + " " + clip.name);
        }
        public void Pause() { isPaused = isPlaying; isPlaying = false; }
        public void UnPause() { isPlaying = isPaused; isPaused = false; }
        public void Stop() { isPlaying = isPaused = false; }

        // Sounds play on unscaled time; a clip that does not loop ends after its length.
        internal void Tick(float dt)
        {
            if (isPlaying && !loop && (left -= dt) <= 0f) isPlaying = false;
        }
    }
}
