/*
 * Records one product's stored amount. When serialized, it clears the manager's UseOriginalDB
 * flag, then sends all four fields to UpdateProduct.
 */
using UnityEngine;

public class SerializationData_Storage : SerializationData
{

    public string productId;
    public int amount;
    /// <summary>
    /// Neither constructor sets this or databaseId.
    /// </summary>
    public int maxAmount = 0;
    public int databaseId;

    public SerializationData_Storage()
    {
    }

    public SerializationData_Storage(string _productId, int _amount)
    {
        productId = _productId;
        amount = _amount;
    }

    public override void OnSerializeData()
    {
        SerializationManager.Instance.UseOriginalDB = false;
        SerializationManager.Instance.UpdateProduct(productId, amount, maxAmount, databaseId);
    }
}
