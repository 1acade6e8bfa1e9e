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
		bool playing, looping;
		double startedAt;

		public AudioClip clip { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool loop
		{
			get { return looping; }
			set
			{
				if (!isPlaying) playing = false;
				looping = value;
			}
		}
		public bool isPlaying { get { return playing && clip && isActiveAndEnabled && (looping || Time.unscaledNow - startedAt < clip.length); } }

		public void Play()
		{
			playing = clip;
			startedAt = Time.unscaledNow;
		}
		public void Stop() { playing = false; }
		/// <summary>
		/// PlayOneShot plays nothing here and leaves isPlaying unchanged; Unity plays the clip.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }

		internal override void EngineEnable() { if (playOnAwake && clip) Play(); }
		internal override void EngineDisable() { Stop(); }
	}

}
