/*
 * Enum mapping asset bundle groups to explicit, non-contiguous integers.
 */
namespace PELDENOR.AssetBundles {
	public enum AssetBundlesGroupsTypes {
		/// <summary>
		/// The only negative member; default value 0 matches no member.
		/// </summary>
		UNASSIGNED = -1,
		IGNORED_GENERIC = 512,
		MAX = 1025,
	}
}
