// The example: the host's part (load the plug-in, run the mod init with the mod folder active), then one scene.
using System.Reflection;
using BepInEx;
using Puppetmaster;
using UnityEngine;
using static MoreSlugcats.MoreSlugcatsEnums;

// The mod folder comes from the first command-line argument, or "mod" when none is given.
// Scene.LoadMod reads that folder's modinfo.json.
string modFolder = args.Length > 0 ? args[0] : "mod";
Scene.LoadMod(modFolder);
BepInPlugin plugin = typeof(Plugin).GetCustomAttribute<BepInPlugin>();
Console.WriteLine($"Loaded {plugin.Name} {plugin.Version} ({plugin.GUID}) from {modFolder}");
foreach (string sprite in new[] { "stringspear1", "stringspear2", "stringspear3" })
    Console.WriteLine($"  atlas has {sprite}: {Futile.atlasManager.DoesContainElementWithName(sprite)}");

var scene = new Scene();
Player player = scene.AddPlayer(SlugcatStatsName.Spear, new Vector2(100f, 100f));
Creature creature = scene.Add((a, w) => new Creature(a, w), new Vector2(300f, 100f));

// Pull holds up and pickup one frame at a time, for at most 300 frames, until a StringSpear is in
// one of the player's hands. frames is the number of presses this took.
StringSpear spear = scene.Pull(player, out int frames);
Console.WriteLine($"Held up + pickup for {frames} frames: a tethered spear of stringType {spear.Abstr.stringType} is in hand, linked: {spear.hasConnection}");
scene.Press(player, new Player.InputPackage { thrw = true });
Console.WriteLine($"Thrown, damage bonus {spear.spearDamageBonus}");

spear.HitSomething(new SharedPhysics.CollisionResult { obj = creature }, false);
scene.Update();
string Follows() => scene.game.cameras[0].followAbstractCreature == creature.abstractCreature ? "the creature" : "the player";
Console.WriteLine($"It hit the creature: spear {spear.mode}, camera follows {Follows()}");
// The game's own movement adds 4 per frame of x input. Ten frames therefore take the player from x
// 100 to 140, unless a hook changes that.
scene.rainWorld.playerInput[0] = new Player.InputPackage { x = 1 };
scene.Update(10);
scene.rainWorld.playerInput[0] = default;
Console.WriteLine($"After 10 frames holding right: player at {player.mainBodyChunk.pos}, creature at {creature.firstChunk.pos}");

scene.Press(player, new Player.InputPackage { mp = true });
Console.WriteLine($"Map pressed: linked {spear.hasConnection}, camera follows {Follows()}, creature controlled {creature.abstractCreature.controlled}");
int popped = 0, destroyed = 0;
// Counts frames until the spear is slated for deletion. popped keeps the first frame on which the
// spear was Free.
for (int frame = 1; destroyed == 0; frame++)
{
    scene.Update();
    if (popped == 0 && spear.mode == Weapon.Mode.Free) popped = frame;
    if (spear.slatedForDeletetion) destroyed = frame;
}
Console.WriteLine($"The spear popped out {popped} frames after the link ended and burst {destroyed} frames after");

string saved = spear.Abstr.ToString();
var loaded = (AbstractStringSpear)SaveState.AbstractPhysicalObjectFromString(scene.world, saved);
Console.WriteLine($"Saved as \"{saved}\", read back as {loaded.GetType().Name} of stringType {loaded.stringType}");
