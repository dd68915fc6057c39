/*
 * Shows the logo for at least three seconds. If no main DLC asset is loaded yet, cached bundle
 * data is loaded and the asset is read from it; otherwise DLC use is turned off. Fade-out turns on
 * the logo and UI camera.
 */
using UnityEngine;
using System.Collections;

public class FadeTransitionLogo : FadeTransition 
{
	public IEnumerator CoLogoLogic ()
	{
		if ( MainGameObject.Instance.mainDlcAsset == null )
		{
			float startTime = Time.realtimeSinceStartup;
			yield return AssetBundleManager.Instance.StartCoroutine(AssetBundleManager.Instance.LoadCachedData(null));
			MainGameObject.Instance.mainDlcAsset = AssetBundleManager.Instance.LoadAsset<MainDlcAsset>(MainGameObject.Instance.mainDlcAssetName);
			float endTime = Time.realtimeSinceStartup;
			// Pads the wait so the whole step lasts three seconds: a load of 1.2 s waits 1.8 s
			// more, while a load of 3 s or more adds no wait.
			if ( endTime - startTime < 3.0f )
			{
				yield return new WaitForSeconds(3.0f + startTime - endTime);
			}
		}
		else
		{
			MainGameObject.Instance.useDLC = false;
			yield return new WaitForSeconds(3.0f);
		}
	}

    public override void OnFadeIn()
    {
		MainGameObject.Instance.StartCoroutine(CoLogoLogic());
    }

    public override void OnFadeOut()
    {
        MainGameObject.Instance.gameLogo.gameObject.SetActive(true);
        MainGameObject.Instance.uiCamera.gameObject.SetActive(true);
    }
}
