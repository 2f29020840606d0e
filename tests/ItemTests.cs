/*
 * Checks the string spear item in a scene built by SceneTest. The tests cover a round trip through
 * a save string, the grabbing and scavenger scoring rules, what a scavenger does when asked to
 * pick up different items, and whether a won cycle empties Plugin's static tables. Each test calls
 * the hooked game methods directly and reads the result from the game objects or the tables.
 */
using Puppetmaster;
using UnityEngine;
using Xunit;

/// <summary>J8-J11: saving and loading, the item rules asked through Fisobs, scavengers, a won cycle.</summary>
public class ItemTests : SceneTest
{
    [Fact]
    public void SavedSpear_LoadsBackWithItsStringTypeIdAndPlace()
    {
        var spear = new AbstractStringSpear(scene.world, new WorldCoordinate(0, 4, 7, -1), new EntityID(-1, 42), 3);

        // ToString output goes back through the hooked loader, which must rebuild a string spear
        // rather than some other object, keeping its type number, ID and world position.
        var loaded = Assert.IsType<AbstractStringSpear>(SaveState.AbstractPhysicalObjectFromString(scene.world, spear.ToString()));

        Assert.Equal(3, loaded.stringType);
        Assert.Equal(spear.ID, loaded.ID);
        Assert.Equal(spear.pos, loaded.pos);
    }

    [Theory]
    [InlineData(""), InlineData("two")]
    public void SavedData_EmptyOrNotANumber_GivesStringType1(string customData)
    {
        // The saved spear has string type 3, but custom data that is empty or not a number makes
        // the loader fall back to type 1.
        string saved = Fisobs.Core.Ext.SaveToString(new AbstractStringSpear(scene.world, default, scene.game.GetNewID(), 3), customData);
        Assert.Equal(1, ((AbstractStringSpear)SaveState.AbstractPhysicalObjectFromString(scene.world, saved)).stringType);
    }

    [Fact]
    public void ItemRules_GrabbingAndScavengerScores()
    {
        StringSpear spear = Pull();
        Player other = scene.AddPlayer(SlugcatStats.Name.White, new Vector2(0f, 0f));
        // While the spear is linked, a player other than the one who pulled it cannot grab it.
        Assert.Equal(Player.ObjectGrabability.CantGrab, other.Grabability(spear));
        spear.hasConnection = false;
        // Once the link is off, the owner holds it in one hand and any other player as a big
        // one-handed item.
        Assert.Equal(Player.ObjectGrabability.OneHand, player.Grabability(spear));
        Assert.Equal(Player.ObjectGrabability.BigOneHand, other.Grabability(spear));

        ScavengerAI ai = scene.Add((a, w) => new Scavenger(a, w), new Vector2(0f, 0f)).AI;
        // A scavenger gives the string spear zero for collecting and for both weapon scores, and
        // does not treat it as a real weapon.
        Assert.Equal(0, ai.CollectScore(spear, false));
        Assert.Equal(0, ai.WeaponScore(spear, true));
        Assert.Equal(0, ai.WeaponScore(spear, false));
        Assert.False(ai.RealWeapon(spear));
    }

    [Fact]
    public void Scavenger_LeavesAStuckTetheredSpearAndForgetsObjectsElsewhere()
    {
        StringSpear stuck = Link(AddCreature());
        Scavenger scav = scene.Add((a, w) => new Scavenger(a, w), new Vector2(200f, 100f));
        Spear here = PlainSpear(), elsewhere = PlainSpear();
        scene.room.AddObject(here);
        new Room(scene.game, scene.world, new AbstractRoom(1)).AddObject(elsewhere);
        // The far spear is registered with the tracker first, so the later null lookup shows that
        // the pickup attempt removed it.
        scav.AI.itemTracker.RepresentationForObject(elsewhere, true);

        // Neither the linked spear stuck in a creature nor the spear in another room may be
        // grabbed; only the spear in the scavenger's own room is.
        scav.PickUpAndPlaceInInventory(stuck);
        scav.PickUpAndPlaceInInventory(elsewhere);
        scav.PickUpAndPlaceInInventory(here);

        Assert.Empty(stuck.grabbedBy);
        Assert.Empty(elsewhere.grabbedBy);
        Assert.Null(scav.AI.itemTracker.RepresentationForObject(elsewhere, false));
        Assert.Same(scav, here.grabbedBy.Single().grabber);
    }

    [Fact]
    public void Win_ClearsTheModsTables()
    {
        Link(AddCreature());
        // Linking fills all three tables, so their emptiness after Win comes from the hook rather
        // than from the fresh scene.
        Assert.NotEmpty(Plugin.StringSpeckles);
        Assert.NotEmpty(Plugin.controlling);
        Assert.NotEmpty(Plugin.controllingPlayer);

        scene.game.Win(false);

        Assert.Empty(Plugin.StringSpeckles);
        Assert.Empty(Plugin.controlling);
        Assert.Empty(Plugin.controllingPlayer);
    }
}
