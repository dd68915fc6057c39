/// <summary>
/// Callback signature that takes one DataTable and returns nothing.
/// </summary>
public delegate void OnRetrieveDataDelegate( DataTable dataTable );
