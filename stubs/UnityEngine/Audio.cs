// Stands in for Unity's audio: no device; a playing source is busy for its clip's length, a looping one until Stop.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	public class AudioSource : Behaviour
	{
		bool playing, looping, paused;
		double startedAt, pausedAt;

		public AudioClip clip { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool mute { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop
		{
			get { return looping; }
			set
			{
				if (!isPlaying) playing = false;
				looping = value;
			}
		}
		public bool isPlaying { get { return playing && !paused && clip && isActiveAndEnabled && (looping || Time.unscaledNow - startedAt < clip.length); } }
		public float time { get { return isPlaying ? (float)(Time.unscaledNow - startedAt) % clip.length : 0; } }

		public void Play()
		{
			playing = clip;
			paused = false;
			startedAt = Time.unscaledNow;
		}
		public void Stop() { playing = paused = false; }
		public void Pause()
		{
			if (!isPlaying) return;
			paused = true;
			pausedAt = Time.unscaledNow;
		}
		public void UnPause()
		{
			if (!paused) return;
			paused = false;
			startedAt += Time.unscaledNow - pausedAt;
		}
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }

		internal override void EngineEnable() { if (playOnAwake && clip) Play(); }
		internal override void EngineDisable() { Stop(); }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
	}
}
