// Stand-in for the Unity engine: sound clips and sources. Nothing is heard; Play prints a line.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string inName, int inLengthSamples, int inChannels, int inFrequency, bool inStream)
        {
            return new AudioClip { name = inName, length = (float)inLengthSamples / inFrequency };
        }

        public override string ToString()
        {
            return "AudioClip " + name + " " + Mathf.Str(length) + " s";
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }

        private float _volume = 1f;
        private float _playedTime;

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public void Play()
        {
            isPlaying = clip != null;
            _playedTime = 0f;
            Debug.Log("sound: " + (clip != null ? clip.name : "no clip") + " at volume " + Mathf.Str(_volume));
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>
        /// Unity's native AudioSource has no script Update; here the frame loop calls this one, so
        /// a clip counts as finished only as frames are run.
        /// </summary>
        private void Update()
        {
            // A source that doesn't loop stops once its clip's length has passed.
            if (isPlaying && !loop)
            {
                _playedTime += Time.deltaTime;
                if (_playedTime >= clip.length)
                {
                    isPlaying = false;
                }
            }
        }

        public override string ToString()
        {
            return "AudioSource " + (clip != null ? clip.name : "no clip") + " volume " + Mathf.Str(_volume) + (isPlaying ? " playing" : " stopped") + (loop ? " loop" : "");
        }
    }
}
