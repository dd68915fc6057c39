//------------------------------------------------------------------------
// Properties below need to have an explicit declaration to be correctly serialized
// (the generic SubclassProperty<T> is not), as the DynamicEnum wrappers do.
//------------------------------------------------------------------------
[System.Serializable]
public class SubclassPropertyHeroAbility : SubclassProperty<HeroAbility> {}

[System.Serializable]
public class SubclassPropertyMainHudState : SubclassProperty<MainHudState> {}

[System.Serializable]
public class SubclassPropertyPlacementRule : SubclassProperty<PlacementRule> {}

[System.Serializable]
public class SubclassPropertyProductBehavior : SubclassProperty<ProductBehavior> {}
