using UnityEngine;

/// <summary>
/// Base for map tools; subclasses override OnReceiveInput, which does nothing here.
/// </summary>
public class BuildTool: MonoBehaviour {

	/// <summary>
	/// The previous singelton instance.
	/// </summary>
	internal static BuildTool ms_instance = null;

	/// <summary>
	/// Toggles read input off/on.
	/// </summary>
	public static bool freezInput = false;

	// ------------------------------------------------------------------------
	/// <summary>
	/// Class singleton.
	/// </summary>
	public static BuildTool Instance
	{
		get { return ms_instance; }
	}

	// ------------------------------------------------------------------------ 
	public virtual void OnReceiveInput( Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType )
	{

    }

} // End class BuildTool
