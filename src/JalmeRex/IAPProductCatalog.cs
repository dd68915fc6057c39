using System.Collections.Generic;
using UnityEngine;

namespace JalmeRex
{
/// <summary>
/// Serializable wrapper around a string array, one value per store.
/// </summary>
[System.Serializable]
public class StringArrayInitializer
{
    public string[] values;

    //the constructor
    public StringArrayInitializer(string[] defaults)
    {
        values = defaults;
    }
}

/// <summary>
/// This is an object that tells IAPManager about a specific product.
/// Instances are listed in an IAPProductCatalog.
/// </summary>
[System.Serializable]
public class IAPProductIdentifier
{
    /// <summary>
    /// Index must follow IAPManager.MarketType order: iOS, Google, Samsung, Amazon.
    /// </summary>
    public StringArrayInitializer productIds = new StringArrayInitializer(new string[] {
        "ios",          //iOS Store ID
        "google play",  //Play Store ID
        "samsung",      //Samsung Store ID
        "amazon"        //Amazon Store ID
    });

    public string productLocalId;

    public bool restorable;

    public string title;
    
    [TextArea(1,10)]
    public string description;

    public string localPrice;
}

[CreateAssetMenu(fileName = "IAPProductCatalog", menuName = "Galtano IAP/IAP Product Catalog", order = 0)]
public class IAPProductCatalog : ScriptableObject
{
    public List<IAPProductIdentifier> products;
}
}
