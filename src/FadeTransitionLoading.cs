/*
 * A fade transition with empty fade hooks; its coroutine waits until the asset bundle manager has
 * downloaded the manifest.
 */
using UnityEngine;
using System.Collections;

public class FadeTransitionLoading : FadeTransition
{
	bool bUnload;

	public FadeTransitionLoading (bool _bUnload) { bUnload = _bUnload; }

    public IEnumerator CoGetServerManifest()
    {
        yield return MainGameObject.Instance.StartCoroutine(AssetBundleManager.Instance.DownloadManifest());
    }

    public override void OnFadeIn()
    {
    }

    public override void OnFadeOut()
    {
    }
}
