using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Calls events when the Animator on this object (or below it) enters or leaves states: each
/// StateData names a state in data, and gets enterStateEvent when the animator enters it and
/// exitStateEvent when it leaves it.
/// </summary>
public class AnimationCoordinator : MonoBehaviour
{
    [Serializable]
    public class StateData
    {
        public string data;
        public UnityEvent enterStateEvent;
        public UnityEvent exitStateEvent;
    }

    public List<StateData> stateDataList = new List<StateData>();

    private Animator m_animator;
    private int m_stateHash;

    /// <summary>
    /// After the animator's update, so a state change of this frame is seen.
    /// </summary>
    void LateUpdate()
    {
        if (m_animator == null)
        {
            m_animator = GetComponentInChildren<Animator>();
            if (m_animator == null)
            {
                return;
            }
        }

        int stateHash = m_animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
        if (stateHash == m_stateHash)
        {
            return;
        }
        int previousHash = m_stateHash;
        m_stateHash = stateHash;

        foreach (StateData state in stateDataList)
        {
            if (Animator.StringToHash(state.data) == previousHash && state.exitStateEvent != null)
            {
                state.exitStateEvent.Invoke();
            }
        }
        foreach (StateData state in stateDataList)
        {
            if (Animator.StringToHash(state.data) == stateHash && state.enterStateEvent != null)
            {
                state.enterStateEvent.Invoke();
            }
        }
    }
}
