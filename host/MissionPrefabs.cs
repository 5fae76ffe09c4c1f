// The prefabs a mission holds, with the inspector values their components need: pickups, terminals
// and their buttons, hack panels, doors, containers, hazards, projectiles, mines and bombs,
// explosions, surfaces and the NPCs. Registered as Resources ("Pickups/..." and "NPCs/..." as the
// console and Module load them; the rest under "Mission/..."); the level builders put them in their
// scenes with Place(name, position). Register also gives the player prefab its mission parts.
// Everything the game's casts or zones look for gets its collider through Solid or Volume.
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using Pathfinding.RVO;
using UnityEngine;

static class MissionPrefabs
{
    /// Pickups by unit name (every unit, component, ammo and part of Content).
    public static Dictionary<string, GameObject> Pickups;
    /// Every other prefab by name (the last part of its Resources path).
    static Dictionary<string, GameObject> prefabs;
    public static Material LitMaterial, UnlitMaterial, UnpoweredMaterial, SelectedMaterial;

    public static GameObject Get(string name) => prefabs[name];

    /// Puts a copy of a prefab in the scene being built (or the running one).
    public static GameObject Place(string name, Vector3 position, Quaternion rotation = default(Quaternion)) =>
        UnityEngine.Object.Instantiate(prefabs[name], position, rotation == default(Quaternion) ? Quaternion.identity : rotation);

    public static T Place<T>(string name, Vector3 position, Quaternion rotation = default(Quaternion)) where T : Component =>
        Place(name, position, rotation).GetComponentInChildren<T>(true);

    /// What content aims at, shoots or stands on: a solid box of the object's size (centred where
    /// given, in the object's frame) on the object's layer, Default, which every cast of the game
    /// looks for (NPCs' capsules are on Entity, the player's controller on LocalPlayer, which the
    /// player's own casts leave out). Panels and buttons stand at 1.5, in the view ray of a player
    /// looking straight ahead (its eye at 1.6).
    public static BoxCollider Solid(GameObject go, Vector3 size, Vector3 center = default(Vector3))
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = center;
        return box;
    }

    /// What the player and NPCs walk into: a trigger sphere on the Ignore Raycast layer, which
    /// every cast of the game leaves out.
    public static SphereCollider Volume(GameObject go, float radius, Vector3 center = default(Vector3))
    {
        go.layer = FL_Layer.IgnoreRaycast;
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = radius;
        sphere.center = center;
        return sphere;
    }

    static readonly Vector3 ButtonSize = new Vector3(0.25f, 0.25f, 0.1f);

    /// The map icons' markers by their art's name (the map's legend names a kind by it).
    static readonly Dictionary<string, GameObject> iconArt = new Dictionary<string, GameObject>();

    /// Marks an object on the ship's map with named art.
    public static TORVATRA.DMMapIcon MapIcon(GameObject go, string art)
    {
        if (!iconArt.TryGetValue(art, out GameObject marker))
            iconArt[art] = marker = EngineLoop.Asset(() =>
            {
                var icon = new GameObject(art, typeof(RectTransform));
                // Small enough that neighbouring fittings' markers stand apart on the map.
                icon.GetComponent<RectTransform>().sizeDelta = new Vector2(24f, 24f);
                icon.AddComponent<UnityEngine.UI.Image>().sprite = Content.Picture(art);
                return icon;
            });
        TORVATRA.DMMapIcon mark = go.AddComponent<TORVATRA.DMMapIcon>();
        mark.iconPrefab = marker;
        return mark;
    }

    public static void Register()
    {
        prefabs = new Dictionary<string, GameObject>();
        iconArt.Clear();
        LitMaterial = new Material { name = "Lit" };
        UnlitMaterial = new Material { name = "Unlit" };
        UnpoweredMaterial = new Material { name = "Unpowered" };
        SelectedMaterial = new Material { name = "Selected" };
        BuildSurfaces();
        GiveHackSkills(PlayerPrefab.Prefab.GetComponent<Upgrades>());

        Pickups = new Dictionary<string, GameObject>();
        foreach (FL_UnitType type in Content.Units.Concat(Content.Components).Concat(Content.Ammo).Concat(Content.Parts))
            Pickups[type.name] = Add("Pickups/" + type.name, () => Pickup(type, 1));
        // Module.spawnLoot places loot from the player's list of pickup prefabs.
        PlayerPrefab.Prefab.GetComponent<FL_PlayerInventory>().pickups = Pickups.Values.ToArray();
        // The fuel a level generator's group spawns, by the name the level instance counts it.
        Add("Mission/FuelPickup", () => { GameObject go = Pickup(Content.Fuel, 1); go.name = "FuelPickup"; return go; });

        Add("Mission/Navigation", () =>
        {
            var go = new GameObject("Navigation");
            go.AddComponent<AstarPath>();
            go.AddComponent<TileHandlerHelper>();
            return go;
        });

        Add("Mission/HealthTerminal", () => MakeTerminal<HealthTerminal>("HealthTerminal", 1, HackPanel.HackClass.TERMINAL));
        Add("Mission/OxygenTerminal", () => MakeTerminal<OxygenTerminal>("OxygenTerminal", 1, HackPanel.HackClass.TERMINAL));
        Add("Mission/PowerTerminal", () => MakeTerminal<PowerTerminal>("PowerTerminal", 1, null, t =>
        {
            t.powerOnAudioEvent = "Play_Power_On";
            t.powerOffAudioEvent = "Play_Power_Off";
        }));
        Add("Mission/TorpedoTerminal", () => MakeTerminal<TorpedoTerminal>("TorpedoTerminal", 0, HackPanel.HackClass.TERMINAL, t =>
        {
            t.torpedoPickup = Pickups["Torpedo"];
            t.spawnPoint = SpawnPoint(t.transform, "Tray").gameObject;
        }));
        Add("Mission/HeartstarterTerminal", () => MakeTerminal<HeartstarterTerminal>("HeartstarterTerminal", 0, HackPanel.HackClass.TERMINAL, t =>
        {
            t.torpedoPickup = Pickups["Resurrect"];
            t.spawnPoint = SpawnPoint(t.transform, "Tray").gameObject;
        }));
        Add("Mission/BuyTerminal", () => MakeTerminal<BuyTerminal>("BuyTerminal", 3, HackPanel.HackClass.TERMINAL, t =>
        {
            t.stock = new[]
            {
                new BuyTerminal.BuySKU { pickup = Pickups["PistolBullet"], amount = 12, cost = 2 },
                new BuyTerminal.BuySKU { pickup = Pickups["ShotgunShell"], amount = 4, cost = 3 },
                new BuyTerminal.BuySKU { pickup = Pickups["Food"], amount = 2, cost = 4 },
            };
            t.spawnPoint = SpawnPoint(t.transform, "Tray");
            t.stockLights = StockLights(t.transform, 3);
        }));
        Add("Mission/BuyMaterialsTerminal", () => MakeTerminal<BuyMaterialsTerminal>("BuyMaterialsTerminal", 2, HackPanel.HackClass.TERMINAL, t =>
        {
            t.stock = new[]
            {
                new BuyMaterialsTerminal.BuySKU { material = Content.Plastic, amount = 5, cost = 3 },
                new BuyMaterialsTerminal.BuySKU { material = Content.CPU, amount = 2, cost = 4 },
            };
            t.spawnPoint = SpawnPoint(t.transform, "Tray");
            t.stockLights = StockLights(t.transform, 3);
        }));
        Add("Mission/MapTerminal", () => MakeTerminal<MapTerminal>("MapTerminal", 1, HackPanel.HackClass.TERMINAL));
        Add("Mission/SanitationTerminal", () => MakeTerminal<SanitationTerminal>("SanitationTerminal", 1, null));
        Add("Mission/SecurityTerminal", () => MakeTerminal<SecurityTerminal>("SecurityTerminal", 1, null));
        Add("Mission/CharacterTerminal", () => MakeTerminal<CharacterTerminal>("CharacterTerminal", 3, HackPanel.HackClass.TERMINAL));
        Add("Mission/WarpEffect", () => Effect("WarpEffect", 1f));

        // Hazards (the names a depth's prefab lookups use).
        Add("Mission/Radiation", () => DamageZone("Radiation", vp_DamageInfo.DamageType.Radiation, 2f, 10f, 5f, "Play_Radiation_Zone_Enter", "Play_Radiation_Zone_Exit"));
        Add("Mission/SmallRadiation", () => DamageZone("SmallRadiation", vp_DamageInfo.DamageType.Radiation, 1f, 5f, 3f, "Play_Radiation_Zone_Enter", "Play_Radiation_Zone_Exit"));
        Add("Mission/FloorRadiation", () => DamageZone("FloorRadiation", vp_DamageInfo.DamageType.Radiation, 1.5f, 5f, 3f, "Play_Radiation_Zone_Enter", "Play_Radiation_Zone_Exit"));
        Add("Mission/Fire", () => DamageZone("Fire", vp_DamageInfo.DamageType.Fire, 1.5f, 20f, 10f, "Play_Fire_Enter", "Play_Fire_Exit"));
        Add("Mission/Electrical", () => DamageZone("Electrical", vp_DamageInfo.DamageType.Electrical, 1.5f, 25f, 10f, "Play_Sparks_Enter", "Play_Sparks_Exit"));
        Add("Mission/Toxic", () =>
        {
            var go = new GameObject("Toxic");
            Volume(go, 2f);
            MapIcon(go, "Toxic");
            ToxicZone zone = go.AddComponent<ToxicZone>();
            zone.audioEnterEvent = "Play_Toxic_Enter";
            zone.audioExitEvent = "Play_Toxic_Exit";
            return go;
        });
        Add("Mission/Oil", () =>
        {
            var go = new GameObject("Oil");
            Volume(go, 1.5f);
            MapIcon(go, "Oil");
            go.AddComponent<OilZone>();
            return go;
        });
        // Smoke: NPCs inside it see only what is near them.
        Add("Mission/Smoke", () =>
        {
            var go = new GameObject("Smoke");
            go.AddComponent<ParticleSystem>();
            Volume(go, 2f);
            MapIcon(go, "Smoke");
            go.AddComponent<VisionBlocker>();
            return go;
        });

        // Explosions, projectiles, mines and bombs.
        Add("Mission/ExplosionSmoke", () => Effect("ExplosionSmoke", 1f));
        // The spawners' other spawn effect (the NPC_SPAWNER_ALT_EFFECTS challenges').
        Add("Mission/SpawnSparks", () => Effect("SpawnSparks", 1f));
        Add("Mission/Explosion", () =>
        {
            var go = new GameObject("Explosion");
            FL_Explosion boom = go.AddComponent<FL_Explosion>();
            boom.Radius = 4f;
            boom.Damage = 100f;
            boom.Force = 200f;
            boom.audioEvent = "Play_Explosion";
            boom.FXPrefabs = new[] { prefabs["ExplosionSmoke"] };
            go.AddComponent<WiseAudioPropagator>();
            return go;
        });
        Add("Mission/NPCBullet", () => Projectile<Projectile>("NPCBullet", 30f, 20f, p => p.LifeTime = 2f));
        Add("Mission/Grenade", () => Projectile<Projectile>("Grenade", 15f, 0f, p =>
        {
            p.gravityAcceleration = -9.8f;
            p.bounce = 3;
            p.LifeTime = 2f;
            p.spawnOnDestroy = prefabs["Explosion"];
            p.spawnUpright = true;
        }));
        Add("Mission/PoisonDart", () => Projectile<PoisonProjectile>("PoisonDart", 40f, 5f, p =>
        {
            Trail(p.gameObject);
            p.type = vp_DamageInfo.DamageType.Poison;
            p.periodicDamage = 5f;
            p.damageInterval = 1f;
            p.damageIterations = 5;
        }));
        Add("Mission/RadDart", () => Projectile<RadiationProjectile>("RadDart", 40f, 5f, p =>
        {
            Trail(p.gameObject);
            p.radiationAttachmentDuration = 10f;
        }));
        Add("Mission/OxygenReturn", () => Projectile<OxygenProjectile>("OxygenReturn", 8f, 0f, p =>
        {
            p.homingDegreesPerSecond = 360f;
            p.LifeTime = 5f;
            p.restoreOxygenAudio = "Play_Oxygen_Restore";
        }));
        Add("Mission/OxygenSucker", () =>
        {
            var go = new GameObject("OxygenSucker");
            OxygenSucker sucker = go.AddComponent<OxygenSucker>();
            sucker.oxygenProjectilePrefab = prefabs["OxygenReturn"];
            sucker.suckAudioEvent = "Play_Oxygen_Suck";
            return go;
        });
        Add("Mission/ArmedMine", () =>
        {
            var go = new GameObject("ArmedMine");
            Volume(go, 1.5f);
            FL_DamageHandler health = go.AddComponent<FL_DamageHandler>();
            health.MaxHealth = health.CurrentHealth = 1f;
            health.DeathSpawnObjects = new[] { prefabs["Explosion"] };
            MineArmed mine = go.AddComponent<MineArmed>();
            mine.armTime = 2f;
            mine.triggerLayers = (1 << FL_Layer.Entity) | (1 << FL_Layer.LocalPlayer);
            mine.armingAudioEvent = "Play_Mine_Arming";
            mine.armedAudioEvent = "Play_Mine_Armed";
            go.AddComponent<WiseAudioPropagator>();
            Child(go.transform, "Light").AddComponent<ParticleSystem>();
            return go;
        });
        Add("Mission/Mine", () =>
        {
            var go = new GameObject("Mine");
            go.AddComponent<SphereCollider>().radius = 0.2f;
            go.AddComponent<Rigidbody>();
            MineProjectile mine = go.AddComponent<MineProjectile>();
            mine.armedMinePrefab = prefabs["ArmedMine"];
            mine.directExplosionPrefab = prefabs["Explosion"].GetComponent<FL_Explosion>();
            mine.dontAttachTo = 1 << FL_Layer.LocalPlayer;
            return go;
        });
        Add("Mission/TimedBomb", () =>
        {
            var go = new GameObject("TimedBomb");
            FL_DamageHandler health = go.AddComponent<FL_DamageHandler>();
            health.MaxHealth = health.CurrentHealth = 1f;
            health.DeathSpawnObjects = new[] { prefabs["Explosion"] };
            go.AddComponent<TimedBomb>().createAudioEvent = "Play_Bomb_Tick";
            go.AddComponent<WiseAudioPropagator>();
            return go;
        });
        Add("Mission/StunSparks", () => { var go = new GameObject("StunSparks"); go.AddComponent<StunDamageState>(); return go; });
        // A piece of a broken NPC: a small body that falls to the floor (on a layer nothing is
        // blocked by), its picture named for the screen.
        Add("Mission/Gib", () =>
        {
            var go = new GameObject("Gib");
            go.layer = FL_Layer.TransparentFX;
            go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
            go.AddComponent<Rigidbody>();
            go.AddComponent<SpriteRenderer>().sprite = Content.Picture("Gib");
            return go;
        });

        ArmPlayer(PlayerPrefab.Prefab);
        // NPCs read the room the player is in (RoomTracker), as they do their own; bumping into
        // one tells it (PlayerCollisionAlerter); footsteps sound by the floor's surface.
        EngineLoop.Asset(() =>
        {
            GameObject player = PlayerPrefab.Prefab;
            if (player.GetComponent<RoomTracker>() == null) player.AddComponent<RoomTracker>();
            if (player.GetComponent<PlayerCollisionAlerter>() == null) player.AddComponent<PlayerCollisionAlerter>();
            player.GetComponent<FL_PlayerFootFXHandler>().FootstepImpactEvent = Footstep;
            if (PlayerPrefab.Bullet.GetComponent<FL_FXBullet>().ImpactEvent == null)
                PlayerPrefab.Bullet.GetComponent<FL_FXBullet>().ImpactEvent = BulletImpact;
            return player;
        });

        // NPCs ("NPCs/<name>", as the console spawns them): the ship's security machines, then the
        // crew that roams it.
        Add("NPCs/SecurityRobot", () => Npc<SecurityRobotController>("SecurityRobot", 150f, true, c =>
        {
            c.walkSpeed = 1.5f;
            c.runSpeed = 3f;
        }));
        Add("NPCs/Turret", () => Npc<TurretController>("Turret", 100f, true, c =>
        {
            c.walkSpeed = c.runSpeed = 0f;
            c.scanState.arc = 90f;
            c.attackState.firstShotDelay = 0.5f;
            // The level generator puts it on its point, on the floor.
            OriginAtFeet(c);
        }));
        Add("NPCs/Camera", () => Npc<CameraController>("Camera", 50f, false, c =>
        {
            c.walkSpeed = c.runSpeed = 0f;
            c.alarmAudioEvent = "Play_Camera_Alarm";
        }));
        Add("NPCs/Gremlin", () => Npc<GremlinController>("Gremlin", 80f, true, c => { c.walkSpeed = 2f; c.runSpeed = 5f; }));
        Add("NPCs/Grub", () => Npc<GrubController>("Grub", 60f, true, c => { c.walkSpeed = 1f; c.runSpeed = 3f; }));
        // The head's shots suck the air out of its target and bring it back.
        Add("NPCs/Head", () => Npc<HeadController>("Head", 120f, true, c =>
        {
            c.walkSpeed = 1.5f;
            c.runSpeed = 3f;
            c.GetComponent<NPCShooter>().ProjectilePrefab = prefabs["OxygenSucker"];
        }));
        Add("NPCs/Pirate", () => Npc<PirateController>("Pirate", 100f, true, c => { c.walkSpeed = 2f; c.runSpeed = 4f; }));
        // Named as the game's code reads it (BOMBSLUGS_ONLY, its kill count).
        Add("NPCs/BombSlug L1", () => Npc<BombSlugController>("BombSlug L1", 40f, false, c =>
        {
            c.walkSpeed = 1f;
            c.runSpeed = 3f;
            c.explosionPrefab = prefabs["Explosion"];
            c.fuseAudioEvent = "Play_BombSlug_Fuse";
            c.explodeAudioEvent = "Play_BombSlug_Explode";
            // It sets its bomb off close enough for the blast (4 units) to reach its target.
            c.suicideState.suicideRange = 2f;
        }));
        // The treasure bot (TREASURE_BOT): a robot that shoots nothing and carries loot in its
        // container, which the player opens as a locker's.
        Add("NPCs/TreasureBot", () => Npc<SecurityRobotController>("TreasureBot", 150f, false, c =>
        {
            c.walkSpeed = 1.5f;
            c.runSpeed = 3f;
            // The level generator puts it on the floor, with no height offset.
            OriginAtFeet(c);
            GameObject hold = Child(c.transform, "Container");
            hold.transform.localPosition = new Vector3(0f, 1.5f, 0f);
            Solid(hold, new Vector3(0.6f, 0.6f, 0.6f));
            Container container = hold.AddComponent<Container>();
            container.type = Container.Type.TREASURE_BOT;
            container.state = Container.State.CLOSED;
            container.excludeFromModuleState = true;
            hold.GetComponent<vp_Inventory>().TryGiveUnits(Content.Fuel, 2);
            hold.GetComponent<vp_Inventory>().TryGiveUnits(Content.Food, 2);
            GameObject button = Child(hold.transform, "Button");
            button.transform.localPosition = new Vector3(0f, 0f, -0.6f);
            Solid(button, ButtonSize);
            button.AddComponent<ContainerButton>();
        }));

        // The raiders' spawner that pirates following the pod leave on the ship they board: a
        // pirate now and then, up to three.
        Add("Mission/PirateSpawner", () => Spawner("PirateSpawner", 5f, 20f, 40f, "Play_Pirate_Spawn",
            new NPCSpawner.RespawnItem { spawnObject = prefabs["Pirate"], weight = 1f }));
        // The depths' enemy spawner: one of the level's enemies (its own list left empty) now and
        // then, up to three; a level script's spawners set no interval and spawn when it says.
        Add("Mission/NPCSpawner", () => Spawner("NPCSpawner", 20f, 30f, 60f, "Play_NPC_Spawn"));
        Add("Mission/WarpRoom", BuildWarpRoom);

        Add("Mission/Door", () => BuildDoor("Door", false));
        Add("Mission/SecureDoor", () => BuildDoor("SecureDoor", true));
        Add("Mission/Locker", BuildLocker);
    }

    static GameObject Add(string path, Func<GameObject> build)
    {
        GameObject prefab = Inspector.Fill(EngineLoop.Asset(build));
        Resources.Register(path, prefab);
        if (path.StartsWith("Mission/") || path.StartsWith("NPCs/")) prefabs[path.Substring(path.IndexOf('/') + 1)] = prefab;
        return prefab;
    }

    /// The hack skill of each class comes from upgrades (Stats); a new clone has level 1 of each,
    /// built without parts as the starting weapons are.
    static void GiveHackSkills(Upgrades upgrades)
    {
        string[] names = { "HackDoor_L1", "HackContainer_L1", "HackTerminal_L1", "HackTurret_L1", "HackRobot_L1" };
        upgrades.upgrades = upgrades.upgrades.Concat(names.Select(n => new Upgrade
        {
            internalName = n, workbenchTexture = Content.BlankTexture, hidden = true,
            parts = new List<PartItem>(), prerequisites = new List<string>(),
        })).ToArray();
    }

    /// Moves an NPC's body and parts a unit up, so that its origin is at its feet, not its middle.
    static void OriginAtFeet(NPCController npc)
    {
        npc.GetComponent<CapsuleCollider>().center = Vector3.up;
        foreach (Transform part in npc.transform) part.localPosition += Vector3.up;
    }

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject Pickup(vp_ItemType type, int amount)
    {
        var go = new GameObject(type.name);
        go.AddComponent<SphereCollider>().radius = 0.3f;
        InteractivePickup pickup = go.AddComponent<InteractivePickup>();
        pickup.ItemTypeObject = type;
        pickup.Amount = amount;
        return go;
    }

    static Transform SpawnPoint(Transform parent, string name)
    {
        Transform point = Child(parent, name).transform;
        point.localPosition = new Vector3(0f, 1f, -0.6f);
        return point;
    }

    static TerminalLight[] StockLights(Transform parent, int count)
    {
        Transform row = Child(parent, "StockLights").transform;
        var lights = new TerminalLight[count];
        for (int i = 0; i < count; i++)
        {
            GameObject go = Child(row, "StockLight" + i);
            go.AddComponent<MeshRenderer>();
            lights[i] = go.AddComponent<TerminalLight>();
            lights[i].defaultMaterial = LitMaterial;
            lights[i].disabedMaterial = UnlitMaterial;
        }
        return lights;
    }

    /// A terminal: the terminal component on the root; a light, the hum (AmbientAudio) and the
    /// sound source as children; one button per buttonID; a hack panel of the class given, if any.
    static GameObject MakeTerminal<T>(string name, int buttons, HackPanel.HackClass? hackClass, Action<T> setup = null) where T : Terminal
    {
        var go = new GameObject(name);
        Solid(go, new Vector3(1.2f, 1.8f, 0.5f), new Vector3(0f, 0.9f, 0f));
        T terminal = go.AddComponent<T>();
        terminal.useAudioEvent = "Play_Terminal_Use";
        MapIcon(go, name);
        Child(go.transform, "Light").AddComponent<Light>();
        GameObject hum = Child(go.transform, "Hum");
        AmbientAudio ambient = hum.AddComponent<AmbientAudio>();
        ambient.startAudioEvent = "Play_Terminal_Hum";
        ambient.stopAudioEvent = "Stop_Terminal_Hum";
        hum.AddComponent<WiseAudioPropagator>();
        for (int i = 0; i < buttons; i++)
        {
            GameObject b = Child(go.transform, "Button" + i);
            b.transform.localPosition = new Vector3(0.3f * (i - (buttons - 1) / 2f), 1.5f, -0.3f);
            Solid(b, ButtonSize);
            b.AddComponent<MeshRenderer>();
            TerminalButton button = b.AddComponent<TerminalButton>();
            button.buttonID = i;
            button.defaultMaterial = LitMaterial;
            button.selectedMaterial = SelectedMaterial;
            button.disabedMaterial = UnlitMaterial;
            button.unpoweredMaterial = UnpoweredMaterial;
            button.buttonAudioEvent = "Play_Terminal_Button";
        }
        if (hackClass != null)
            MakeHackPanel(go.transform, new Vector3(0.75f, 1.5f, -0.3f), hackClass.Value, Level(1, 3, 2, "HackTerminal", 1, "Terminal"));
        setup?.Invoke(terminal);
        return go;
    }

    public static HackPanel.HackLevelData Level(int skill, int duration, int cost, string description, int next, string objectName) =>
        new HackPanel.HackLevelData
        {
            skill = skill, duration = duration, cost = cost, successDescription = description,
            successHackLevel = next, logMessage = true, objectName = objectName, enableMesh = string.Empty,
        };

    /// An NPC spawner: up to three of its items (or the level's enemies) with a puff of smoke (or
    /// sparks and their sound, in a challenge that asks for them), the first after a delay, then
    /// between min and max seconds apart.
    static GameObject Spawner(string name, float delay, float min, float max, string audio, params NPCSpawner.RespawnItem[] items)
    {
        var go = new GameObject(name);
        go.AddComponent<WiseAudioPropagator>();
        NPCSpawner spawner = go.AddComponent<NPCSpawner>();
        spawner.respawnItems = items.ToList();
        spawner.initialSpawnDelay = delay;
        spawner.minSpawnInterval = min;
        spawner.maxSpawnInterval = max;
        spawner.respawnMax = 3;
        spawner.spawnEffect = prefabs["ExplosionSmoke"];
        spawner.spawnEffectDuration = 0.5f;
        spawner.spawnAudioEvent = audio;
        spawner.altSpawnEffect = prefabs["SpawnSparks"];
        spawner.altSpawnAdditionalAudioEvent = "Play_NPC_Spawn_Sparks";
        return go;
    }

    /// A hack panel with its button and a row of MAX_DURATION lights; levels in hack-level order.
    static HackPanel MakeHackPanel(Transform parent, Vector3 position, HackPanel.HackClass hackClass, params HackPanel.HackLevelData[] levels)
    {
        GameObject go = Child(parent, "HackPanel");
        go.transform.localPosition = position;
        HackPanel panel = go.AddComponent<HackPanel>();
        panel.hackClass = hackClass;
        panel.hackLevelData = levels;
        panel.hackButtonAudioEvent = "Play_Hack_Button";
        panel.hackProgressAudioEvent = "Play_Hack_Progress";
        panel.hackEndProgressAudioEvent = "Play_Hack_End_Progress";
        panel.hackFailureAudioEvent = "Play_Hack_Failure";
        panel.hackSuccessAudioEvent = "Play_Hack_Success";
        GameObject lights = Child(go.transform, "Lights");
        HackPanelLights row = lights.AddComponent<HackPanelLights>();
        row.rows = 1;
        row.columns = HackPanel.MAX_DURATION;
        row.xDelta = 0.04f;
        row.minX = -0.04f * (HackPanel.MAX_DURATION - 1) / 2f;
        row.yOffset = 0.15f;
        for (int i = 0; i < HackPanel.MAX_DURATION; i++)
        {
            GameObject light = Child(lights.transform, "Light" + i);
            light.transform.localPosition = new Vector3(row.minX + row.xDelta * i, row.yOffset, row.minZ);
            light.AddComponent<MeshRenderer>();
            HackPanelLight bulb = light.AddComponent<HackPanelLight>();
            bulb.unhackedMaterial = UnlitMaterial;
            bulb.hackingMaterial = SelectedMaterial;
            bulb.hackedMaterial = LitMaterial;
        }
        panel.hackLightsParent = lights;
        GameObject b = Child(go.transform, "Button");
        Solid(b, ButtonSize);
        b.AddComponent<MeshRenderer>();
        HackPanelButton button = b.AddComponent<HackPanelButton>();
        button.hackPanel = panel;
        button.defaultMaterial = LitMaterial;
        button.selectedMaterial = SelectedMaterial;
        button.unhackableMaterial = UnlitMaterial;
        button.hackingMaterial = UnpoweredMaterial;
        panel.hackButton = button;
        return panel;
    }

    /// A hazard zone: damage (or, for radiation, a dose) on entering and every second inside.
    static GameObject DamageZone(string name, vp_DamageInfo.DamageType type, float radius, float initial, float damage, string enter, string exit)
    {
        var go = new GameObject(name);
        Volume(go, radius);
        MapIcon(go, type.ToString());
        PeriodicDamageZone zone = go.AddComponent<PeriodicDamageZone>();
        zone.damageType = type;
        zone.initialDamage = initial;
        zone.damage = damage;
        zone.damagePeriod = 1f;
        zone.maxRadiation = type == vp_DamageInfo.DamageType.Radiation ? 10f : -1f;
        zone.audioEnterEvent = enter;
        zone.audioExitEvent = exit;
        return go;
    }

    // Surfaces: what hits and footsteps make of them. Metal is the default of every surface;
    // grating takes no mines.
    public static vp_ImpactEvent BulletImpact, Footstep;
    public static FL_SurfaceType Metal, Grate;

    static void BuildSurfaces()
    {
        BulletImpact = new vp_ImpactEvent { name = "BulletImpact" };
        Footstep = new vp_ImpactEvent { name = "Footstep" };
        GameObject sparks = Add("Mission/Sparks", () => Effect("Sparks", 0.2f));
        Metal = new FL_SurfaceType { name = "Metal" };
        Metal.ImpactFXs.Add(Impact(BulletImpact, "Play_Impact_Metal", sparks));
        Metal.ImpactFXs.Add(Impact(Footstep, "Play_Footstep_Metal", null));
        Grate = new FL_SurfaceType { name = "Grate", canAttachMines = false };
        Grate.ImpactFXs.Add(Impact(BulletImpact, "Play_Impact_Grate", sparks));
        Grate.ImpactFXs.Add(Impact(Footstep, "Play_Footstep_Grate", null));
        Add("Mission/SurfaceManager", () =>
        {
            var go = new GameObject("SurfaceManager");
            go.AddComponent<FL_SurfaceManager>().DefaultSurfaceType = Metal;
            return go;
        });
        // A grating panel of floor, two units square, its top a little above the floor it lies on.
        Add("Mission/Grate", () =>
        {
            var go = new GameObject("Grate");
            Solid(go, new Vector3(2f, 0.1f, 2f));
            FL_SurfaceIdentifier surface = go.AddComponent<FL_SurfaceIdentifier>();
            surface.SurfaceType = Grate;
            surface.canAttachMines = false;
            return go;
        });
    }

    static FL_SurfaceType.ImpactFX Impact(vp_ImpactEvent impact, string audioEvent, GameObject spawned)
    {
        var effect = new FL_Effect { name = impact.name + "_" + audioEvent, audioEvent = audioEvent };
        if (spawned != null) effect.Objects.m_Objects.Add(new vp_Effect.SpawnedObject { Prefab = spawned });
        return new FL_SurfaceType.ImpactFX { ImpactEvent = impact, Effect = effect };
    }

    /// The rifter and the shield: the weapon types that are not firearms of Content.
    public static FL_UnitBankType Rifter, Shield;

    /// The player's weapons get what they shoot (the dart gun darts, the grenade thrower grenades,
    /// the mine thrower mines, thrown from clear of the player's own box, the rad dart gun rad darts),
    /// the sound source the shooters look for, and the two special weapons: the rifter (a tool: it
    /// takes an NPC away and puts it back where the player looks) and the shield (a secondary: it
    /// reflects shots).
    static void ArmPlayer(GameObject player) => EngineLoop.Asset(() =>
    {
        Transform camera = player.GetComponentInChildren<FL_FPCamera>().transform;
        if (!player.GetComponentsInChildren<WiseAudioPropagator>(true).Any(p => p.environmentBusPrefix == "Weapons_"))
            camera.gameObject.AddComponent<WiseAudioPropagator>().environmentBusPrefix = "Weapons_";
        foreach (FL_FPWeaponShooter shooter in camera.GetComponentsInChildren<FL_FPWeaponShooter>(true))
        {
            if (shooter.name == Content.DartGun.name) shooter.ProjectilePrefab = prefabs["PoisonDart"];
            if (shooter.name == Content.GrenadeThrower.name) shooter.ProjectilePrefab = prefabs["Grenade"];
            if (shooter.name == Content.MineThrower.name) { shooter.ProjectilePrefab = prefabs["Mine"]; shooter.projectileOffset = new Vector3(0f, 0f, 0.8f); }
            if (shooter.name == Content.RadDartGun.name) shooter.ProjectilePrefab = prefabs["RadDart"];
        }

        Rifter = new FL_UnitBankType { name = "Rifter", DisplayName = "Rifter", Unit = Content.TeleporterCharge, Capacity = 3, HUDIcon = Content.BlankSprite };
        Shield = new FL_UnitBankType { name = "Shield", DisplayName = "Shield", Unit = Content.PowerPack, Capacity = 10, HUDIcon = Content.BlankSprite };
        FL_PlayerInventory inventory = player.GetComponent<FL_PlayerInventory>();
        inventory.weaponTypes = inventory.weaponTypes.Concat(new[] { Rifter, Shield }).ToArray();
        EquipmentSlots slots = player.GetComponent<EquipmentSlots>();
        slots.slots[1].itemTypes.Add(Shield);
        slots.slots[2].itemTypes.Add(Rifter);

        GameObject rifter = PlayerWeapon(camera, Rifter);
        WeaponRifter rift = rifter.AddComponent<WeaponRifter>();
        rift.ProjectilePrefab = Add("Mission/RifterShot", () => { var go = new GameObject("RifterShot"); go.AddComponent<RifterRemover>(); return go; });
        rift.previewPrefab = Add("Mission/RiftPreview", () => { var go = new GameObject("RiftPreview"); go.AddComponent<SpriteRenderer>(); return go; });
        rift.ProjectileFiringRate = 0.5f;
        GameObject model = Child(rifter.transform, "Model");
        model.AddComponent<SpriteRenderer>();
        model.AddComponent<RifterAnimator>();
        rifter.GetComponent<FL_FPWeapon>().WeaponModel = model;

        GameObject shield = PlayerWeapon(camera, Shield);
        FL_FPWeaponShield guard = shield.AddComponent<FL_FPWeaponShield>();
        guard.shieldMeshObject = Child(shield.transform, "ShieldMesh");
        guard.shieldColliderObject = Child(shield.transform, "ShieldCollider");
        guard.shieldColliderObject.transform.localPosition = new Vector3(0f, 0f, 0.8f);
        guard.shieldColliderObject.AddComponent<SphereCollider>().radius = 0.8f;
        guard.shieldColliderObject.layer = FL_Layer.LocalPlayer;
        guard.shieldColliderObject.AddComponent<ShieldDamageHandler>();
        guard.fireAudioEvent = "Play_Shield_Start";
        guard.stopFireAudioEvent = "Play_Shield_Stop";
        Inspector.Fill(player);
        return player;
    });

    static GameObject PlayerWeapon(Transform camera, FL_UnitBankType type)
    {
        GameObject go = Child(camera, type.name);
        go.layer = FL_Layer.Weapon;
        go.AddComponent<vp_ItemIdentifier>().Type = type;
        go.AddComponent<FL_FPWeapon>().WeaponType = FL_FPWeapon.Type.Custom;
        return go;
    }

    /// An NPC: its brain (the controller, with a fresh copy of each state it declares), the
    /// pathfinding mover, its health, sound, room tracking, sight, the door opener and its sprite; a
    /// shooter on its root (NPCController.Shoot sends Fire to its own object) for those that shoot.
    /// Its origin is its middle, a unit above its feet, where the level generator and the spawners
    /// put it (they raise it by half its height).
    static GameObject Npc<T>(string name, float health, bool shoots, Action<T> setup) where T : NPCController
    {
        var go = new GameObject(name);
        go.tag = "Enemy";
        go.layer = FL_Layer.Entity;
        go.AddComponent<CapsuleCollider>();
        // A body the pathfinding moves, not physics, as trigger volumes need to feel it.
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        go.AddComponent<Seeker>();
        RVOController mover = go.AddComponent<RVOController>();
        mover.height = 2f;
        go.AddComponent<WiseAudioPropagator>();
        go.AddComponent<RoomTracker>();
        go.AddComponent<VisionState>();
        go.AddComponent<DoorOpener>();
        go.AddComponent<ScrambleHandler>();
        go.AddComponent<RadiationHandler>().radiationSourcePrefab = prefabs["SmallRadiation"].GetComponent<PeriodicDamageZone>();
        NPCDamageHandler damage = go.AddComponent<NPCDamageHandler>();
        damage.MaxHealth = damage.CurrentHealth = health;
        // What it breaks into as it dies.
        go.AddComponent<GibGenerator>().gibPrefabs = new[] { prefabs["Gib"] };
        GameObject sprite = Child(go.transform, "Sprite");
        sprite.AddComponent<SpriteRenderer>().sprite = Content.BlankSprite;
        sprite.AddComponent<FL_Animator>();
        if (shoots)
        {
            GameObject muzzle = Child(go.transform, "Muzzle");
            muzzle.transform.localPosition = new Vector3(0f, 0.2f, 0.5f);
            NPCShooter shooter = go.AddComponent<NPCShooter>();
            shooter.ProjectilePrefab = prefabs["NPCBullet"];
            shooter.ProjectileSpawnPoint = muzzle;
            shooter.ProjectileSpread = 2f;
            shooter.ProjectileFiringRate = 0.5f;
            shooter.fireAudioEvent = "Play_NPC_Fire";
        }
        T controller = go.AddComponent<T>();
        if (controller.idleState == null) controller.idleState = new IdleState();
        foreach (System.Reflection.FieldInfo f in typeof(T).GetFields())
            if (typeof(NPCState).IsAssignableFrom(f.FieldType) && f.GetValue(controller) == null)
                f.SetValue(controller, Activator.CreateInstance(f.FieldType));
        foreach (System.Reflection.FieldInfo f in typeof(T).GetFields())
            if (f.GetValue(controller) is StunState stun) stun.stunDamageStatePrefab = prefabs["StunSparks"].GetComponent<StunDamageState>();
        // Its health bar, above it: the share of health left and its name (a boss's own).
        GameObject bar = Child(go.transform, "HealthBar");
        bar.transform.localPosition = new Vector3(0f, 1.3f, 0f);
        HealthBar healthBar = bar.AddComponent<HealthBar>();
        GameObject fill = Child(bar.transform, "Fill");
        fill.AddComponent<SpriteRenderer>().sprite = Content.Picture("HealthBar");
        healthBar.fill = fill.transform;
        healthBar.nameText = Child(bar.transform, "Name").AddComponent<TMPro.TextMeshPro>();
        controller.rotationSpeed = 360f;
        controller.damageAudioEvent = "Play_" + name + "_Damage";
        controller.deathAudioEvent = "Play_" + name + "_Death";
        setup(controller);
        return go;
    }

    /// A moving projectile: speed in units a second, damage on a hit.
    static GameObject Projectile<T>(string name, float speed, float damage, Action<T> setup) where T : Projectile
    {
        var go = new GameObject(name);
        T projectile = go.AddComponent<T>();
        projectile.speed = speed;
        projectile.damage = damage;
        projectile.radius = 0.1f;
        projectile.hitFeedbackAudioEvent = "Play_Player_Hit_Feedback";
        projectile.ImpactEvent = BulletImpact;
        setup(projectile);
        return go;
    }

    /// A dart's trail, cleared each time the projectile comes alive (ClearTrailRenderer).
    static void Trail(GameObject go)
    {
        go.AddComponent<TrailRenderer>();
        go.AddComponent<ClearTrailRenderer>();
    }

    /// A one-off visual effect: particles for a while, then the object removes itself.
    static GameObject Effect(string name, float duration)
    {
        var go = new GameObject(name);
        ParticleSystem particles = go.AddComponent<ParticleSystem>();
        particles.loop = false;
        particles.duration = duration;
        particles.lifetime = 0.5f;
        go.AddComponent<AutoDestroyParticle>();
        return go;
    }

    /// A warp room: the zone that holds what stands in the room (an enemy of the level, or a
    /// gremlin, is put there), and the terminal on a console (the terminal finds the zone two
    /// levels up). The zone locks the doors of the module that holds the room.
    static GameObject BuildWarpRoom()
    {
        var room = new GameObject("WarpRoom");
        GameObject zone = Child(room.transform, "Zone");
        Volume(zone, 2.5f);
        zone.AddComponent<WarpZone>().defaultNPCPrefab = prefabs["Gremlin"];
        GameObject console = Child(room.transform, "Console");
        console.transform.localPosition = new Vector3(0f, 0f, 4f);
        GameObject terminal = MakeTerminal<WarpRoomTerminal>("WarpRoomTerminal", 1, HackPanel.HackClass.TERMINAL, t => t.warpEffect = prefabs["WarpEffect"]);
        terminal.transform.SetParent(console.transform, false);
        return room;
    }

    /// A door across a passage along its z: a sliding leaf two units wide (an FL_Mover between its
    /// closed and open waypoints), the volume in which door openers open it, the portal between
    /// the rooms it joins, a panel on each side to the right of the leaf and a hack panel on its
    /// left at the front (level 0 unlocks, 1 locks).
    static GameObject BuildDoor(string name, bool secure)
    {
        var go = new GameObject(name);
        Volume(go, 2f, new Vector3(0f, 1f, 0f));
        Door door = go.AddComponent<Door>();
        door.secure = secure;
        // Some doors start open, some locked (a hack opens them); a secure door more often.
        door.startOpen = secure ? 0f : 0.2f;
        door.startLocked = secure ? 0.5f : 0.15f;
        GameObject path = Child(go.transform, "Path");
        Child(path.transform, "Closed");
        Child(path.transform, "Open").transform.localPosition = new Vector3(0f, 2.8f, 0f);
        GameObject leaf = Child(go.transform, "Leaf");
        Solid(leaf, new Vector3(2f, 2.8f, 0.2f), new Vector3(0f, 1.4f, 0f));
        FL_Mover mover = leaf.AddComponent<FL_Mover>();
        mover.PathWaypoints = path.transform;
        mover.MoveSpeed = 4f;
        Child(go.transform, "Portal").AddComponent<Portal>();
        // Its mark on the ship's map, drawn above the rooms while open, below them while shut.
        door.mapShape = MapShape(go.transform, new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f));
        door.openLayer = 2;
        door.closedLayer = 0;
        for (int side = -1; side <= 1; side += 2)
        {
            GameObject p = Child(go.transform, side < 0 ? "PanelFront" : "PanelBack");
            p.transform.localPosition = new Vector3(1.3f, 1.5f, 0.3f * side);
            Solid(p, ButtonSize);
            p.AddComponent<DoorPanel>().pressAudioEvent = "Play_Door_Button";
        }
        MakeHackPanel(go.transform, new Vector3(-1.3f, 1.5f, -0.3f), HackPanel.HackClass.DOOR, Level(1, 3, 2, "Unlock", 1, name), Level(1, 2, 1, "Lock", 0, name));
        return go;
    }

    /// A shape of the ship's map through its points (children of the shape, where they are given).
    public static TORVATRA.DMMapShape MapShape(Transform parent, params Vector3[] points)
    {
        TORVATRA.DMMapShape shape = Child(parent, "MapShape").AddComponent<TORVATRA.DMMapShape>();
        shape.layer = 1;
        for (int i = 0; i < points.Length; i++)
        {
            GameObject point = Child(shape.transform, "Point" + i);
            point.transform.localPosition = points[i];
            TORVATRA.DMMapPoint mark = point.AddComponent<TORVATRA.DMMapPoint>();
            mark.parentShape = shape;
            shape.points.Add(mark);
        }
        return shape;
    }

    /// A locker: a container (closed, holding nothing until Module.init fills it) with its open
    /// button and a hack panel (level 0 unlocks).
    static GameObject BuildLocker()
    {
        var go = new GameObject("Locker");
        Solid(go, new Vector3(1f, 2f, 0.6f), new Vector3(0f, 1f, 0f));
        go.AddComponent<vp_Inventory>();
        go.AddComponent<Container>().state = Container.State.CLOSED;
        go.AddComponent<WiseAudioPropagator>();
        MapIcon(go, "Locker");
        GameObject b = Child(go.transform, "Button");
        b.transform.localPosition = new Vector3(0f, 1.5f, -0.35f);
        Solid(b, ButtonSize);
        b.AddComponent<ContainerButton>();
        MakeHackPanel(go.transform, new Vector3(0.75f, 1.5f, -0.3f), HackPanel.HackClass.CONTAINER, Level(1, 3, 2, "Unlock", 1, "Locker"));
        return go;
    }
}
