// The mission scenes: ColdOpen_Ship (the first run's tutorial that New Game ends in), the ship
// levels of LevelContent (each populated by its level generator from the campaign's level instance
// when boarded), and the Void Ark (the hub between runs). Each holds the kept managers (a later
// copy removes itself), a player, the pause menu, the console, the immediate-mode UI camera, the
// map, the pathfinding graph and the surface manager, the ship's dressing (lighting, colours,
// tableaux, level info) and its mission; the player they run with has its HUD switched on
// (ShipHUD). Their props and NPCs are MissionPrefabs'.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

static class ShipScenes
{
    public const string ColdOpen = "ColdOpen_Ship";
    public const string VoidArk = "VoidArk";

    /// The hull material the ship's renderers share; the colour selector paints it.
    public static Material Hull;

    public static void Register()
    {
        Hull = new Material { name = "Hull" };
        ShipParts.LightFitting = EngineLoop.Asset(() =>
        {
            GameObject fitting = ShipParts.Make("LightFitting");
            fitting.AddComponent<MeshRenderer>();
            return fitting;
        });
        SceneManager.Register(ColdOpen, Inspector.Scene(BuildColdOpen));
        foreach (LevelContent.ShipSpec ship in LevelContent.Ships)
            SceneManager.Register(ship.scene, Inspector.Scene(() => BuildShip(ship)));
        SceneManager.Register(VoidArk, Inspector.Scene(BuildVoidArk));
    }

    /// What every mission scene holds.
    static void MissionBase(Vector3 playerPosition, LevelInfo.Data info)
    {
        SceneParts.Options();
        SceneParts.PlatformManager();
        PlayerPersistence copy = PlayerPrefab.Place(playerPosition);
        SceneParts.Campaign();
        SceneParts.PauseMenu();
        SceneParts.ControllerWatcher();
        SceneParts.ConsoleCommands();
        SceneParts.UICamera();

        MissionPrefabs.Place("Navigation", Vector3.zero);
        MissionPrefabs.Place("SurfaceManager", Vector3.zero);
        ShipParts.Make("Map").AddComponent<TORVATRA.DMMap>().canvas = ShipParts.Make("MapCanvas").AddComponent<Canvas>();

        ShipParts.Make("LevelInfo").AddComponent<LevelInfo>().data = info;
        Dressing();

        ShipHUD.SwitchFor(copy, true);
    }

    /// The ship's dressing: lighting modes over the rooms' light volumes, the organisation's colours
    /// on the shared ship materials, the tableau sets, and the camera of the vista outside, which
    /// turns as the player's view does.
    static void Dressing()
    {
        GameObject go = ShipParts.Make("ShipDressing");
        GameObject vista = ShipParts.Make("VistaCamera", go.transform);
        vista.layer = FL_Layer.Vista;
        vista.AddComponent<Camera>();
        vista.AddComponent<VistaCamera>().fovScale = 1f;
        ShipLightingManager lighting = go.AddComponent<ShipLightingManager>();
        lighting.lightMeshMaterials = new ShipLightingLightMeshMaterials
        {
            On = new Material { name = "LightOn" }, Dim = new Material { name = "LightDim" },
            Off = new Material { name = "LightOff" }, Emergecy = new Material { name = "LightEmergency" },
        };
        lighting.flickerOnAudio = "Play_Light_Flicker_On";
        lighting.flickerOffAudio = "Play_Light_Flicker_Off";

        ShipMaterialSelector colours = go.AddComponent<ShipMaterialSelector>();
        colours.ships = new List<ShipMaterialSelector.ShipMaterial>();
        foreach (string colour in new[] { "Alpha", "Bravo", "Charlie", "Delta", "Echo", "Foxtrot", "Golf", "Hotel", "India" })
            colours.ships.Add(new ShipMaterialSelector.ShipMaterial
            {
                name = colour,
                materialSwaps = new List<ShipMaterialSelector.MaterialSwap>
                {
                    new ShipMaterialSelector.MaterialSwap { source = Paint("Hull" + colour, (colour[0] - 'A') / 9f), dest = Hull },
                },
            });

        ShipTableauManager tableaux = go.AddComponent<ShipTableauManager>();
        tableaux.totalTableauSets = new List<ShipTableauManager.totalTableauSet>
        {
            new ShipTableauManager.totalTableauSet
            {
                name = "Party", tableauSpawnPrefabs = new List<GameObject> { Prop("Balloons") },
                enemySpawnPrefabs = new List<GameObject> { Prop("PartyHat") }, lootSpawnPrefabs = new List<GameObject> { Prop("Cake") },
            },
        };
    }

    /// A faction's paint: a material whose hue is its colour.
    static Material Paint(string name, float hue)
    {
        var material = new Material { name = name };
        material.SetFloat("_Hue", hue);
        return material;
    }

    static GameObject Prop(string name) => EngineLoop.Asset(() => ShipParts.Make(name));

    /// A module of a ship: its room (a lit volume), its containers, spawn points, machinery, the
    /// door to the next and its fixed fittings. Its spawn points, for the level generator: three
    /// enemies' (and enemy spawners'), a raiders' pirate spawner's, the terminals' two on the back
    /// wall (facing the room), a turret's and a camera's in the back corners, a security robot's in
    /// a front corner, a turret's by the left wall for FORCED_TURRETS, one of each size of radiation
    /// and two more hazards' on the floor. An airlock (ShipEntry) holds an exit point and its door.
    static Module Module(Transform ship, LevelContent.ModuleSpec spec, ShipOrganization org)
    {
        GameObject go = ShipParts.Make(spec.name, ship, spec.position);
        Transform t = go.transform;
        Module module = go.AddComponent<Module>();
        module.id = spec.id;
        module.moduleName = spec.name;
        module.lootTable = spec.loot;
        module.org = org;
        ShipParts.Room(t, spec.name + "Room", Vector3.zero, new Vector3(10f, 4f, 10f), entry: spec.id == 0);
        if (spec.name == "ShipEntry")
        {
            // An airlock: the ship's exit point and its door on, nothing else.
            ShipParts.SpawnPoint(t, new Vector3(4f, 0f, -4f), SpawnPoint.Category.Exit);
            ShipParts.Door(t, spec.name + "Door", new Vector3(6f, 0f, 0f));
            return module;
        }
        for (int i = 0; i < spec.containers; i++)
            ShipParts.Container(t, "Container" + i, new Vector3(-3f + 3f * i, 0f, 3f));
        for (int i = 0; i < spec.lootSpawns; i++)
            ShipParts.SpawnPoint(t, new Vector3(-3f + 2f * i, 0f, -3f), SpawnPoint.Category.Loot, SpawnPoint.Category.Tableau);
        ShipParts.SpawnPoint(t, new Vector3(3f, 0f, -3f), SpawnPoint.Category.Enemy);
        ShipParts.SpawnPoint(t, new Vector3(-2.5f, 0f, 1.5f), SpawnPoint.Category.Enemy);
        ShipParts.SpawnPoint(t, new Vector3(2f, 0f, 1.5f), SpawnPoint.Category.Enemy);
        ShipParts.SpawnPoint(t, new Vector3(-3.5f, 0f, 2f), SpawnPoint.Category.PirateSpawner);
        ShipParts.SpawnPoint(t, new Vector3(3f, 0f, 0f), SpawnPoint.Category.Consumable);
        ShipParts.SpawnPoint(t, new Vector3(-1.5f, 0f, 4.4f), SpawnPoint.Category.Terminal);
        ShipParts.SpawnPoint(t, new Vector3(1.5f, 0f, 4.4f), SpawnPoint.Category.Terminal);
        ShipParts.SpawnPoint(t, new Vector3(4.4f, 0f, 4.4f), SpawnPoint.Category.Turret).transform.localRotation = Quaternion.Euler(0f, 225f, 0f);
        // A turret's that only FORCED_TURRETS fills.
        SpawnPoint forced = ShipParts.SpawnPoint(t, new Vector3(-4.4f, 0f, -2.5f), SpawnPoint.Category.Turret);
        forced.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
        forced.forceViaShipTrait = true;
        ShipParts.SpawnPoint(t, new Vector3(-4.4f, 2f, 4.4f), SpawnPoint.Category.Camera).transform.localRotation = Quaternion.Euler(0f, 135f, 0f);
        ShipParts.SpawnPoint(t, new Vector3(4.4f, 0f, -4.4f), SpawnPoint.Category.SecurityBot).transform.localRotation = Quaternion.Euler(0f, 315f, 0f);
        ShipParts.SpawnPoint(t, new Vector3(-4.2f, 0f, -0.5f), SpawnPoint.Category.Radiation);
        ShipParts.SpawnPoint(t, new Vector3(1f, 0f, -4.4f), SpawnPoint.Category.SmallRadiation);
        ShipParts.SpawnPoint(t, new Vector3(-2f, 0f, -4.4f), SpawnPoint.Category.FloorRadiation);
        ShipParts.SpawnPoint(t, new Vector3(4.2f, 0f, -1.5f), SpawnPoint.Category.FloorRadiation);
        ShipParts.SpawnPoint(t, new Vector3(0f, 0f, 4.6f), SpawnPoint.Category.Tableau);
        // The module's machinery, moving at the higher quality levels, set down on the floor.
        ShipQualitySelector machinery = ShipParts.Make("Machinery", t, new Vector3(-4f, 1f, 0f)).AddComponent<ShipQualitySelector>();
        machinery.gameObject.AddComponent<PlaceOnGround>();
        machinery.StaticAsset = ShipParts.Make("StaticMachinery", machinery.transform);
        machinery.DynamicAsset = ShipParts.Make("DynamicMachinery", machinery.transform);
        // The door out to the next module, between the two rooms.
        Door door = ShipParts.Door(t, spec.name + "Door", new Vector3(6f, 0f, 0f));
        if (spec.name == "Powerplant")
            ShipParts.Place("PowerTerminal", t, "PowerTerminal", new Vector3(4.4f, 0f, 2f)).transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
        foreach (string fitting in spec.fittings)
            ShipParts.Fitting(t, fitting, door);
        return module;
    }

    /// A ship level: its modules from the level content, the player's arrival, the exit and the
    /// van bay in the first, a far exit in the last (or the exits in its airlocks), and the level
    /// generator with the level's spawn groups; the guide-dialog mission.
    static void BuildShip(LevelContent.ShipSpec spec)
    {
        MissionBase(Vector3.zero, spec.info);
        GameObject ship = ShipParts.Make("Ship");
        foreach (LevelContent.ModuleSpec module in spec.modules)
            Module(ship.transform, module, spec.info.shipOrganization);
        Transform first = ship.transform.GetChild(0);
        ShipParts.SpawnPoint(first, new Vector3(0f, 0f, -1f), SpawnPoint.Category.Player);
        // The exits are its airlocks' (ShipEntry modules), else by the arrival and, far from it in
        // the last module, the alternative exit.
        if (!System.Array.Exists(spec.modules, m => m.name == "ShipEntry"))
        {
            ShipParts.SpawnPoint(first, new Vector3(-4f, 0f, -4f), SpawnPoint.Category.Exit);
            ShipParts.SpawnPoint(ship.transform.GetChild(spec.modules.Length - 1), new Vector3(-4f, 0f, -4f), SpawnPoint.Category.Exit);
        }

        // Where the cleaners park their van when the ship has cleaning bots.
        ShipParts.Make("VanBay", first, new Vector3(-4f, 0f, 4f)).AddComponent<TydyVanSpawner>().tydyVanPrefab = Prop("TydyVan");

        LevelGenerator generator = ShipParts.Make("LevelGenerator").AddComponent<LevelGenerator>();
        generator.spawnGroups = spec.spawnGroups;
        // The optional tableaux go on what tableau points the modules' loot left free.
        ShipParts.Make("Tableaux").AddComponent<ShipTableauOptions>().Options = new List<GameObject> { Prop("Poster"), Prop("Plant") };

        GenericMission mission = ShipParts.Make("Mission").AddComponent<GenericMission>();
        mission.pistolType = Content.Pistol;
    }

    static LevelInfo.Data ColdOpenInfo() => new LevelInfo.Data
    {
        shipClass = "Freighter", defaultShipName = "Cold Comfort", shipOrganization = ShipOrganization.WCG, noFuelObjective = true,
    };

    /// The cold open: a short freighter of rooms along x. The player wakes in the cryo room, learns
    /// doors and the map at a terminal in the corridor east of it, finds the printer in the hold
    /// and is ambushed on the way back to the exit, behind the secure door west of the cryo room.
    /// Each zone lies on that walk where its hint belongs, none where the player wakes.
    static void BuildColdOpen()
    {
        MissionBase(Vector3.zero, ColdOpenInfo());
        GameObject ship = ShipParts.Make("Ship");
        Transform crew = ShipParts.Make("Crew", ship.transform).transform;
        crew.gameObject.AddComponent<Module>().moduleName = "Crew";
        ShipParts.Room(crew, "Cryo", Vector3.zero, new Vector3(8f, 4f, 8f), entry: true);
        ShipParts.Door(crew, "CryoDoor", new Vector3(4f, 0f, 0f));
        ShipParts.Room(crew, "Corridor", new Vector3(10f, 0f, 0f), new Vector3(12f, 3f, 4f));
        MapTerminal terminal = ShipParts.MapTerminal(crew, new Vector3(10f, 0f, 1.5f));

        Transform cargo = ShipParts.Make("Cargo", ship.transform, new Vector3(22f, 0f, 0f)).transform;
        cargo.gameObject.AddComponent<Module>().moduleName = "Cargo";
        ShipParts.Room(cargo, "Hold", Vector3.zero, new Vector3(12f, 5f, 12f));
        Container printer = ShipParts.Container(cargo, "PrinterContainer", new Vector3(4f, 0f, 4f), "PrinterContainerButton");
        printer.excludeFromModuleState = true;
        printer.GetComponent<vp_Inventory>().TryGiveUnits(Content.ProgressParts[0][0], 1);
        ShipParts.Container(cargo, "Locker", new Vector3(-4f, 0f, 4f)).excludeFromModuleState = true;

        Transform dock = ShipParts.Make("Dock", ship.transform, new Vector3(-8f, 0f, 0f)).transform;
        dock.gameObject.AddComponent<Module>().moduleName = "Airlock";
        ShipParts.Room(dock, "Airlock", Vector3.zero, new Vector3(8f, 4f, 8f));
        Door secure = ShipParts.Door(dock, "SecureDoor", new Vector3(4f, 0f, 0f), secure: true);
        GameObject stev = ShipParts.Exit("STEV", dock, new Vector3(-3f, 0f, 0f));

        Transform zones = ShipParts.Make("Zones").transform;
        ShipParts.Zone(zones, "OpenPromptZone", new Vector3(3f, 0f, 0f));
        ShipParts.Zone(zones, "UnlockPromptZone", new Vector3(-2.5f, 0f, 0f), 1.5f);
        ShipParts.Zone(zones, "MapPromptZone", new Vector3(8f, 0f, 0f));
        ShipParts.Zone(zones, "CombatWarningPromptZone", new Vector3(14f, 0f, 0f));
        ShipParts.Zone(zones, "MinimapPromptZone", new Vector3(18f, 0f, 0f));
        ShipParts.Zone(zones, "ContainerPromptZone", new Vector3(24f, 0f, 2f));
        ShipParts.Zone(zones, "DangerPromptZone", new Vector3(12f, 0f, 0f));
        ShipParts.Zone(zones, "DockedPromptZone", new Vector3(3f, 0f, 0f));
        ShipParts.Zone(zones, "AmbushPromptZone", new Vector3(-7f, 0f, 0f));
        ShipParts.Zone(zones, "ExitPromptZone", new Vector3(-2.5f, 0f, 0f), 1.5f);

        ColdOpenMission mission = ShipParts.Make("Mission").AddComponent<ColdOpenMission>();
        mission.objectivePart = Content.ProgressParts[0][0];
        mission.playerArrowIcon = ShipParts.Icon(mission.transform, "PlayerArrow");
        mission.cubesArrowIcon = ShipParts.Icon(cargo, "CubesArrow");
        mission.exitArrowIcon = ShipParts.Icon(dock, "ExitArrow");
        mission.secureDoor = secure;
        mission.piratePrefab = MissionPrefabs.Get("Pirate").GetComponent<PirateController>();
        mission.pirate1Spawn = ShipParts.Make("Pirate1Spawn", dock, new Vector3(-2f, 0f, 2f));
        mission.pirate2Spawn = ShipParts.Make("Pirate2Spawn", dock, new Vector3(-2f, 0f, -2f));
        mission.stev = stev;
        // The tutorial's doors start shut and unlocked.
        foreach (Door door in ship.GetComponentsInChildren<Door>()) door.startOpen = door.startLocked = 0f;
    }

    static LevelInfo.Data VoidArkInfo() => new LevelInfo.Data
    {
        shipClass = "Void Ark", defaultShipName = "Void Ark", shipOrganization = ShipOrganization.NONE, noFuelObjective = true,
    };

    /// The Void Ark, the hub between runs: the cryo bay the clone thaws in, the property room with
    /// the PAL that hands the loadout back, the bridge (BACS, the FTL drive, the HR socket) and the
    /// STEV bay the runs launch from. Its mission's own inventory is the loadout a clone is given.
    static void BuildVoidArk()
    {
        MissionBase(Vector3.zero, VoidArkInfo());
        GameObject ship = ShipParts.Make("Ship");
        Transform cryo = ShipParts.Make("Cryo", ship.transform).transform;
        cryo.gameObject.AddComponent<Module>().moduleName = "Cryo";
        ShipParts.Room(cryo, "CryoBay", Vector3.zero, new Vector3(8f, 4f, 8f), entry: true);
        SpawnPoint cryoSpawn = ShipParts.SpawnPoint(cryo, new Vector3(0f, 0f, -2f));

        Transform property = ShipParts.Make("Property", ship.transform, new Vector3(10f, 0f, 0f)).transform;
        Module propertyModule = property.gameObject.AddComponent<Module>();
        propertyModule.moduleName = "Property";
        ShipParts.Room(property, "PropertyRoom", Vector3.zero, new Vector3(8f, 4f, 8f));
        ShipParts.Container(property, "PropertyLocker", new Vector3(2f, 0f, 3f));
        GameObject pal = ShipParts.Make("PAL", property, new Vector3(-2f, 0f, 3f));
        ShipParts.Button(pal.transform, "PALButton", new Vector3(0f, 1.5f, 0f));
        ShipParts.Zone(property, "PALPromptZone", Vector3.zero);

        Transform bridge = ShipParts.Make("Bridge", ship.transform, new Vector3(20f, 0f, 0f)).transform;
        bridge.gameObject.AddComponent<Module>().moduleName = "Bridge";
        ShipParts.Room(bridge, "BridgeRoom", Vector3.zero, new Vector3(10f, 4f, 10f));
        Door bridgeDoor = ShipParts.Door(bridge, "BridgeDoor", new Vector3(-5f, 0f, 0f));
        ShipParts.Button(bridge, "BACSButton", new Vector3(0f, 1.5f, 4f));
        ShipParts.Button(bridge, "FTLButton", new Vector3(3f, 1.5f, 4f));
        Door hrDoor = ShipParts.Door(bridge, "HRDoor", new Vector3(5f, 0f, 0f));
        ShipParts.Button(bridge, "HRButton", new Vector3(4f, 1.5f, -4f));
        GameObject hrUnit = ShipParts.Make("HRUnit", bridge, new Vector3(7f, 0f, 0f));
        ShipParts.Button(hrUnit.transform, "HRUnitButton", new Vector3(0f, 1.5f, 0f));
        hrUnit.SetActive(false);
        GameObject hrExplosion = ShipParts.Make("HRExplosion", bridge, new Vector3(7f, 0f, 0f));
        hrExplosion.SetActive(false);

        Transform stevBay = ShipParts.Make("STEVBay", ship.transform, new Vector3(-10f, 0f, 0f)).transform;
        stevBay.gameObject.AddComponent<Module>().moduleName = "STEV Bay";
        ShipParts.Room(stevBay, "Launch", Vector3.zero, new Vector3(8f, 4f, 8f));
        Door stevDoor = ShipParts.Door(stevBay, "STEVDoor", new Vector3(4f, 0f, 0f));
        SpawnPoint stevSpawn = ShipParts.SpawnPoint(stevBay, new Vector3(-2f, 0f, 0f));
        ShipParts.Button(stevBay, "STEVButton", new Vector3(-3f, 1.5f, 2f));

        GameObject go = ShipParts.Make("Mission");
        VoidArkMission mission = go.AddComponent<VoidArkMission>();
        vp_Inventory loadout = go.AddComponent<vp_Inventory>();
        loadout.InternalUnitBanks.AddRange(new[]
        {
            new vp_UnitBankInstance(Content.Fuel, 1), new vp_UnitBankInstance(Content.Food, 2), new vp_UnitBankInstance(Content.Nanobot, 5),
            new vp_UnitBankInstance(Content.PistolBullet, 12), new vp_UnitBankInstance(Content.ShotgunShell, 4), new vp_UnitBankInstance(Content.PoisonDart, 4),
        });
        mission.cryoSpawn = cryoSpawn;
        mission.STEVSpawn = stevSpawn;
        mission.playerArrowIcon = ShipParts.Icon(go.transform, "PlayerArrow");
        mission.ftlArrowIcon = ShipParts.Icon(bridge, "FTLArrow");
        mission.PAL = pal;
        mission.STEVDoor = stevDoor;
        mission.HRDoor = hrDoor;
        mission.BridgeDoor = bridgeDoor;
        // The hub's doors start shut and unlocked; its mission opens them.
        foreach (Door door in ship.GetComponentsInChildren<Door>()) door.startOpen = door.startLocked = 0f;
        mission.propertyModule = propertyModule;
        mission.HRUnit = hrUnit;
        mission.HRExplosion = hrExplosion;
        mission.FTLIcon = mission.BACSIcon = mission.HRIcon = mission.PALIcon = mission.STEVIcon = Content.BlankSprite;
    }
}
