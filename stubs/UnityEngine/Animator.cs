// Stand-in for UnityEngine.Animator (no engine here, no clips): the current state name (Play) and its normalized time, stored triggers and bools, and the parameters seen so far.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9,
	}

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
	}

	public struct AnimatorStateInfo
	{
		readonly string _state;

		internal AnimatorStateInfo(string state, float normalizedTime) { _state = state; this.normalizedTime = normalizedTime; }

		// States have no clips here: each lasts one second, as an empty state does in Unity.
		public float normalizedTime { get; }

		// "State" or "Base Layer.State"
		public bool IsName(string name) { return !string.IsNullOrEmpty(_state) && (name == _state || name == "Base Layer." + _state); }
	}

	public class Animator : Behaviour
	{
		string _state = "";
		float _stateStart;
		readonly List<AnimatorControllerParameter> _parameters = new List<AnimatorControllerParameter>();
		readonly Dictionary<string, bool> _values = new Dictionary<string, bool>();

		public void Play(string stateName) { Play(stateName, -1); }
		public void Play(string stateName, int layer) { _state = stateName ?? ""; _stateStart = Time.time; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(_state, Time.time - _stateStart); }

		public void SetTrigger(string name) { set(name, true, AnimatorControllerParameterType.Trigger); }
		public void ResetTrigger(string name) { set(name, false, AnimatorControllerParameterType.Trigger); }
		public void SetBool(string name, bool value) { set(name, value, AnimatorControllerParameterType.Bool); }
		public bool GetBool(string name) { return _values.TryGetValue(name, out var v) && v; }

		public AnimatorControllerParameter[] parameters { get { return _parameters.ToArray(); } }

		void set(string name, bool value, AnimatorControllerParameterType type)
		{
			if (!_values.ContainsKey(name)) _parameters.Add(new AnimatorControllerParameter { name = name, type = type });
			_values[name] = value;
		}
	}
}
