/*
 * Defines hero abilities as classes whose OnExecute applies an effect to a HeroActor with an
 * integer amount. Recharge and capacity abilities get their product through GetProduct and pass
 * it, with the amount, to the actor's AdjustRechargeTime or AdjustCapacity. The energy variants
 * pick the hero energy product from the character manager asset.
 */
using UnityEngine;

public class HeroAbility
{
    public virtual void OnExecute(HeroActor heroActor, int value)
    {
    }

    public virtual string GetDisplayName()
    {
        // Matches this class's short type name against the configured ability names, and falls
        // back to that type name when no entry matches.
        var foundAbilityName = CharacterManager.Instance.characterManagerAsset.heroesData.abilityNames.Find(x => x.ability.GetObject().GetType().Name == GetType().Name);
        return (foundAbilityName != null)? foundAbilityName.displayName : GetType().Name;
    }
}

public abstract class HeroAbility_Product : HeroAbility
{
    public override void OnExecute(HeroActor heroActor, int value)
    {
        
    }

    public abstract ProductAsset GetProduct();
}

public abstract class HeroAbility_Recharge : HeroAbility_Product
{
    public override void OnExecute(HeroActor heroActor, int value)
    {
        heroActor.AdjustRechargeTime(GetProduct(), value);
    }
}

public class HeroAbility_RechargeEnergy : HeroAbility_Recharge
{
    public override ProductAsset GetProduct()
    {
        return CharacterManager.Instance.characterManagerAsset.heroesData.heroEnergyProduct;
    }
}

public abstract class HeroAbility_Capacity : HeroAbility_Product
{
    public override void OnExecute(HeroActor heroActor, int value)
    {
        heroActor.AdjustCapacity(GetProduct(), value);
    }
}

public class HeroAbility_CapacityEnergy : HeroAbility_Capacity
{
    public override ProductAsset GetProduct()
    {
        return CharacterManager.Instance.characterManagerAsset.heroesData.heroEnergyProduct;
    }
}

public class HeroAbility_ProductionAmount : HeroAbility
{
    public override void OnExecute(HeroActor heroActor, int value)
    {        
    }
}

public class HeroAbility_ProductionSpeed : HeroAbility
{
    public override void OnExecute(HeroActor heroActor, int value)
    {        
    }
}
