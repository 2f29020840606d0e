/*
 * Checks the mod's start and the forming of a string spear from the Spear slugcat's tail. Holding
 * up with pickup grows the forming spear until it lands in the free hand, and other input or
 * conditions stop it. A throw sets the spear's damage bonus. The tests drive the player through
 * Scene.Press and Scene.Pull and read the tail, the needle table and Plugin's tables.
 */
using Puppetmaster;
using UnityEngine;
using Xunit;
using static MoreSlugcats.MoreSlugcatsEnums;
using Needles = LetMeSetMyNeedlesDown.LetMeSetMyNeedlesDown;

/// <summary>J1-J4: the mod's start, pulling a tethered spear from the tail, the tail while it forms, the throw.</summary>
public class PullTests : SceneTest
{
    [Fact]
    public void ModStart_LoadsSpritesRegistersTheItemAndAttachesEachHookOnce()
    {
        // Mod start must load all three string spear sprites, attach Plugin's hooks and register
        // the item, so that a saved string spear loads back as one.
        new RainWorld().OnModsInit();

        Assert.All(new[] { "stringspear1", "stringspear2", "stringspear3" }, name => Assert.True(Futile.atlasManager.DoesContainElementWithName(name)));
        // Only hooks whose method is declared on Plugin are counted; comparing the list with its
        // Distinct form catches any hook attached twice.
        List<string> hooks = On.Hook.Attached.Where(h => h.Method.DeclaringType == typeof(Plugin)).Select(h => h.Method.Name).ToList();
        Assert.Equal(9, hooks.Count);
        Assert.Equal(hooks, hooks.Distinct());
        string saved = new AbstractStringSpear(scene.world, default, scene.game.GetNewID(), 1).ToString();
        Assert.IsType<AbstractStringSpear>(SaveState.AbstractPhysicalObjectFromString(scene.world, saved));
    }

    [Fact]
    public void HoldingUpAndPickup_PullsALinkedSpearIntoTheFreeHand()
    {
        scene.Press(player, new Player.InputPackage { y = 1, pckp = true });
        // One frame of up with pickup raises the tail's progress to 0.011.
        Assert.Equal(0.011f, Tail.spearProg, 5);

        StringSpear spear = scene.Pull(player, out int frames);

        // A full pull takes 100 to 130 frames and ends in the first hand. The needle is recorded
        // against its player, the pull sound plays once, and the progress drops back to zero.
        Assert.InRange(frames, 100, 130);
        Assert.Same(spear, player.grasps[0].grabbed);
        Assert.InRange(spear.Abstr.stringType, 1, 3);
        Assert.True(spear.hasConnection);
        Assert.Same(player, Needles.needles[Entry(spear)]);
        Assert.Single(scene.room.playedSounds, MSCSoundID.SM_Spear_Pull);
        Assert.Equal(0f, Tail.spearProg);
    }

    [Theory]
    [InlineData("another slugcat"), InlineData("no free hand"), InlineData("sideways"), InlineData("underwater")]
    public void Pull_FormsNothing(string why)
    {
        // Each case breaks one condition for a pull: the slugcat's class, a free hand, holding
        // straight up with no sideways input, or being out of water.
        var input = new Player.InputPackage { y = 1, pckp = true, x = why == "sideways" ? 1 : 0 };
        if (why == "another slugcat") player.SlugCatClass = SlugcatStats.Name.White;
        if (why == "no free hand") { player.Grab(PlainSpear(), 0); player.Grab(PlainSpear(), 1); }
        if (why == "underwater") player.mainBodyChunk.submersion = 1f;

        Assert.Null(scene.Pull(player, out _, input));
        Assert.Empty(Needles.needles);
    }

    [Fact]
    public void PickupWithoutUp_CancelsAFormingSpear()
    {
        // Ten frames of pulling mark the tail as forming in Plugin's table.
        for (int i = 0; i < 10; i++) scene.Press(player, new Player.InputPackage { y = 1, pckp = true });
        Assert.True(Plugin.StringSpeckles[Tail]);

        scene.Press(player, new Player.InputPackage { pckp = true });

        Assert.Equal(0f, Tail.spearProg);
        Assert.False(Plugin.StringSpeckles[Tail]);

        player.graphicsModule = null; // a room no camera shows
        // Pickup alone with no graphics module must still go through without throwing.
        scene.Press(player, new Player.InputPackage { pckp = true });
    }

    [Fact]
    public void NextPull_DropsANeedleSlatedForDeletion()
    {
        StringSpear first = Pull();
        // A destroyed needle left in the table is dropped on the next pull, so only the new spear
        // remains.
        first.Destroy();

        StringSpear second = Pull();

        Assert.Same(second, Needles.needles.Keys.Single().needle);
    }

    [Fact]
    public void Tail_NarrowsTheFormingSpearSpriteOnlyWhileItForms()
    {
        // The array holds one sprite more than the tail's grid of lines and rows, and that last
        // sprite is the forming spear.
        var sLeaser = new RoomCamera.SpriteLeaser { sprites = Enumerable.Range(0, Tail.lines * Tail.rows + 1).Select(_ => new FSprite("stringspear1")).ToArray() };
        FSprite forming = sLeaser.sprites[Tail.startSprite + Tail.lines * Tail.rows];
        void Draw() => Tail.DrawSprites(sLeaser, scene.game.cameras[0], 0f, Vector2.zero);
        // Starting from 0.7 shows that a draw with nothing forming resets the width to 1, while a
        // forming spear draws at 0.5.
        forming.scaleX = 0.7f;
        Draw();
        Assert.Equal(1f, forming.scaleX);

        scene.Press(player, new Player.InputPackage { y = 1, pckp = true });
        Draw();
        Assert.Equal(0.5f, forming.scaleX);

        scene.Press(player, new Player.InputPackage { pckp = true });
        Draw();
        Assert.Equal(1f, forming.scaleX);
    }

    [Fact]
    public void Throw_GivesATetheredSpearItsOwnBonusAndAPlainSpearTheGames()
    {
        StringSpear spear = Pull();
        // A thrown string spear gets a damage bonus of 0.01, while a plain spear thrown by the
        // same player keeps the game's 1.
        scene.Press(player, new Player.InputPackage { thrw = true });
        Assert.Equal(Weapon.Mode.Thrown, spear.mode);
        Assert.Equal(0.01f, spear.spearDamageBonus);

        Spear plain = PlainSpear();
        player.Grab(plain, 0);
        scene.Update();
        scene.Press(player, new Player.InputPackage { thrw = true });
        Assert.Equal(1f, plain.spearDamageBonus);
    }
}
