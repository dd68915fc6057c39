/*
 * Hero variant with a shooting particle effect and a bugs object: playing activates and plays the
 * effect, stopping halts its particles, and the bugs are shown or hidden.
 */
using UnityEngine;

public class HeroActor_Galaga : HeroActor
{
    // Shoot
    public GameObject shootFx;
    
    public GameObject bugs;

    public void PlayShootFx()
    {
        shootFx.SetActive(true);
        shootFx.GetComponent<ParticleSystem>().Play();
    }

    public void StopShootFx()
    {
        // Only the particles are stopped; the object stays active.
        shootFx.GetComponent<ParticleSystem>().Stop();
    }

    public void SpawnBugs()
    {
        bugs.SetActive(true);
    }

    public void DespawnBugs()
    {
        bugs.SetActive(false);
    }
}
