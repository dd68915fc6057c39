/*
 * Hero variant with a balloon effect: starting activates the object and plays its particles, and
 * stopping halts them.
 */
using UnityEngine;

public class HeroActor_DigDug : HeroActor
{
    public GameObject baloonFx;

    public void StartBaloonFx()
    {
        baloonFx.SetActive(true);
        baloonFx.GetComponent<ParticleSystem>().Play();
    }

    public void StopBaloonFx()
    {
        baloonFx.GetComponent<ParticleSystem>().Stop();
    }
}
