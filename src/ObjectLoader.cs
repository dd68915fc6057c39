/*
 * A single scene object that, on Awake, destroys the listed objects and instantiates the listed
 * prefabs. Once given a loading sequence, it drives that sequence from Update and forwards signals
 * to it. The component stays disabled except while a sequence runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectLoader : MonoBehaviour 
{
    public List<GameObject> removeObjectList;
    public List<GameObject> loadObjectList;

    // Values passed to Signal by the objects the loading stages wait for.
    public static class LoadSignal { public const int CharacterManager = 1; }
    static ObjectLoader ms_instance;
    public static ObjectLoader Instance { get { return ( ms_instance ); } }

    LoadingSequenceAsset m_loadingSequence;

    void Awake ()
    {
        // Disabled so Update does nothing until LoadSequence is called.
        enabled = false;
        if ( ms_instance == null )
        {
            ms_instance = this;
            RemoveObjects();
            LoadObjects();
        }
        else
        {
            // A second loader removes only this component and skips both object lists.
            DestroyImmediate(this);
        }
    }

    void RemoveObjects ()
    {
        foreach( var go in removeObjectList )
        {
            Destroy(go);
        }
    }

    void LoadObjects ()
    {
        foreach( var go in loadObjectList )
        {
            Instantiate(go);
        }
    }

    public void LoadSequence (LoadingSequenceAsset loadingSequence)
    {
        enabled = true;
        m_loadingSequence = loadingSequence;
        m_loadingSequence.Init();
    }

    void Update ()
    {
        if ( ( m_loadingSequence == null ) || ( m_loadingSequence.IsComplete() ) )
        {
            // A finished or missing sequence is dropped, and Update stops until the next
            // LoadSequence.
            enabled = false;
            m_loadingSequence = null;
        }
        else
        {
            m_loadingSequence.OnUpdate();
        }
    }

    public void Signal (int iParam)
    {
        if ( ( m_loadingSequence != null ) && ( !m_loadingSequence.IsComplete() ) )
        {
            m_loadingSequence.Signal(iParam);
        }
    }
}
