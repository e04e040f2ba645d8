// Stand-in for Unity's audio types (Unity engine): they keep what is played and the volume, and make no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get { return 1f; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;

        /// <summary>The clip last started, for tests and dumps.</summary>
        public AudioClip lastPlayed { get; private set; }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            lastPlayed = clip;
        }

        public void PlayOneShot(AudioClip shot) { lastPlayed = shot; }

        public void PlayOneShot(AudioClip shot, float volumeScale) { lastPlayed = shot; }

        public void Stop() { isPlaying = false; }

        public void Pause() { isPlaying = false; }

        internal override string DumpInfo() { return isPlaying && clip != null ? "playing " + clip.name : null; }
    }
}
