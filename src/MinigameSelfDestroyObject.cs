/*
 * Destroys its own object when it is disabled or when Destroy is called.
 */
using UnityEngine;

public class MinigameSelfDestroyObject : MonoBehaviour
{
    private void OnDisable()
    {
        Destroy(gameObject);
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }
}
