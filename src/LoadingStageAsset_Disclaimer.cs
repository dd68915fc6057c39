/*
 * Shows the disclaimer until it reports done. On fade-out it records the stage id as viewed and
 * saves the settings, so later runs skip this stage.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "LoadingStageAsset_Disclaimer", menuName = "Loading/LoadingStageAsset_Disclaimer", order = 1)]
public class LoadingStageAsset_Disclaimer : LoadingStageAsset 
{
    public float displayTime;
    private float startTime;

    public override void Init()
    {
        base.Init ();

        MainGameObject.Instance.disclaimer.gameObject.SetActive(true);
        // Cleared on open so a done flag left from an earlier showing does not end the stage at
        // once.
        MainGameObject.Instance.disclaimer.done = false;
    }

    public override bool OnUpdate()
    {
        if ( MainGameObject.Instance.disclaimer.done )
        {
            return true;
        }

        return false;
    }

    public override void OnFadeInComplete()
    {
    }

    public override void OnFadeOutComplete ()
    {
        // Checked first so the id is added and the settings are saved only once.
        if ( !MainGameObject.Instance.settingsData.loadigSequencesViewed.Contains(id) )
        {
            MainGameObject.Instance.settingsData.loadigSequencesViewed.Add(id);
            MainGameObject.Instance.settingsData.Save();
        }
        MainGameObject.Instance.disclaimer.gameObject.SetActive(false);
    }
}
