// Stand-in for UnityEngine's AudioSource and AudioClip: sound settings are kept, nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		bool m_bPlaying;

		public AudioClip clip;
		public float volume = 1f;

		/// <summary>Playing from Play until Stop or Pause (a clip here has no end).</summary>
		public bool isPlaying { get { return m_bPlaying && clip != null; } }

		public void Play() { m_bPlaying = true; }
		public void Stop() { m_bPlaying = false; }
		public void Pause() { m_bPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}
}
