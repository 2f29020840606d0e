/*
 * Checks what happens once a thrown string spear sticks in a creature. The camera follows the
 * creature, the owner's input moves the creature instead of the player, and the cord tracks both
 * spear and player. A range of events ends the link and returns control. Link from SceneTest sets
 * up each case by pulling, throwing and hitting, and the tests then step the scene and read
 * positions, weapon modes, the camera and Plugin's tables. Further tests cover the spear after the
 * link ends, a held spear reeling in its cord, and the colour of its sprite.
 */
using Puppetmaster;
using RWCustom;
using UnityEngine;
using Xunit;
using static MoreSlugcats.MoreSlugcatsEnums;

/// <summary>J5-J7: driving the creature a tethered spear hits, the end of the link, drawing the spear.</summary>
public class LinkTests : SceneTest
{
    [Fact]
    public void Hit_HandsTheCreatureToThePlayersControls()
    {
        Creature creature = AddCreature();
        StringSpear spear = Link(creature);

        Assert.Equal(Weapon.Mode.StuckInCreature, spear.mode);
        Assert.Same(creature.abstractCreature, scene.game.cameras[0].followAbstractCreature);
        Assert.True(spear.CanControl());
        // Up-right input for ten frames must move the creature, not the player. The player stays
        // at 100,100 and blinks, while the creature goes from 300,100 to 340,140, which is 4 units
        // per axis each frame.
        scene.rainWorld.playerInput[0] = new Player.InputPackage { x = 1, y = 1 };
        scene.Update(10);
        Assert.Equal(new Vector2(100f, 100f), player.mainBodyChunk.pos);
        Assert.True(player.blink > 0);
        Assert.Equal(new Vector2(340f, 140f), creature.firstChunk.pos);
        var cord = Entry(spear).umbilical;
        Assert.False(cord.slatedForDeletetion);
        // After the update, the cord's first point sits on the spear and its last point on the
        // player's main body chunk.
        Assert.Equal(spear.firstChunk.pos, cord.points[0, 0]);
        Assert.Equal(player.mainBodyChunk.pos, cord.points[cord.points.GetLength(0) - 1, 0]);
    }

    [Fact]
    public void TwoPlayers_EachDriveTheCreatureTheirSpearTook()
    {
        Player second = scene.AddPlayer(SlugcatStatsName.Spear, new Vector2(500f, 100f));
        Creature first = AddCreature(300f), other = AddCreature(700f);
        Link(first);
        Link(other, second);

        // Each player drives only the creature their own spear took: input +1 moves the first from
        // 300 to 304, and input -1 moves the other from 700 to 696.
        scene.rainWorld.playerInput[0] = new Player.InputPackage { x = 1 };
        scene.rainWorld.playerInput[1] = new Player.InputPackage { x = -1 };
        scene.Update();

        Assert.Equal(304f, first.firstChunk.pos.x);
        Assert.Equal(696f, other.firstChunk.pos.x);
    }

    [Fact]
    public void CanControl_OnlyALinkedSpearThrownByTheSpearSlugcat()
    {
        StringSpear spear = Link(AddCreature());
        // Control needs both that the thrower is the Spear slugcat and that the link still stands;
        // breaking either one gives false.
        spear.thrownBy = scene.AddPlayer(SlugcatStats.Name.White, new Vector2(0f, 0f));
        Assert.False(spear.CanControl());
        spear.thrownBy = player;
        spear.hasConnection = false;
        Assert.False(spear.CanControl());
    }

    [Theory]
    [InlineData("map"), InlineData("player dies"), InlineData("creature dies"), InlineData("creature leaves the room"), InlineData("room exit")]
    [InlineData("owner leaves the room"), InlineData("free spear far away"), InlineData("stuck in a wall")]
    public void Link_EndsAndLetsGo(string how)
    {
        Creature creature = AddCreature();
        StringSpear spear = Link(creature);
        var cord = Entry(spear).umbilical;
        var otherRoom = new Room(scene.game, scene.world, new AbstractRoom(1));
        // Each case creates one condition that ends the link, and a single update afterwards must
        // notice it.
        switch (how)
        {
            case "map": scene.rainWorld.playerInput[0] = new Player.InputPackage { mp = true }; break;
            case "player dies": player.abstractCreature.state.dead = true; break;
            case "creature dies": creature.abstractCreature.state.dead = true; break;
            case "creature leaves the room": otherRoom.abstractRoom.AddEntity(creature.abstractCreature); break;
            case "room exit":
                // Entering a shortcut only counts as leaving when the room records that shortcut
                // as a room exit.
                creature.enteringShortCut = new IntVector2(2, 3);
                scene.room.shortcuts[new IntVector2(2, 3)] = new ShortcutData { shortCutType = ShortcutData.Type.RoomExit };
                break;
            case "owner leaves the room": otherRoom.AddObject(player); otherRoom.abstractRoom.AddEntity(player.abstractCreature); break;
            case "free spear far away": spear.ChangeMode(Weapon.Mode.Free); spear.firstChunk.pos = new Vector2(700f, 100f); break;
            case "stuck in a wall": spear.ChangeMode(Weapon.Mode.StuckInWall); break;
        }
        scene.Update();

        // Whatever the cause, the link ends the same way: the connection is off, the camera is
        // back on the player, the creature is no longer controlled, the player's control flag is
        // cleared and the cord is slated for deletion.
        Assert.False(spear.hasConnection);
        Assert.Same(player.abstractCreature, scene.game.cameras[0].followAbstractCreature);
        Assert.False(creature.abstractCreature.controlled);
        Assert.False(Plugin.controlling.GetValueOrDefault(player));
        Assert.True(cord.slatedForDeletetion);
    }

    [Fact]
    public void AfterTheLink_TheSpearPopsOutThenBursts()
    {
        StringSpear spear = Link(AddCreature());
        scene.Press(player, new Player.InputPackage { mp = true });
        // Pressing map ends the link in that same press, clearing both control tables.
        Assert.Empty(Plugin.controllingPlayer);
        Assert.False(Plugin.controlling.ContainsKey(player));

        // After 40 more frames the spear is still stuck, and the next update frees it. Another 358
        // frames leave it in place, and one more update takes it out of the room's update list
        // with the stick-in-wall sound.
        scene.Update(40);
        Assert.Equal(Weapon.Mode.StuckInCreature, spear.mode);
        scene.Update();
        Assert.Equal(Weapon.Mode.Free, spear.mode);
        scene.Update(358);
        Assert.False(spear.slatedForDeletetion);
        scene.Update();
        Assert.DoesNotContain(spear, scene.room.updateList);
        Assert.Contains(SoundID.Spear_Stick_In_Wall, scene.room.playedSounds);
    }

    [Fact]
    public void HeldSpear_IsLetGoWhenItBursts()
    {
        StringSpear spear = Pull();
        player.abstractCreature.state.dead = true;
        // 401 frames after the owner dies, the held spear has burst, and the burst must also empty
        // both its grabbedBy list and the player's first hand.
        scene.Update(401);

        Assert.True(spear.slatedForDeletetion);
        Assert.Empty(spear.grabbedBy);
        Assert.Null(player.grasps[0]);
    }

    [Fact]
    public void HeldLinkedSpear_ReelsTheCordIn()
    {
        StringSpear spear = Pull();
        var cord = Entry(spear).umbilical;
        // Point 5 is set 100 units out with no velocity; one update while the spear is held brings
        // it in to 97.5, which is 2.5 units closer.
        cord.points[5, 0] = spear.firstChunk.pos + new Vector2(100f, 0f);
        cord.points[5, 2] = Vector2.zero;

        scene.Update();

        Assert.Equal(97.5f, cord.points[5, 0].x - spear.firstChunk.pos.x, 3);
    }

    [Fact]
    public void LinkedSpear_StaysInADeer()
    {
        // In a deer, the linked spear must not pop out: after 100 frames it is still stuck in the
        // creature.
        StringSpear spear = Link(scene.Add((a, w) => new Deer(a, w), new Vector2(300f, 100f)));
        scene.Update(100);
        Assert.Equal(Weapon.Mode.StuckInCreature, spear.mode);
    }

    [Fact]
    public void Sprite_IsWhileLinkedWhiteThenFadesToTheSpearsColour()
    {
        StringSpear spear = Pull();
        var sLeaser = new RoomCamera.SpriteLeaser();
        RoomCamera camera = scene.game.cameras[0];
        spear.InitiateSprites(sLeaser, camera);
        // The sprite element name is "stringspear" followed by the string type, and the sprite is
        // placed in the Items container.
        Assert.Equal("stringspear" + spear.Abstr.stringType, sLeaser.sprites[0].elementName);
        Assert.Contains(sLeaser.sprites[0], camera.ReturnFContainer("Items").children);

        // A black spear colour makes the fade visible: while linked the sprite is white, and once
        // unlinked with fadeCounter at 100 it reads 0.25 grey.
        spear.color = new Color(0f, 0f, 0f);
        spear.DrawSprites(sLeaser, camera, 0f, Vector2.zero);
        Assert.Equal(Color.white, sLeaser.sprites[0].color);
        spear.hasConnection = false;
        spear.fadeCounter = 100;
        spear.DrawSprites(sLeaser, camera, 0f, Vector2.zero);
        Assert.Equal(new Color(0.25f, 0.25f, 0.25f), sLeaser.sprites[0].color);
    }

    [Fact]
    public void Sprite_TakesTheThirdCustomColourWhenCustomColoursAreOn()
    {
        StringSpear spear = Pull();
        var sLeaser = new RoomCamera.SpriteLeaser();
        spear.InitiateSprites(sLeaser, scene.game.cameras[0]);
        // With custom colours on, the third entry, red here, colours the sprite.
        PlayerGraphics.customColors = new[] { Color.white, Color.white, new Color(1f, 0f, 0f) };

        spear.DrawSprites(sLeaser, scene.game.cameras[0], 0f, Vector2.zero);

        Assert.Equal(new Color(1f, 0f, 0f), sLeaser.sprites[0].color);
    }
}
