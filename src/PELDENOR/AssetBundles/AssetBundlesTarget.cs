namespace PELDENOR.AssetBundles
{
	/// <summary>
	/// The build target that bundles are made for; its name is the platform folder on the server
	/// and in the embedded bundles.
	/// </summary>
	public enum AssetBundlesTarget
	{
		Android,
	}
}
