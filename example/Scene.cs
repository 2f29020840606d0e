using System.Text.Json;
using Puppetmaster;
using UnityEngine;

/// <summary>
/// The host's part: the loader starts the plug-in, the game runs the mod init with the mod folder active, and a
/// room of the stand-in game holds a scene that the host plays by setting each player's input.
/// </summary>
public class Scene
{
    /// <summary>Activates the mod folder and starts the plug-in, once, as the loader does; then runs the game's mod init.</summary>
    public static void LoadMod(string modFolder)
    {
        if (ModManager.ActiveMods.Count == 0)
        {
            string id = JsonDocument.Parse(File.ReadAllText(Path.Combine(modFolder, "modinfo.json"))).RootElement.GetProperty("id").GetString();
            ModManager.ActiveMods.Add(new ModManager.Mod { id = id, path = modFolder });
            new Plugin().OnEnable();
        }
        new RainWorld().OnModsInit();
    }

    public readonly RainWorld rainWorld = new RainWorld();
    public readonly RainWorldGame game;
    public readonly World world;
    public readonly Room room;

    public Scene()
    {
        game = new RainWorldGame(rainWorld);
        world = new World(game);
        room = new Room(game, world, new AbstractRoom(0));
    }

    /// <summary>Realizes a creature at pos in the scene's room.</summary>
    public T Add<T>(Func<AbstractCreature, World, T> realize, Vector2 pos) where T : Creature
    {
        var abstractCreature = new AbstractCreature(world, room.GetWorldCoordinate(pos), game.GetNewID());
        room.abstractRoom.AddEntity(abstractCreature);
        T creature = realize(abstractCreature, world);
        foreach (BodyChunk chunk in creature.bodyChunks) chunk.HardSetPosition(pos);
        room.AddObject(creature);
        return creature;
    }

    /// <summary>A player of that slugcat joins the session, with the next player number.</summary>
    public Player AddPlayer(SlugcatStats.Name slugcat, Vector2 pos)
    {
        Player player = Add((a, w) => new Player(a, w) { SlugCatClass = slugcat }, pos);
        player.playerState.playerNumber = game.session.Players.Count;
        game.session.Players.Add(player.abstractCreature);
        return player;
    }

    public void Update(int frames = 1)
    {
        for (int i = 0; i < frames; i++) room.Update();
    }

    /// <summary>Holds that input for one frame, then lets go.</summary>
    public void Press(Player player, Player.InputPackage input)
    {
        rainWorld.playerInput[player.playerState.playerNumber] = input;
        Update();
        rainWorld.playerInput[player.playerState.playerNumber] = default;
    }

    /// <summary>Holds up and pickup (or the input given) until the player holds a tethered spear, for at most 300 frames.</summary>
    public StringSpear Pull(Player player, out int frames, Player.InputPackage? input = null)
    {
        StringSpear spear = null;
        for (frames = 1; frames <= 300 && spear == null; frames++)
        {
            Press(player, input ?? new Player.InputPackage { y = 1, pckp = true });
            spear = player.grasps.Select(g => g?.grabbed).OfType<StringSpear>().FirstOrDefault();
        }
        frames--;
        return spear;
    }
}
