/*
 * Applies a configurable scale, offset and rotation to a building's model. OnUpdate pushes the
 * transform only when a public value differs from the copy last applied, so every frame is cheap
 * and unchanged values are not resent. Save and load cover scale and offset as six comma-separated
 * numbers; rotation is not saved.
 */
using UnityEngine;

public class BuildingComponent_Prop : BuildingComponent
{
	public Vector3 offset;
	public Vector3 rotation;
	public Vector3 scaleFactor = Vector3.one;
	private Vector3 m_offset;
	private Vector3 m_rotation;
	private Vector3 m_scaleFactor = Vector3.one;

	public BuildingComponent_Prop ()
	{
	}

	public override string GetComponentName ()
	{
		return "prop";
	}

	public override void OnUpdate ()
	{
		// The private copies hold what was last sent to the model; the first call sends the
		// transform because offset and rotation are compared against zero and scale against one.
		if ((m_scaleFactor != scaleFactor) || (m_offset != offset) || (m_rotation != rotation)) {
			m_scaleFactor = scaleFactor;
			m_offset = offset;
			m_rotation = rotation;
			buildingInstance.model.SetTransform (m_scaleFactor, m_offset, m_rotation);
		}
	}

	public override string SaveToString ()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
		return scaleFactor.x.ToString (culture) + "," + scaleFactor.y.ToString (culture) + "," + scaleFactor.z.ToString (culture) + "," + offset.x.ToString (culture) + "," + offset.y.ToString (culture) + "," + offset.z.ToString (culture);
	}

	public override void LoadFromString (string strVal)
	{
		bool bChanged = false;

		string[] split = strVal.Split (',');

		// Three fields set only the scale; six fields set scale then offset, for example
		// "1,1,1,0,0.5,0".
		if (split.Length >= 3) {
			scaleFactor.Set (Util.ParseFloat (split [0]), Util.ParseFloat (split [1]), Util.ParseFloat (split [2]));
			bChanged = true;
		}

		if (split.Length >= 6) {
			offset.Set (Util.ParseFloat (split [3]), Util.ParseFloat (split [4]), Util.ParseFloat (split [5]));
			bChanged = true;
		}

		if (bChanged) {
			OnUpdate ();
		}
	}

	public override void OnCreate (BuildingComponentAsset _asset)
	{
		base.OnCreate (_asset);

		OnUpdate ();
	}
}
