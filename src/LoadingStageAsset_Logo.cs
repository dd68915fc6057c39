/*
 * Shows the game logo for at least displayTime seconds and until the SQLite database is no longer
 * busy, routing database log messages to the main game object meanwhile. A loading sound plays
 * when the stage opens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "LoadingStageAsset_Logo", menuName = "Loading/LoadingStageAsset_Logo", order = 1)]
public class LoadingStageAsset_Logo : LoadingStageAsset 
{
    public float displayTime;
    private float startTime;

    public override void Init()
    {
        base.Init();

        startTime = Time.time;
        MainGameObject.Instance.gameLogo.Open();
        SqliteDatabase.logDelegate = MainGameObject.Instance.Log;
        SqliteDatabase db = new SqliteDatabase(SerializationManager.databaseFileName);
        // If the database is busy at start, its busy processing runs as a coroutine on the main
        // game object.
        if ( db.IsBusy() )
        {
            MainGameObject.Instance.StartCoroutine(db.ProcessBusy());
        }
        AudioManager.Instance.OnEvent(AudioManager.Instance.audioManagerAsset.sfxData.defaultSfx.loadingSfxId.Value);
    }

    public IEnumerator CoPlaySfx ()
    {
        yield return new WaitForSeconds(1.0f);
        AudioManager.Instance.OnEvent(AudioManager.Instance.audioManagerAsset.sfxData.defaultSfx.loadingSfxId.Value);
    }

    public override bool OnUpdate()
    {
        bool bDelayOver = Time.time >= startTime + displayTime;
        // Also true when no database instance exists; the log hook is cleared once the database is
        // free.
        bool bNoData = ( SqliteDatabase.Instance == null ) || ( !SqliteDatabase.Instance.IsBusy() );
        if ( bNoData )
        {
            SqliteDatabase.logDelegate = null;
        }
        return ( bNoData && bDelayOver );
    }

    public override void OnFadeInComplete()
    {
    }

    public override void OnFadeOutComplete ()
    {
        MainGameObject.Instance.gameLogo.Close();
    }
}
