/// <summary>
/// Keeps the MainDlcAsset that MainGameObject uses; it stays empty until the asset is set in the
/// scene or loaded from the asset bundle.
/// </summary>
[System.Serializable]
public class MainDlcAssetHolder
{
	public MainDlcAsset asset;
}
