// Stands in for the UnityMainThreadDispatcher helper: work queued from any thread runs in Update of the next frame, on the frame driver's thread.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    static UnityMainThreadDispatcher ms_instance;
    static readonly object s_lock = new object();
    readonly Queue<Action> m_queue = new Queue<Action>();

    /// <summary>The dispatcher; makes its GameObject (kept across scene loads) on first use.</summary>
    public static UnityMainThreadDispatcher Instance
    {
        get
        {
            lock (s_lock)
            {
                if (!ms_instance)
                {
                    ms_instance = FindObjectOfType<UnityMainThreadDispatcher>();
                    if (!ms_instance)
                        ms_instance = new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
                }
                return ms_instance;
            }
        }
    }

    void Awake()
    {
        if (!ms_instance)
            ms_instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (ms_instance == this)
            ms_instance = null;
    }

    void Update()
    {
        while (true)
        {
            Action action;
            lock (m_queue)
            {
                if (m_queue.Count == 0)
                    return;
                action = m_queue.Dequeue();
            }
            action();
        }
    }

    /// <summary>Starts the coroutine on this object in the next frame's Update.</summary>
    public void Enqueue(IEnumerator action)
    {
        Enqueue(() => StartCoroutine(action));
    }

    /// <summary>Runs the action in the next frame's Update.</summary>
    public void Enqueue(Action action)
    {
        lock (m_queue)
            m_queue.Enqueue(action);
    }
}
