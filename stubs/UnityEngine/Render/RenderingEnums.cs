// Stand-in for the UnityEngine.Rendering enums that renderers and cameras hold.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
	public enum OpaqueSortMode { Default, FrontToBack, NoDistanceSort }
}
