/*
 * A serializable music entry holding a clip, a use flag and a probability; Unity never saves its
 * id.
 */
using UnityEngine;

[System.Serializable]
public class MusicClip
{
    public AudioClip clip;
    public bool use;
    public float probability;

    [System.NonSerialized]
    public int id;

    public MusicClip()
    {
    }
}
