// Stand-in for the Unity engine (not Unity itself): sound as state with time. Nothing is heard;
// a source plays its clip for the clip's length on the engine's clock.
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear }

	public class AudioClip : Object
	{
		public int samples, channels, frequency;
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name; clip.samples = lengthSamples; clip.channels = channels; clip.frequency = frequency;
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1, minDistance = 1, maxDistance = 500, spread;
		public AudioRolloffMode rolloffMode;
		bool playing;
		double started;

		public bool isPlaying
		{
			get { return playing && clip != null && isActiveAndEnabled && (loop || Time.now - started < clip.length - 1e-6); }
		}
		public void Play()
		{
			if (clip == null) return;
			playing = true;
			started = Time.now;
		}
		public void Stop() { playing = false; }
		internal override void OnActivation(bool active)
		{
			if (active && playOnAwake) Play();
			if (!active) playing = false;
		}
	}
}
