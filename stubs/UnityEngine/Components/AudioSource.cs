// Stand-in for Unity's UnityEngine.AudioSource: keeps its clip and play state, sounds nothing.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool _playing;
        private bool _paused;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;

        /// <summary>True from Play until Stop or Pause (the clip never ends by itself).</summary>
        public bool isPlaying { get { return _playing; } }

        public void Play() { _playing = clip != null; _paused = false; }
        public void Stop() { _playing = false; _paused = false; }
        public void Pause() { _paused = _playing; _playing = false; }
        public void UnPause() { if (_paused) _playing = true; _paused = false; }

        /// <summary>A one-shot sound overlaps the clip and leaves isPlaying as it is.</summary>
        public void PlayOneShot(AudioClip oneShot) { }
    }
}
