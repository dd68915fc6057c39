/*
 * Steps through a list of loading stages, skipping any whose id the settings record as already
 * viewed. Each frame OnUpdate asks the current stage whether it is done. A done stage either hands
 * over at once or, when it asks for a fade, starts a fade to black. The fader's completion
 * callbacks then close that stage, open the next one and fade back in. The index is -1 until Init,
 * and the sequence counts as complete while it is below zero or past the last stage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "LoadingSequenceAsset", menuName = "Loading/LoadingSequenceAsset", order = 0)]
public class LoadingSequenceAsset : ScriptableObject 
{
    public List<LoadingStageAsset> stageList;
    /// <summary>
    /// -1 means not started; a value equal to stageList.Count means finished.
    /// </summary>
    int m_iCurrentStage = -1;

    void OnEnable ()
    {
        m_iCurrentStage = -1;
    }

    public void Init ()
    {
        m_iCurrentStage = 0;
        // Skips stages already viewed: with stages A (viewed) and B, the index ends at 1 and only
        // B is initialised. If every stage is viewed, the index ends at Count and the sequence is
        // complete at once.
        while ( ( m_iCurrentStage < stageList.Count ) && ( MainGameObject.Instance.settingsData.loadigSequencesViewed.Contains(stageList[m_iCurrentStage].id) ) )
        {
            m_iCurrentStage++;
        }
        if ( m_iCurrentStage < stageList.Count )
        {
            stageList[m_iCurrentStage].Init();
        }
    }

	public bool IsFaderActive () { return MainGameObject.Instance.fadeToBlack.gameObject.activeSelf; } 

    public void OnUpdate()
    {
        if ( ( m_iCurrentStage < 0 ) || ( m_iCurrentStage >= stageList.Count ) )
        {
            return;
        }

        // While the fader object is active, no stage is polled, so a stage cannot finish again
        // during its own fade.
        if ( IsFaderActive() )
        {
            return;
        }

        if ( stageList[m_iCurrentStage].OnUpdate() )
        {
            if ( stageList[m_iCurrentStage].useFadeOut )
            {
                // The index is not moved here; OnFadeOutComplete moves it once the screen is
                // black.
                StartFadeOut();
            }
            else
            {
                m_iCurrentStage++;
                while ( ( m_iCurrentStage < stageList.Count ) && ( MainGameObject.Instance.settingsData.loadigSequencesViewed.Contains(stageList[m_iCurrentStage].id) ) )
                {
                    m_iCurrentStage++;
                }
                if ( m_iCurrentStage < stageList.Count )
                {
                    stageList[m_iCurrentStage].Init();
                }
            }
        }
    }

    public void OnFadeInComplete ()
    {
        if ( ( m_iCurrentStage >= 0 ) && ( m_iCurrentStage < stageList.Count ) )
        {
            stageList[m_iCurrentStage].OnFadeInComplete();
        }

        // Hiding the fader and its camera is what lets OnUpdate poll stages again.
        MainGameObject.Instance.fadeToBlack.gameObject.SetActive(false);
        MainGameObject.Instance.fadeToBlackCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs while the screen is black: it closes the current stage, then opens the next one not
    /// viewed yet, then fades back in.
    /// </summary>
    public void OnFadeOutComplete ()
    {
        if ( ( m_iCurrentStage < 0 ) || ( m_iCurrentStage >= stageList.Count ) )
        {
            return ;
        }

        stageList[m_iCurrentStage].OnFadeOutComplete();
        m_iCurrentStage++;
        while ( ( m_iCurrentStage < stageList.Count ) && ( MainGameObject.Instance.settingsData.loadigSequencesViewed.Contains(stageList[m_iCurrentStage].id) ) )
        {
            m_iCurrentStage++;
        }
        if ( m_iCurrentStage < stageList.Count )
        {
            stageList[m_iCurrentStage].Init();
        }

        StartFadeIn ();
    }

    public void StartFadeOut ()
    {
        if ( ( m_iCurrentStage >= 0 ) && ( m_iCurrentStage < stageList.Count ) )
        {
            stageList[m_iCurrentStage].OnStartFadeOut();
        }

        MainGameObject.Instance.fadeToBlack.gameObject.SetActive(true);
        MainGameObject.Instance.fadeToBlackCamera.gameObject.SetActive(true);
        // The fader is given this sequence's OnFadeOutComplete and OnFadeInComplete as its two
        // callbacks, which is how the stage hand-over continues after the fade.
        MainGameObject.Instance.fadeToBlack.StartFadeOut( OnFadeOutComplete, OnFadeInComplete );
    }

    public void StartFadeIn ()
    {
        MainGameObject.Instance.fadeToBlack.StartFadeIn();
    }

    public bool IsComplete ()
    {
        // True before Init (index -1) and after the last stage, e.g. index 3 in a three-stage
        // list.
        return ( ( m_iCurrentStage < 0 ) || ( !( m_iCurrentStage < stageList.Count ) ) );
    }

    public void Signal(int iParam)
    {
        // The guard keeps the index in range before the list is indexed.
        if ( !IsComplete() )
        {
            stageList[m_iCurrentStage].Signal(iParam);
        }
    }
}
