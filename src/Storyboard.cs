/*
 * Plays a sequence of storyboard panels built from prefabs, stepped through by tap, back and skip
 * input. Load goes straight to the hidden, finished state when Statistics reports any storyboard
 * event for the current map. SetCurrentScene shows a panel before a coroutine closes the previous
 * one. Stepping past the last panel or skipping ends in Finish, which hides the board, hands
 * control to the tutorial after a delay and switches to the map music.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

using DorlaBex.Utils;

public class Storyboard : MonoBehaviour
{
    /// <summary>
    /// This is the same value as the 'no panel shown yet' index set in Load, so -1 means either not
    /// started or finished. CloseScene only runs for indices of 0 and up.
    /// </summary>
    public static int CONT_ENDING_INDEX = -1;

    public List<GameObject> prefabSceneList;

    private int m_currentIdx;

    public int CurrentIdx
    {
        get { return m_currentIdx; }
        private set { m_currentIdx = value; }
    }

    /// <summary>
    /// PreloadScenes fills this in prefabSceneList order, so index i here is the instance of prefab
    /// i.
    /// </summary>
    List<StoryboardScene> scenes = new List<StoryboardScene>();

    public IntEvent onSkipStoryboard = new IntEvent();

    void Start()
    {
        Load();
    }

    public void Load()
    {
        if ( Statistics.GetEventsCount( Statistics.EventOpType.storyboard, -1d, -1d, LevelManager.Instance.CurrentMapId ) > 0 )
        {
            this.CurrentIdx = CONT_ENDING_INDEX;
            this.gameObject.SetActive( false );
        }
        else
        {
            this.PreloadScenes();
            this.CurrentIdx = -1;

            SetCurrentScene(0);

            MainGameObject.Instance.tutorialCamera.gameObject.SetActive( true );
        }
    }

    private void PreloadScenes()
    {
        foreach ( var prefabScene in prefabSceneList )
        {
            var instance = Instantiate( prefabScene, this.transform );

            scenes.Add( instance.GetComponent<StoryboardScene>() );
            instance.SetActive( false );
        }
    }

    public void Finish()
    {
        this.CurrentIdx = CONT_ENDING_INDEX;
        this.gameObject.SetActive( false );

        Statistics.OnEventGeneric(55);

        CallTutorialManager();

        AudioManager.Instance.StartFadeOutMusic(true);
        AudioManager.Instance.SetMusicCategory(
            AudioManager.Instance.audioManagerAsset.musicData.mapCategId.Value,
            true, true, true);
        AudioManager.Instance.Mute(AudioManager.TrackId.ambientMain, false);
    }

    private void CallTutorialManager()
    {
        // Input stays disabled until ResumeTutorial runs TutorialStartDelay seconds later, which
        // resumes the tutorial and re-enables input.
        Gfx2DInputManager.Instance.DisableInput();
        TutorialManager.Instance.CallAfterSeconds(
            TutorialManager.Instance.TutorialStartDelay,
            null, null, new UnityEngine.Events.UnityAction(ResumeTutorial));
    }

    private void ResumeTutorial()
    {
        TutorialManager.Instance.ResumeTutorial();
        Gfx2DInputManager.Instance.EnableInput();
    }

    private void SuspendTutorial()
    {
        TutorialManager.Instance.SuspendTutorial();
    }

    /// <summary>
    /// Init runs before the previous panel is closed, so the new panel is up before the old one is
    /// hidden. The -1 zOffset shift here is undone by the +1 in CloseScene. Any index at or past
    /// the list count ends the storyboard: with 3 prefabs, SetCurrentScene(3) calls Finish.
    /// </summary>
    public void SetCurrentScene(int iImage)
    {
        if( iImage < prefabSceneList.Count )
        {
            scenes[iImage].Init();

            var rect = this.scenes[iImage].GetComponent<Gfx2DRect>();
            rect.zOffset -= 1.0f;
            rect.UpdateZOffset();

            if ( this.CurrentIdx >= 0 )
            {
                StartCoroutine( this.CloseScene( this.CurrentIdx ) );
            }

            this.CurrentIdx = iImage;

            if ( NWPDDNA.Instance )
            {
                NWPDDNA.Instance.SendStoryboardStepEvent( this.CurrentIdx );
            }
        }
        else
        {
            Finish();
        }
    }

    IEnumerator CloseScene( int index )
    {
        var rect = this.scenes[index].GetComponent<Gfx2DRect>();
        rect.zOffset += 1.0f;
        rect.UpdateZOffset();

        if ( this.scenes[index].stop != null )
        {
            this.scenes[index].stop.Invoke();
        }

        yield return new WaitForSeconds( 0.1f );

        this.scenes[index].gameObject.SetActive( false );
    }

    public void OnSkip()
    {
        // This is invoked before Finish resets CurrentIdx, so listeners receive the index of the
        // panel that was skipped.
        onSkipStoryboard.Invoke( CurrentIdx );

        Finish();
    }

    public void OnBack()
    {
        // This also ignores -1, so back input does nothing before the first panel or after Finish.
        if ( this.CurrentIdx <= 0 )
        {
            return;
        }

        this.SetCurrentScene( System.Math.Max( this.CurrentIdx - 1, 0 ) );
    }

    public void OnTap()
    {
        if ( this.CurrentIdx < prefabSceneList.Count - 1 )
        {
            SetCurrentScene( this.CurrentIdx + 1 );
        }
        else
        {
            Finish();
        }
    }
}
