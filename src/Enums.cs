using UnityEngine;

//------------------------------------------------------------------------
public class TEnumTypeAudioEventId : TEnumBase
{

}


//------------------------------------------------------------------------
public class TEnumTypeMapId : TEnumBase
{
}

//------------------------------------------------------------------------
public class TEnumTypeBuildingState : TEnumBase
{
}

//------------------------------------------------------------------------
public class TEnumTypePlaceholderId : TEnumBase
{
}

//------------------------------------------------------------------------
public class TEnumTypeCombatHealthBarId : TEnumBase
{

}
//------------------------------------------------------------------------
public class TEnumTypeModalWinIconId : TEnumBase
{

}
//------------------------------------------------------------------------

public class TEnumTypeProgressBarId : TEnumBase
{
}
//------------------------------------------------------------------------
public class TEnumTypeTutorialItemId : TEnumBase
{ }

//------------------------------------------------------------------------
public class TEnumTypeBlendSpriteId : TEnumBase
{ }

//------------------------------------------------------------------------
public class TEnumTypeWindowId : TEnumBase
{
}
//------------------------------------------------------------------------
public class TEnumTypeStoryId : TEnumBase
{
}
//------------------------------------------------------------------------
public class TEnumTypeColorId : TEnumBase
{
}
//------------------------------------------------------------------------
public class TEnumTypeCollectibleId : TEnumBase
{
}

//------------------------------------------------------------------------
public class TEnumTypeMusicCategId : TEnumBase
{
}

//------------------------------------------------------------------------
public class TEnumTypeModifiableComponentId : TEnumBase
{

}

//------------------------------------------------------------------------
public class TEnumTypeHeroId : TEnumBase
{

}

//------------------------------------------------------------------------
public class TEnumCharacterAnimId : TEnumBase
{

}

//------------------------------------------------------------------------
public class TEnumTutorialEventId : TEnumBase
{

}

//------------------------------------------------------------------------
public class TEnumAssetEventId : TEnumBase
{

}

//------------------------------------------------------------------------
public class TEnumTutorialBuildingId : TEnumBase
{

}

//------------------------------------------------------------------------
public class TEnumLinkId : TEnumBase
{

}

//------------------------------------------------------------------------
public class TEnumRoadId : TEnumBase
{

}
//------------------------------------------------------------------------
public class TEnumBuildingSubCategoryId : TEnumBase
{

}

//------------------------------------------------------------------------
public class TEnumMinigameId : TEnumBase
{

}

//------------------------------------------------------------------------
public class TEnumServerRouteId : TEnumBase
{

}


//------------------------------------------------------------------------
//------------------------------------------------------------------------
public class TEnumDDNAProductCategoryId : TEnumBase
{

}
//------------------------------------------------------------------------
public class TEnumDDNAProductTypeId : TEnumBase
{

}
