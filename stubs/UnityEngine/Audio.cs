// Stands in for Unity's AudioSource and AudioClip: no sound, only what was set and played.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		[SerializeField]
		private AudioClip audioClip;
		[SerializeField]
		private bool looping;
		[SerializeField]
		private float vol = 1f;
		private bool playing;

		public AudioClip clip
		{
			get { return audioClip; }
			set { audioClip = value; }
		}

		public bool loop
		{
			get { return looping; }
			set { looping = value; }
		}

		public float volume
		{
			get { return vol; }
			set { vol = value; }
		}

		public bool isPlaying
		{
			get { return playing; }
		}

		public void Play()
		{
			playing = audioClip != null;
		}
	}

	public sealed class AudioClip : Object
	{
	}
}
