// Stand-in for the Unity engine's animation, particle, sound and canvas-group components: a plain C# replacement so the game's scripts run outside the engine (they only keep their state).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }
        public void StopPlayback() { }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        [SerializeField] internal int maxParticles = 1000;

        /// <summary>True while played and the object is active in hierarchy.</summary>
        public bool isPlaying { get { return playing && gameObject != null && gameObject.activeInHierarchy; } }
        public void Play() { playing = true; }

        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public int maxParticles { get { return system.maxParticles; } set { system.maxParticles = value; } }
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public AudioClip clip;

        /// <summary>Plays nothing: the clips are silent placeholders.</summary>
        public void Play()
        {
        }
    }

    public class CanvasGroup : Component
    {
        public bool blocksRaycasts = true;
    }
}
