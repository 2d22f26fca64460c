// Stand-in for Unity's ParticleSystem (UnityEngine): holds whether it plays and its simulation speed (nothing is drawn).
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        /// <summary>A handle on the system's main settings: writes through a copy reach the system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }

            public float simulationSpeed
            {
                get { return system.simulationSpeed; }
                set { system.simulationSpeed = value; }
            }
        }

        float simulationSpeed = 1f;
        bool playing;

        public MainModule main { get { return new MainModule(this); } }

        public bool isPlaying { get { return playing; } }

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Systems(withChildren)) ps.playing = true;
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Systems(withChildren)) ps.playing = false;
        }

        /// <summary>No particles are simulated, so there are none to clear.</summary>
        public void Clear(bool withChildren = true) { }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
