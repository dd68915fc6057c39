using System.Collections;
using UnityEngine;

/// <summary>
/// A firework launched over a finished building. It plays its particle systems and goes back to
/// BuildingManager's pool once its lifetime is over.
/// </summary>
public class Firework : MonoBehaviour
{
    public float lifeTime = 2.0f;

    public void OnSpawn()
    {
        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
        {
            particles.Play();
        }
        StartCoroutine(DisposeCO());
    }

    private IEnumerator DisposeCO()
    {
        yield return new WaitForSeconds(lifeTime);
        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
        {
            particles.Stop();
        }
        if (BuildingManager.Instance != null)
        {
            BuildingManager.Instance.DisposeFirework(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
