//------------------------------------------------------------------------
// Marker base of the dynamic enum types: a DynamicEnum<T> and a GlobalValues.DynamicEnumData<T>
// with the same T share one list of valid values. The type carries no data, it only tells the
// lists apart (see Enums.cs for the other markers).
//------------------------------------------------------------------------
public class TEnumBase
{
}

//------------------------------------------------------------------------
public class TEnumTypeTerrainType : TEnumBase
{
}

//------------------------------------------------------------------------
public class TEnumTypeResource : TEnumBase
{
}

//------------------------------------------------------------------------
public class TEnumTypeUsage : TEnumBase
{
}

//------------------------------------------------------------------------
public class TEnumTypeMenuItemId : TEnumBase
{
}
