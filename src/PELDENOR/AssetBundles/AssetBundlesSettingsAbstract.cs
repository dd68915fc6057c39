namespace PELDENOR.AssetBundles
{
	/// <summary>
	/// What every bundle settings class shares: the manager's choice of destroying the objects
	/// loaded from a bundle when it is unloaded, kept here so that each list entry can read it.
	/// </summary>
	public abstract class AssetBundlesSettingsAbstract
	{
		public static bool onUnloadUnloadAllLoadedObjects = true;
	}
}
