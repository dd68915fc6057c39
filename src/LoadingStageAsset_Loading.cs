/*
 * Shows the loading screen and waits for a signal before finishing. Loading and the loading music
 * begin only after the fade-in completes, and the music fades out when the fade-out starts. Once
 * the screen is black, the loading screen closes and the game cameras and menus turn on. The
 * tutorial manager is then initialised with a callback that picks the tutorial, music and ambient
 * sound for the current storyboard step.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "LoadingStageAsset_Loading", menuName = "Loading/LoadingStageAsset_Loading", order = 2)]
public class LoadingStageAsset_Loading : LoadingStageAsset 
{
    /// <summary>
    /// Set by any Signal and reset by Init; OnUpdate reports it, so the stage ends on the first
    /// update after a signal.
    /// </summary>
    bool m_bDone;
    public override void Init()
    {
        base.Init ();
        MainGameObject.Instance.InitLoadingScreen();
        m_bDone = false;
    }

    public override bool OnUpdate()
    {
        return m_bDone;
    }

    public override void OnFadeInComplete()
    {
        MainGameObject.Instance.StartLoading();
        AudioManager.Instance.SetMusicCategory(AudioManager.Instance.audioManagerAsset.musicData.loadingCategId.Value, true, false, false);
    }

    public override void OnStartFadeOut() 
    {
        AudioManager.Instance.StartFadeOutMusic(true);
    }

    public override void OnFadeOutComplete()
    {
        MainGameObject.Instance.loadingScreen.Close();
        MainGameObject.Instance.loadingScreenCamera.gameObject.SetActive(false);
        MainGameObject.Instance.gameplayCamera.gameObject.SetActive(true);
        MainGameObject.Instance.messageBoxCamera.gameObject.SetActive(true);
        MainGameObject.Instance.tutorialCamera.gameObject.SetActive(true);
        MainGameObject.Instance.uiCamera.gameObject.SetActive(true);
        MainGameObject.Instance.hudObject.contentList.DisposeExtraItems();
        MainGameObject.Instance.hudObject.UpdateBuildingsNotification();
        MainGameObject.Instance.buildingMenuObject.gameObject.SetActive(true);
        GameplayManager.Instance.tutorialManager.Init( CheckTutorialStart );
    }

    void CheckTutorialStart ()
    {
        TutorialManager.Instance.StartTutorial();
        // At the continue-ending step, the tutorial cameras turn on and a resume is scheduled
        // through CallAfterSeconds with a one-second delay and the input handlers. Map music then
        // plays with ambient unmuted; at any other step, storyboard music plays with ambient
        // muted.
        if ( MainGameObject.Instance.storyboard.CurrentIdx == Storyboard.CONT_ENDING_INDEX )
        {
            MainGameObject.Instance.EnableTutorialCameras(true);
            TutorialManager.Instance.CallAfterSeconds( 1.0f, TutorialManager.Instance.DisableInput, TutorialManager.Instance.EnableInput, TutorialManager.Instance.ResumeTutorial );
            AudioManager.Instance.SetMusicCategory(AudioManager.Instance.audioManagerAsset.musicData.mapCategId.Value, false, false, false);
            AudioManager.Instance.Mute(AudioManager.TrackId.ambientMain, false);
        }
        else
        {
            AudioManager.Instance.SetMusicCategory(AudioManager.Instance.audioManagerAsset.musicData.storyboardCategId.Value, false, false, false);
            AudioManager.Instance.Mute(AudioManager.TrackId.ambientMain, true);
        }
        AudioManager.Instance.ambientEnabled = true;
    }

    public override void Signal(int iParam)
    {
        base.Signal(iParam);
        // Any parameter value finishes the stage; the value itself is not checked.
        m_bDone = true;
    }
}
