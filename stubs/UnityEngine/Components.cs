// Stand-in for UnityEngine's AudioSource and CanvasGroup (no engine here, nothing sounds or draws): the values the game sets.
namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		float _volume = 1f;
		public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
	}

	public sealed class CanvasGroup : Behaviour
	{
		float _alpha = 1f;
		public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }
	}
}
