/*
 * Base loading stage: every hook does nothing, and OnUpdate reports done at once, so a plain stage
 * ends on its first update.
 */
using UnityEngine;

public class LoadingStageAsset : ScriptableObject 
{
    public bool useFadeOut = false;
    public string id;

    public virtual void Init ()
    {

    }

    public virtual bool OnUpdate ()
    {
        return true;
    }

    public virtual void OnFadeInComplete ()
    {
    }

    public virtual void OnFadeOutComplete ()
    {
    }

    public virtual void OnStartFadeOut ()
    {
    }

    public virtual void Signal(int iParam)
    {
    }
}
