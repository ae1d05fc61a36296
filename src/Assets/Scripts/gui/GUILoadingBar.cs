using UnityEngine;

namespace valvidor.piggy.carrot.gui
{
	/// <summary>
	/// A progress bar whose value moves to the value set over duration seconds.
	/// </summary>
	public class GUILoadingBar : MonoBehaviour
	{
		public float duration = 0.5f;

		float _value;
		float _from;
		float _to;
		float _elapsed;

		public float value
		{
			get { return _value; }
			set
			{
				_from = _value;
				_to = value;
				_elapsed = 0f;
			}
		}

		public void setValueImmediately(float value)
		{
			_value = value;
			_from = value;
			_to = value;
		}

		void Update()
		{
			if (_value != _to)
			{
				_elapsed += Time.deltaTime;
				float t = duration > 0f ? System.Math.Min(1f, _elapsed / duration) : 1f;
				_value = _from + (_to - _from) * t;
			}
		}
	}
}
