/// <summary>
/// Types of data request.
/// </summary>
public enum DataRequestIdEnum{
	insertUnique,
	selectSimple,
	ccc,
}
