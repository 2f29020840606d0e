// Stand-in for the host game: the types and members the mod calls, with the plain behaviour its jobs need. There
// is no physics engine, AI or rendering. Each method the mod hooks runs its body through On.* (Hooks.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using RWCustom;
using UnityEngine;
using Hook = On.Hook;

public class ExtEnum<T>
{
    public readonly string value;
    /// <summary>
    /// register is ignored in this stub, so a value is only its string, with no index and no list
    /// entry, unlike the game's ExtEnum, which registers it.
    /// </summary>
    public ExtEnum(string value, bool register = false) { this.value = value; }
    public override string ToString() => value;
}

public class SoundID : ExtEnum<SoundID>
{
    public static readonly SoundID Spear_Stick_In_Wall = new SoundID("Spear_Stick_In_Wall", true);
    public SoundID(string value, bool register = false) : base(value, register) { }
}

public class SlugcatStats
{
    public class Name : ExtEnum<Name>
    {
        public static readonly Name White = new Name("White", true);
        public Name(string value, bool register = false) : base(value, register) { }
    }
}

public class RainWorld
{
    /// <summary>Each player's current input, as the host sets it.</summary>
    public readonly Player.InputPackage[] playerInput = new Player.InputPackage[4];
    public void OnModsInit() => Hook.Chain<On.RainWorld.hook_OnModsInit, On.RainWorld.orig_OnModsInit>(self => { }, (h, o) => s => h(o, s))(this);
}

public static class RWInput
{
    /// <summary>
    /// In this stub this reads the array the host fills, unlike the game, which reads the player's
    /// controller.
    /// </summary>
    public static Player.InputPackage PlayerInput(int playerNumber, RainWorld rainWorld) => rainWorld.playerInput[playerNumber];
}

public static class ModManager
{
    public static List<Mod> ActiveMods = new List<Mod>();
    /// <summary>
    /// Both flags are fixed on in this stub, whereas the game sets them from the enabled mods.
    /// </summary>
    public static bool MMF = true, MSC = true;
    public class Mod { public string id, path; }
}

public class RainWorldGame
{
    public readonly RainWorld rainWorld;
    public readonly GameSession session = new GameSession();
    public readonly RoomCamera[] cameras = { new RoomCamera() };
    public bool won;
    int lastID;
    public RainWorldGame(RainWorld rainWorld) { this.rainWorld = rainWorld; }
    public EntityID GetNewID() => new EntityID(-1, ++lastID);
    /// <summary>
    /// Winning only sets won in this stub. The game's Win also ends the cycle and saves.
    /// </summary>
    public void Win(bool malnourished) => Hook.Chain<On.RainWorldGame.hook_Win, On.RainWorldGame.orig_Win>((self, m) => self.won = true, (h, o) => (s, m) => h(o, s, m))(this, malnourished);
}

public class GameSession
{
    public readonly List<AbstractCreature> Players = new List<AbstractCreature>();
}

public class World
{
    public readonly RainWorldGame game;
    public World(RainWorldGame game) { this.game = game; }
}

public class SaveState
{
    /// <summary>Reads back an object written as ID, type and place, each followed by "&lt;o&gt;".</summary>
    public static AbstractPhysicalObject AbstractPhysicalObjectFromString(World world, string objString) => Hook.Chain<On.SaveState.hook_AbstractPhysicalObjectFromString, On.SaveState.orig_AbstractPhysicalObjectFromString>((w, text) =>
    {
        // This stub reads only the ID, type and place and returns a plain AbstractPhysicalObject.
        // The game instead builds the subclass that the type names and reads that type's extra
        // fields.
        string[] parts = text.Split(new[] { "<o>" }, StringSplitOptions.None);
        return new AbstractPhysicalObject(w, new AbstractPhysicalObject.AbstractObjectType(parts[1]), null, WorldCoordinate.FromString(parts[2]), EntityID.FromString(parts[0]));
    }, (h, o) => (w, s) => h(o, w, s))(world, objString);
}

public struct EntityID
{
    public int spawner, number;
    public EntityID(int spawner, int number) { this.spawner = spawner; this.number = number; }
    public override string ToString() => $"ID.{spawner}.{number}";
    public static EntityID FromString(string s) { string[] p = s.Split('.'); return new EntityID(int.Parse(p[1]), int.Parse(p[2])); }
}

public struct WorldCoordinate
{
    public int room, x, y, abstractNode;
    public WorldCoordinate(int room, int x, int y, int abstractNode) { this.room = room; this.x = x; this.y = y; this.abstractNode = abstractNode; }
    public string SaveToString() => $"{room}.{x}.{y}.{abstractNode}";
    public static WorldCoordinate FromString(string s) { int[] p = s.Split('.').Select(int.Parse).ToArray(); return new WorldCoordinate(p[0], p[1], p[2], p[3]); }
}

public class AbstractRoom
{
    public readonly int index;
    public Room realizedRoom;
    public readonly List<AbstractWorldEntity> entities = new List<AbstractWorldEntity>();
    public AbstractRoom(int index) { this.index = index; }
    public void AddEntity(AbstractWorldEntity ent)
    {
        ent.Room?.entities.Remove(ent);
        entities.Add(ent);
        ent.Room = this;
    }
}

public class AbstractWorldEntity
{
    public World world;
    public WorldCoordinate pos;
    public EntityID ID;
    public AbstractRoom Room;
    public AbstractWorldEntity(World world, WorldCoordinate pos, EntityID ID) { this.world = world; this.pos = pos; this.ID = ID; }
}

public class AbstractPhysicalObject : AbstractWorldEntity
{
    public AbstractObjectType type;
    public PhysicalObject realizedObject;
    public readonly List<AbstractObjectStick> stuckObjects = new List<AbstractObjectStick>();
    public AbstractPhysicalObject(World world, AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID) : base(world, pos, ID)
    {
        this.type = type;
        this.realizedObject = realizedObject;
    }
    /// <summary>
    /// This is empty in this stub, unlike the game, where it creates the realized object for each
    /// of the game's own types. A subclass must set realizedObject before RealizeInRoom adds it to
    /// the room.
    /// </summary>
    public virtual void Realize() { }
    public void RealizeInRoom()
    {
        Realize();
        Room.realizedRoom.AddObject(realizedObject);
    }

    public class AbstractObjectType : ExtEnum<AbstractObjectType>
    {
        public static readonly AbstractObjectType Spear = new AbstractObjectType("Spear", true), Creature = new AbstractObjectType("Creature", true);
        public AbstractObjectType(string value, bool register = false) : base(value, register) { }
    }

    public class AbstractObjectStick { public AbstractPhysicalObject A, B; }

    public class AbstractSpearStick : AbstractObjectStick
    {
        public float angle;
        public AbstractPhysicalObject Spear => A;
        public AbstractSpearStick(AbstractPhysicalObject spear, AbstractPhysicalObject stuckIn, float angle) { A = spear; B = stuckIn; this.angle = angle; }
    }
}

public class AbstractSpear : AbstractPhysicalObject
{
    public AbstractSpear(World world, Spear realizedObject, WorldCoordinate pos, EntityID ID, bool forbiddenToPlayer) : base(world, AbstractObjectType.Spear, realizedObject, pos, ID) { }
}

public class AbstractCreature : AbstractPhysicalObject
{
    public bool controlled;
    public CreatureState state = new CreatureState();
    public Creature realizedCreature => realizedObject as Creature;
    public AbstractCreature(World world, WorldCoordinate pos, EntityID ID) : base(world, AbstractObjectType.Creature, null, pos, ID) { }
}

public class CreatureState { public bool dead; }

public class PlayerState : CreatureState { public int playerNumber; }

public class UpdatableAndDeletable
{
    public Room room;
    public bool slatedForDeletetion;
    public virtual void Update(bool eu) { }
    public virtual void Destroy() => slatedForDeletetion = true;
}

public class WaterDrip : UpdatableAndDeletable
{
    /// <summary>
    /// These effects ignore every argument and do nothing in this stub, whereas in the game they
    /// show drips, sparks and a spore cloud.
    /// </summary>
    public WaterDrip(Vector2 pos, Vector2 vel, bool waterColor) { }
}

public class Spark : UpdatableAndDeletable
{
    public Spark(Vector2 pos, Vector2 vel, Color color, GraphicsModule lizard, int standardLifeTime, int exceptionalLifeTime) { }
}

public class SporeCloud : UpdatableAndDeletable
{
    public SporeCloud(Vector2 pos, Vector2 vel, Color color, float size, AbstractCreature killTag, int checkInsectsDelay, object smallInsects) { }
}

public class Room
{
    public readonly RainWorldGame game;
    public readonly World world;
    public readonly AbstractRoom abstractRoom;
    public readonly List<UpdatableAndDeletable> updateList = new List<UpdatableAndDeletable>();
    public readonly List<SoundID> playedSounds = new List<SoundID>();
    public readonly Dictionary<IntVector2, ShortcutData> shortcuts = new Dictionary<IntVector2, ShortcutData>();
    public bool BeingViewed = true;
    public Room(RainWorldGame game, World world, AbstractRoom abstractRoom)
    {
        this.game = game;
        this.world = world;
        this.abstractRoom = abstractRoom;
        abstractRoom.realizedRoom = this;
    }
    public void AddObject(UpdatableAndDeletable obj)
    {
        obj.room?.updateList.Remove(obj);
        updateList.Add(obj);
        obj.room = this;
    }
    /// <summary>Updates every object, those added meanwhile too, then drops those slated for deletion.</summary>
    public void Update()
    {
        for (int i = 0; i < updateList.Count; i++)
        {
            if (!updateList[i].slatedForDeletetion) updateList[i].Update(false);
        }
        updateList.RemoveAll(obj => obj.slatedForDeletetion);
    }
    /// <summary>
    /// In this stub sounds are only recorded in playedSounds. Nothing plays, and position, volume
    /// and pitch are ignored.
    /// </summary>
    public void PlaySound(SoundID soundId, float pan, float vol, float pitch) => playedSounds.Add(soundId);
    public void PlaySound(SoundID soundId, Vector2 pos, float vol, float pitch) => playedSounds.Add(soundId);
    public void PlaySound(SoundID soundId, BodyChunk chunk, bool loop, float vol, float pitch) => playedSounds.Add(soundId);
    public WorldCoordinate GetWorldCoordinate(Vector2 pos) => new WorldCoordinate(abstractRoom.index, (int)(pos.x / 20f), (int)(pos.y / 20f), -1);
    public ShortcutData shortcutData(IntVector2 pos) => shortcuts.TryGetValue(pos, out ShortcutData data) ? data : default;
}

public struct ShortcutData
{
    public Type shortCutType;
    public enum Type { Normal, RoomExit }
}

public static class SharedPhysics
{
    public struct CollisionResult { public PhysicalObject obj; }
}

public class RoomCamera
{
    public AbstractCreature followAbstractCreature;
    readonly Dictionary<string, FContainer> containers = new Dictionary<string, FContainer>();
    public FContainer ReturnFContainer(string layerName) => containers.TryGetValue(layerName, out FContainer c) ? c : containers[layerName] = new FContainer();

    public class SpriteLeaser { public FSprite[] sprites; }
}

public class BodyChunk
{
    public Vector2 pos, lastPos, vel;
    public float mass, submersion;
    public BodyChunk(float mass) { this.mass = mass; }
    public void HardSetPosition(Vector2 newPos) => pos = lastPos = newPos;
}

public class PhysicalObject : UpdatableAndDeletable
{
    public readonly AbstractPhysicalObject abstractPhysicalObject;
    public readonly BodyChunk[] bodyChunks;
    public readonly List<Creature.Grasp> grabbedBy = new List<Creature.Grasp>();
    public GraphicsModule graphicsModule;
    public BodyChunk firstChunk => bodyChunks[0];
    public PhysicalObject(AbstractPhysicalObject abstractPhysicalObject, int chunks, float mass)
    {
        this.abstractPhysicalObject = abstractPhysicalObject;
        abstractPhysicalObject.realizedObject = this;
        bodyChunks = Enumerable.Range(0, chunks).Select(i => new BodyChunk(mass)).ToArray();
    }
}

public class GraphicsModule { }

public class BodyPart { public Vector2 pos, vel; }

public class Creature : PhysicalObject
{
    public readonly Grasp[] grasps = new Grasp[2];
    public bool inShortcut;
    public IntVector2? enteringShortCut;
    public Player.InputPackage? inputWithDiagonals, lastInputWithDiagonals;
    public AbstractCreature abstractCreature => (AbstractCreature)abstractPhysicalObject;
    public bool dead => abstractCreature.state.dead;
    public Creature(AbstractCreature abstractCreature, World world, int chunks = 1) : base(abstractCreature, chunks, 1f) { }

    /// <summary>A creature under control reads its input and moves by it.</summary>
    public override void Update(bool eu)
    {
        if (!abstractCreature.controlled) return;
        SafariControlInputUpdate(0);
        Move(inputWithDiagonals.Value);
    }
    public void SafariControlInputUpdate(int playerIndex) => Hook.Chain<On.Creature.hook_SafariControlInputUpdate, On.Creature.orig_SafariControlInputUpdate>((self, index) =>
    {
        self.lastInputWithDiagonals = self.inputWithDiagonals;
        self.inputWithDiagonals = RWInput.PlayerInput(index, self.room.game.rainWorld);
    }, (h, o) => (s, i) => h(o, s, i))(this, playerIndex);
    public void Move(Player.InputPackage input)
    {
        foreach (BodyChunk chunk in bodyChunks) chunk.pos += new Vector2(input.x, input.y) * 4f;
    }
    public void Grab(PhysicalObject obj, int graspUsed)
    {
        grasps[graspUsed] = new Grasp(this, obj, graspUsed);
        obj.grabbedBy.Add(grasps[graspUsed]);
    }

    public class Grasp
    {
        public readonly Creature grabber;
        public readonly PhysicalObject grabbed;
        public readonly int graspUsed;
        public Grasp(Creature grabber, PhysicalObject grabbed, int graspUsed) { this.grabber = grabber; this.grabbed = grabbed; this.graspUsed = graspUsed; }
        public void Release()
        {
            grabber.grasps[graspUsed] = null;
            grabbed.grabbedBy.Remove(this);
        }
    }
}

public class Deer : Creature
{
    public Deer(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) { }
}

namespace MoreSlugcats
{
    public class StowawayBug : Creature
    {
        public StowawayBug(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) { }
    }

    public static class MoreSlugcatsEnums
    {
        public static class SlugcatStatsName
        {
            public static readonly SlugcatStats.Name Spear = new SlugcatStats.Name("Spear", true), Rivulet = new SlugcatStats.Name("Rivulet", true);
        }

        public static class MSCSoundID
        {
            public static readonly SoundID SM_Spear_Pull = new SoundID("SM_Spear_Pull", true), SM_Spear_Grab = new SoundID("SM_Spear_Grab", true);
        }
    }
}

public class Player : Creature
{
    public SlugcatStats.Name SlugCatClass = SlugcatStats.Name.White;
    public readonly PlayerState playerState = new PlayerState();
    /// <summary>Input history: [0] is this frame's, [1] last frame's.</summary>
    public readonly InputPackage[] input = new InputPackage[10];
    public BodyModeIndex bodyMode;
    public AnimationIndex animation;
    public int flipDirection = 1, blink;
    public bool smSpearSoundReady;
    public BodyChunk mainBodyChunk => bodyChunks[0];
    public bool isRivulet => SlugCatClass == MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Rivulet;
    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 2)
    {
        abstractCreature.state = playerState;
        graphicsModule = new PlayerGraphics(this);
    }

    /// <summary>Shifts the input history, reads this frame's input, then walks along x and grabs.</summary>
    public override void Update(bool eu)
    {
        Array.Copy(input, 0, input, 1, input.Length - 1);
        input[0] = RWInput.PlayerInput(playerState.playerNumber, room.game.rainWorld);
        MovementUpdate(eu);
        GrabUpdate(eu);
    }
    public void MovementUpdate(bool eu) => Hook.Chain<On.Player.hook_MovementUpdate, On.Player.orig_MovementUpdate>((self, e) => self.Move(new InputPackage { x = self.input[0].x }), (h, o) => (s, e) => h(o, s, e))(this, eu);
    /// <summary>The game's part: a throw press throws the first held weapon.</summary>
    public void GrabUpdate(bool eu) => Hook.Chain<On.Player.hook_GrabUpdate, On.Player.orig_GrabUpdate>((self, e) =>
    {
        int hand = Array.FindIndex(self.grasps, g => g?.grabbed is Weapon);
        if (self.input[0].thrw && !self.input[1].thrw && hand >= 0) self.ThrowObject(hand, e);
    }, (h, o) => (s, e) => h(o, s, e))(this, eu);
    public void ThrowObject(int grasp, bool eu)
    {
        Weapon weapon = (Weapon)grasps[grasp].grabbed;
        grasps[grasp].Release();
        weapon.thrownBy = this;
        weapon.ChangeMode(Weapon.Mode.Thrown);
        // A thrown weapon gets a fixed speed of 40 along flipDirection in this stub, without the
        // game's aiming up or down.
        weapon.firstChunk.vel = new Vector2(flipDirection * 40f, 0f);
        if (weapon is Spear spear) ThrownSpear(spear);
    }
    public void ThrownSpear(Spear spear) => Hook.Chain<On.Player.hook_ThrownSpear, On.Player.orig_ThrownSpear>((self, s) => s.spearDamageBonus = 1f, (h, o) => (s, sp) => h(o, s, sp))(this, spear);
    /// <summary>
    /// In this stub any weapon is OneHand and everything else is BigOneHand, unlike the game, which
    /// answers per object type.
    /// </summary>
    public ObjectGrabability Grabability(PhysicalObject obj) => Hook.Chain<On.Player.hook_Grabability, On.Player.orig_Grabability>((self, o) => o is Weapon ? ObjectGrabability.OneHand : ObjectGrabability.BigOneHand, (h, o) => (s, ob) => h(o, s, ob))(this, obj);
    public int FreeHand() => Array.IndexOf(grasps, null);
    public void SlugcatGrab(PhysicalObject obj, int graspUsed) => Grab(obj, graspUsed);
    public void Blink(int blink) => this.blink = Math.Max(this.blink, blink);

    public struct InputPackage
    {
        public int x, y;
        public bool jmp, thrw, pckp, mp;
        public Vector2 analogueDir;
    }
    public enum ObjectGrabability { CantGrab, OneHand, BigOneHand }
    public enum BodyModeIndex { Default, ClimbingOnBeam }
    public enum AnimationIndex { None, BeamTip, StandOnBeam }
}

public class PlayerGraphics : GraphicsModule
{
    /// <summary>The setting for custom colours: null while they are off.</summary>
    public static Color[] customColors;
    public readonly TailSpeckles tailSpecks;
    public readonly BodyPart head = new BodyPart();
    public readonly BodyPart[] tail = { new BodyPart(), new BodyPart(), new BodyPart(), new BodyPart() };
    public PlayerGraphics(Player owner) { tailSpecks = new TailSpeckles(0); }
    public static bool CustomColorsEnabled() => customColors != null;
    /// <summary>
    /// This stub has no range check, so a null or too short customColors throws, unlike the game's
    /// version, which guards the index.
    /// </summary>
    public static Color CustomColorSafety(int staticColorIndex) => customColors[staticColorIndex];

    /// <summary>The speckle grid on the tail, lines by rows sprites from startSprite, and the spear forming in one slot.</summary>
    public class TailSpeckles
    {
        public int startSprite, rows = 5, lines = 3, spearRow, spearLine;
        public float spearProg;
        public TailSpeckles(int startSprite) { this.startSprite = startSprite; }
        public void newSpearSlot()
        {
            spearRow = UnityEngine.Random.Range(0, rows);
            spearLine = UnityEngine.Random.Range(0, lines);
        }
        public void setSpearProgress(float p) => Hook.Chain<On.PlayerGraphics.TailSpeckles.hook_setSpearProgress, On.PlayerGraphics.TailSpeckles.orig_setSpearProgress>((self, v) => self.spearProg = Mathf.Clamp01(v), (h, o) => (s, v) => h(o, s, v))(this, p);
        public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => Hook.Chain<On.PlayerGraphics.TailSpeckles.hook_DrawSprites, On.PlayerGraphics.TailSpeckles.orig_DrawSprites>((self, l, r, t, c) => { }, (h, o) => (s, l, r, t, c) => h(o, s, l, r, t, c))(this, sLeaser, rCam, timeStacker, camPos);
    }
}

public class Weapon : PhysicalObject
{
    public Mode mode;
    public Creature thrownBy;
    public Vector2 rotation = new Vector2(0f, 1f);
    public Color color;
    public Weapon(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, 1, 0.07f) { }
    public void ChangeMode(Mode newMode) => mode = newMode;
    public void SetRandomSpin() => rotation = Custom.RNV();
    public void resetHorizontalBeamState() { }
    public virtual bool HitSomething(SharedPhysics.CollisionResult result, bool eu) => false;
    public virtual void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) { }
    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) { }
    public virtual void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
    {
        foreach (FSprite sprite in sLeaser.sprites) (newContatiner ?? rCam.ReturnFContainer("Items")).AddChild(sprite);
    }

    public enum Mode { Free, Thrown, StuckInCreature, StuckInWall }
}

public class Spear : Weapon
{
    public float spearDamageBonus;
    /// <summary>How long the spear has been stuck in a creature that shakes spears loose.</summary>
    public int deerCounter;
    public PhysicalObject stuckInObject;
    public StuckIns stuckIns;
    public Spear(AbstractPhysicalObject abstractPhysicalObject, World world) : base(abstractPhysicalObject, world) { }

    /// <summary>A Deer or a StowawayBug shakes a spear stuck in it loose once deerCounter passes 20.</summary>
    public override void Update(bool eu)
    {
        if (mode == Mode.StuckInCreature && (stuckInObject is Deer || stuckInObject is MoreSlugcats.StowawayBug) && ++deerCounter > 20) ChangeMode(Mode.Free);
    }

    /// <summary>A creature hit takes the spear, stuck at the angle it flew in at.</summary>
    public override bool HitSomething(SharedPhysics.CollisionResult result, bool eu)
    {
        // In this stub a hit only sticks the spear in a creature, with no damage or sound, unlike
        // the game's Spear.HitSomething.
        if (!(result.obj is Creature creature)) return false;
        stuckInObject = creature;
        ChangeMode(Mode.StuckInCreature);
        float angle = (float)(Math.Atan2(firstChunk.vel.x, firstChunk.vel.y) * 180.0 / Math.PI);
        abstractPhysicalObject.stuckObjects.Add(new AbstractPhysicalObject.AbstractSpearStick(abstractPhysicalObject, creature.abstractPhysicalObject, angle));
        return true;
    }

    public class StuckIns { public FLabel label; }
}

public class Scavenger : Creature
{
    public readonly ScavengerAI AI;
    public Scavenger(AbstractCreature abstractCreature, World world) : base(abstractCreature, world) { AI = new ScavengerAI(this); }
    /// <summary>The game's part: the object goes into a free hand.</summary>
    public void PickUpAndPlaceInInventory(PhysicalObject obj) => Hook.Chain<On.Scavenger.hook_PickUpAndPlaceInInventory, On.Scavenger.orig_PickUpAndPlaceInInventory>((self, o) =>
    {
        int hand = Array.IndexOf(self.grasps, null);
        if (hand >= 0) self.Grab(o, hand);
    }, (h, o) => (s, ob) => h(o, s, ob))(this, obj);
}

/// <summary>The scavenger's plain answers: spears are worth collecting and using, and lethal.</summary>
public class ScavengerAI
{
    public readonly Scavenger scavenger;
    public readonly ItemTracker itemTracker = new ItemTracker();
    public ScavengerAI(Scavenger scavenger) { this.scavenger = scavenger; }
    /// <summary>
    /// The scores are fixed in this stub (spears score 3, anything else 1 or 0), unlike the game,
    /// which scores many object types differently.
    /// </summary>
    public int CollectScore(PhysicalObject obj, bool weaponFiltered) => Hook.Chain<On.ScavengerAI.hook_CollectScore, On.ScavengerAI.orig_CollectScore>((self, o, w) => o is Spear ? 3 : 1, (h, o) => (s, ob, w) => h(o, s, ob, w))(this, obj, weaponFiltered);
    public int WeaponScore(PhysicalObject obj, bool pickupDropInsteadOfWeaponSelection) => Hook.Chain<On.ScavengerAI.hook_WeaponScore, On.ScavengerAI.orig_WeaponScore>((self, o, p) => o is Spear ? 3 : 0, (h, o) => (s, ob, p) => h(o, s, ob, p))(this, obj, pickupDropInsteadOfWeaponSelection);
    public bool RealWeapon(PhysicalObject obj) => Hook.Chain<On.ScavengerAI.hook_RealWeapon, On.ScavengerAI.orig_RealWeapon>((self, o) => o is Spear, (h, o) => (s, ob) => h(o, s, ob))(this, obj);
}

/// <summary>What a creature's AI remembers of the objects it has seen.</summary>
public class ItemTracker
{
    public readonly List<ItemRepresentation> items = new List<ItemRepresentation>();
    public ItemRepresentation RepresentationForObject(PhysicalObject obj, bool AddIfMissing)
    {
        ItemRepresentation rep = items.Find(r => r.representedItem == obj);
        if (rep == null && AddIfMissing) items.Add(rep = new ItemRepresentation(this, obj));
        return rep;
    }

    public class ItemRepresentation
    {
        public readonly ItemTracker parent;
        public readonly PhysicalObject representedItem;
        public ItemRepresentation(ItemTracker parent, PhysicalObject representedItem) { this.parent = parent; this.representedItem = representedItem; }
        public void Destroy() => parent.items.Remove(this);
    }
}
