/*
 * Base tap-handling component whose OnTap does nothing unless overridden.
 */
using UnityEngine;

public class InputHandler : MonoBehaviour
{
    public virtual void OnTap()
    {
    }
}
