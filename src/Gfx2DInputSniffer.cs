/*
 * Hook called after its receiver gets an event; the default does nothing.
 */
using UnityEngine;

public class Gfx2DInputSniffer : MonoBehaviour 
{
	public virtual void OnReceiveInput(Gfx2DInputManager.InputChannel inputChannel, Vector2 canvasPosition, Gfx2DInputTypeEnum inputType)
	{
	}
}
