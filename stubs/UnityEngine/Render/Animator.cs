// Stand-in for UnityEngine.Animator, AnimatorStateInfo, AnimatorCullingMode, RuntimeAnimatorController and StateMachineBehaviour:
// the animator keeps its parameters and runs its controller's states and transitions, calling the states' behaviours; no pose is
// animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

	public struct AnimatorStateInfo
	{
		readonly int m_Hash;

		internal AnimatorStateInfo(string state) { m_Hash = Animator.StringToHash(state); }

		public int shortNameHash { get { return m_Hash; } }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	// The state machine an Animator runs. Unity builds it in the editor; in the stand-in the host adds the states (with their
	// behaviours) and transitions in code. The first state added is the default one.
	public class RuntimeAnimatorController : Object
	{
		[Serializable]
		public class State
		{
			public string name;
			public float length;
			public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		}

		// From a state (null: any state) to another when its trigger is set, or, without a trigger, once the state has played
		// its length.
		[Serializable]
		public class Transition
		{
			public string from;
			public string to;
			public string trigger;
		}

		public string defaultState;
		public List<State> states = new List<State>();
		public List<Transition> transitions = new List<Transition>();

		public State AddState(string name, float length = 0f, params StateMachineBehaviour[] behaviours)
		{
			State s = new State { name = name, length = length, behaviours = new List<StateMachineBehaviour>(behaviours) };
			states.Add(s);
			if (defaultState == null) defaultState = name;
			return s;
		}

		public void AddTransition(string from, string trigger, string to) { transitions.Add(new Transition { from = from, to = to, trigger = trigger }); }

		internal State Find(string name) { return states.Find(s => s.name == name); }
	}

	public class Animator : Behaviour
	{
		[SerializeField] RuntimeAnimatorController m_Controller;
		// Runtime state, not copied by Instantiate (as in Unity).
		[NonSerialized] readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		[NonSerialized] readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		[NonSerialized] readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		[NonSerialized] readonly HashSet<string> m_Triggers = new HashSet<string>();
		// This animator's own copies of the state behaviours (Unity instantiates them per animator).
		[NonSerialized] readonly Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]> m_Behaviours = new Dictionary<RuntimeAnimatorController.State, StateMachineBehaviour[]>();
		[NonSerialized] RuntimeAnimatorController.State m_State;
		[NonSerialized] string m_Pending;
		[NonSerialized] float m_Time;

		public AnimatorCullingMode cullingMode { get; set; }
		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set { m_Controller = value; m_State = null; m_Behaviours.Clear(); }
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public void SetInteger(string name, int value) { m_Ints[name] = value; }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		// A trigger stays set until a transition consumes it or it is reset.
		public void SetTrigger(string name) { m_Triggers.Add(name); }
		public void ResetTrigger(string name) { m_Triggers.Remove(name); }

		// Clears parameters and state; the default state is entered again at the next update.
		public void Rebind()
		{
			m_Floats.Clear(); m_Ints.Clear(); m_Bools.Clear(); m_Triggers.Clear();
			m_State = null; m_Pending = null; m_Time = 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return m_State == null ? default(AnimatorStateInfo) : new AnimatorStateInfo(m_State.name);
		}

		// Deterministic 32-bit hash of a state or parameter name.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name ?? "") h = (h ^ c) * 16777619;
			return (int)h;
		}

		// Unity resets the state machine of a disabled animator.
		void OnDisable() { m_State = null; }

		void Update()
		{
			if (m_Controller == null) return;
			if (m_State == null || m_Pending != null)
			{
				string next = m_Pending ?? m_Controller.defaultState;
				m_Pending = null;
				RuntimeAnimatorController.State s = m_Controller.Find(next);
				if (s != null) Switch(s);
				else if (next != null) Debug.LogWarning("Animator.GotoState: State could not be found: " + next);
				return;
			}
			m_Time += Time.deltaTime * speed;
			foreach (StateMachineBehaviour b in Behaviours(m_State))
				b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
			foreach (RuntimeAnimatorController.Transition t in m_Controller.transitions)
			{
				if (t.from != null && t.from != m_State.name) continue;
				bool go = string.IsNullOrEmpty(t.trigger) ? m_State.length > 0f && m_Time >= m_State.length : m_Triggers.Remove(t.trigger);
				if (go) { Switch(m_Controller.Find(t.to)); return; }
			}
		}

		// Exit behaviours of the old state run before the enter behaviours of the new one.
		void Switch(RuntimeAnimatorController.State next)
		{
			if (m_State != null)
				foreach (StateMachineBehaviour b in Behaviours(m_State))
					b.OnStateExit(this, GetCurrentAnimatorStateInfo(0), 0);
			m_State = next;
			m_Time = 0f;
			if (next != null)
				foreach (StateMachineBehaviour b in Behaviours(next))
					b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
		}

		StateMachineBehaviour[] Behaviours(RuntimeAnimatorController.State state)
		{
			StateMachineBehaviour[] list;
			if (!m_Behaviours.TryGetValue(state, out list))
			{
				list = state.behaviours.ConvertAll(b => Object.Instantiate(b)).ToArray();
				m_Behaviours[state] = list;
			}
			return list;
		}
	}
}
