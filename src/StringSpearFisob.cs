/*
 * Registers the string spear with Fisobs. It defines the object type, rebuilds an
 * AbstractStringSpear from save data in Parse, and supplies item properties that decide how
 * players can hold it and how scavengers score it.
 */
using static AbstractPhysicalObject;

using Fisobs.Items;
using Fisobs.Core;
using Fisobs.Sandbox;
using Fisobs.Properties;
using UnityEngine;
using static RainWorld;

namespace Puppetmaster;

public class StringSpearFisob : Fisob
{
    /// <summary>
    /// The single registered type shared by the fisob and its abstract objects.
    /// </summary>
    public static readonly AbstractObjectType StringSpear = new("StringSpear", true);

    public StringSpearFisob() : base(StringSpear) { }

    //AbstractPhysicalObject stuff
    public override AbstractPhysicalObject? Parse(World world, EntitySaveData entitySaveData, SandboxUnlock? unlock)
    {
        // CustomData holds the string type as an integer; "3" restores type 3, while empty or
        // non-numeric data falls back to 1.
        return new AbstractStringSpear(world, entitySaveData.Pos, entitySaveData.ID, int.TryParse(entitySaveData.CustomData, out int stringType) ? stringType : 1);
    }

    //Variables/Functions
    public override ItemProperties Properties(PhysicalObject forObject)
    {
        // Properties exist only for StringSpear instances; any other object gets null.
        if (forObject is StringSpear str) return new StringSpearProperties(str);
        return null;
    }
}

public class StringSpearProperties : ItemProperties
{
    public StringSpear spear;
    public StringSpearProperties(StringSpear s)
    {
        spear = s;
    }

    public override void Grabability(Player player, ref Player.ObjectGrabability grabability)
    {
        // A spear that is still linked cannot be picked up by anyone.
        if (this.spear.hasConnection)
        {
            grabability = Player.ObjectGrabability.CantGrab;
            return;
        }
        // Spearmaster holds it as a normal one-hand item, while every other slugcat gets
        // BigOneHand.
        if(player.SlugCatClass == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Spear) grabability = Player.ObjectGrabability.OneHand;
        else grabability = Player.ObjectGrabability.BigOneHand;
    }

    public override void LethalWeapon(Scavenger scav, ref bool isLethal)
    {
        // Scavengers never count it as a lethal weapon.
        isLethal = false;
    }

    public override void ScavWeaponPickupScore(Scavenger scav, ref int score)
    {
        // Zero pickup score for scavengers; collect and use scores below are also zero.
        score = 0;
    }

    public override void ScavCollectScore(Scavenger scav, ref int score)
    {
        score = 0;
    }

    public override void ScavWeaponUseScore(Scavenger scav, ref int score)
    {
        score = 0;
    }
}
