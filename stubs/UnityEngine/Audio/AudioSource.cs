// Stand-in for Unity's AudioSource (UnityEngine): Play/PlayOneShot print the clip's name and count as playing for the clip's length of game time.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        bool playing;
        float startTime;     // Time.time when the clip started, less the start position
        float oneShotEnd;    // Time.time when the last one-shot ends
        float position;      // playback position while stopped

        /// <summary>Playback position in seconds of the clip.</summary>
        public float time
        {
            get
            {
                if (!isPlayingClip) return position;
                float t = Time.time - startTime;
                return loop && clip.length > 0 ? t % clip.length : t;
            }
            set
            {
                position = value;
                if (isPlayingClip) startTime = Time.time - value;
            }
        }

        bool isPlayingClip
        {
            get { return playing && clip != null && (loop || Time.time < startTime + clip.length); }
        }

        public bool isPlaying
        {
            get { return isPlayingClip || Time.time < oneShotEnd; }
        }

        public void Play()
        {
            if (clip == null) return;
            float from = isPlayingClip ? 0f : position;
            playing = true;
            startTime = Time.time - from;
            position = 0f;
            Engine.Print("♪ " + clip.name);
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
            Engine.Print("♪ " + clip.name);
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
            oneShotEnd = 0f;
        }
    }
}
