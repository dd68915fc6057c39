using UnityEngine;
using UnityEngine.Events;

namespace DorlaBex.Utils
{
    // UnityEvents with one argument, as fields that the inspector can fill.
    [System.Serializable]
    public class StringEvent : UnityEvent<string> {}

    [System.Serializable]
    public class IntEvent : UnityEvent<int> {}

    [System.Serializable]
    public class BoolEvent : UnityEvent<bool> {}

    [System.Serializable]
    public class Vector3Event : UnityEvent<Vector3> {}
}
