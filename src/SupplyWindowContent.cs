/*
 * Window content that adds nothing to the base class's open behaviour.
 */
using UnityEngine;

public class SupplyWindowContent : NWPWindowContent
{
    public override void OnOpen()
    {
        base.OnOpen();
    }
    
}
