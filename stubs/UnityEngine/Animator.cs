// Stand-in for Unity's Animator and ParticleSystem (Unity engine): they keep the state set on them and animate nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>The state last played.</summary>
        public string currentState { get; private set; }

        public void Play(string stateName) { currentState = stateName; }

        public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }

        internal override string DumpInfo() { return currentState; }
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float lifetime { get; set; }
            public float startLifetime { get; set; }
            public float size { get; set; }
            public Color32 color { get; set; }
            public float rotation { get; set; }
            public float angularVelocity { get; set; }
            public uint randomSeed { get; set; }
        }

        public float startLifetime = 1f;
        public float startSpeed = 1f;
        public float playbackSpeed = 1f;
        public uint randomSeed;
        public bool isPlaying { get; private set; }

        /// <summary>How many particles have been emitted so far.</summary>
        public int emitted { get; private set; }

        public void Emit(int count) { emitted += count; }

        public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) { emitted++; }

        public void Emit(Particle particle) { emitted++; }

        /// <summary>Removes the live particles; none are simulated here, so only the count of emitted ones stays.</summary>
        public void Clear() { }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }
}
