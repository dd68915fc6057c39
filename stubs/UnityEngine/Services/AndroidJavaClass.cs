// Stands in for UnityEngine.AndroidJavaObject / AndroidJavaClass: there is no Java VM, so calls are only recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Stand-in only: one recorded Java call.</summary>
        public class Call
        {
            public string className;
            public string methodName;
            public object[] args;
        }

        /// <summary>Stand-in only: every call made, in order, so the host and tests can see what the game asked of the device.</summary>
        public static readonly List<Call> calls = new List<Call>();

        readonly string m_className;

        protected AndroidJavaObject(string className) { m_className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            calls.Add(new Call { className = m_className, methodName = methodName, args = args ?? new object[0] });
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
