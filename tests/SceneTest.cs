using Puppetmaster;
using UnityEngine;
using Xunit;
using static MoreSlugcats.MoreSlugcatsEnums;
using Needles = LetMeSetMyNeedlesDown.LetMeSetMyNeedlesDown;

// The mod's tables and the hooks are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays a scene in a fresh room with a player of the Spear slugcat, after the host has loaded the mod.</summary>
public abstract class SceneTest
{
    protected readonly Scene scene = new Scene();
    protected readonly Player player;

    protected SceneTest()
    {
        Scene.LoadMod(Path.Combine(AppContext.BaseDirectory, "mod"));
        Needles.needles.Clear();
        Plugin.controlling.Clear();
        Plugin.controllingPlayer.Clear();
        PlayerGraphics.customColors = null;
        player = scene.AddPlayer(SlugcatStatsName.Spear, new Vector2(100f, 100f));
    }

    protected PlayerGraphics.TailSpeckles Tail => ((PlayerGraphics)player.graphicsModule).tailSpecks;

    protected Creature AddCreature(float x = 300f) => scene.Add((a, w) => new Creature(a, w), new Vector2(x, 100f));

    protected Spear PlainSpear() => new Spear(new AbstractSpear(scene.world, null, default, scene.game.GetNewID(), false), scene.world);

    protected StringSpear Pull(Player by = null) => scene.Pull(by ?? player, out _);

    /// <summary>Pulls a tethered spear, throws it into the creature and lets the room update: the player now drives it.</summary>
    protected StringSpear Link(Creature creature, Player by = null)
    {
        by ??= player;
        StringSpear spear = Pull(by);
        scene.Press(by, new Player.InputPackage { thrw = true });
        spear.HitSomething(new SharedPhysics.CollisionResult { obj = creature }, false);
        scene.Update();
        return spear;
    }

    protected static Needles.NeedleAndCord Entry(StringSpear spear) => Needles.needles.Keys.Single(n => n.needle == spear);
}
