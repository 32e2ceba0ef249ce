// Stand-in for UnityEngine's AudioClip, AudioSource and ParticleSystem: nothing plays; they keep a simulated play state
// so that polling callers (isPlaying, time, IsAlive) see playback start and end.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// No sample data here: a clip lasts one simulated second unless its loader says otherwise.
		public float length { get; internal set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		float startedAt, pausedTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		// Audio follows unscaled time, as in Unity.
		float Elapsed => Time.realtimeSinceStartup - startedAt;
		float Length => clip != null ? clip.length : 0f;

		public bool isPlaying => playing && clip != null && (loop || Elapsed < Length);

		public float time {
			get {
				if (!playing) return pausedTime;
				if (clip == null || Length <= 0f) return 0f;
				return loop ? Elapsed % Length : Mathf.Min(Elapsed, Length);
			}
		}

		public void Play()
		{
			float from = playing ? 0f : pausedTime;
			playing = true;
			pausedTime = 0f;
			startedAt = Time.realtimeSinceStartup - from;
		}
		public void Pause() { if (playing) { pausedTime = time; playing = false; } }
		public void Stop() { playing = false; pausedTime = 0f; }
	}

	// Plays on enable (Unity's playOnAwake) or, failing that, from the first query; alive for Duration of scaled time.
	public class ParticleSystem : Component
	{
		const float Duration = 1f;
		float startedAt = float.NaN;
		bool stopped;

		void OnEnable() => Play();

		bool Running {
			get {
				if (stopped) return false;
				if (float.IsNaN(startedAt)) startedAt = Time.time;
				return Time.time - startedAt < Duration;
			}
		}

		public bool isPlaying => Running;
		public bool isStopped => !Running;
		public bool IsAlive() => Running;
		public bool IsAlive(bool withChildren) => Running;
		public void Play() { stopped = false; startedAt = Time.time; }
		public void Stop() { stopped = true; }
	}
}
