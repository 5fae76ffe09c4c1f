// The pieces the ship scenes are made of, in their plainest working form: rooms lit by an ambient
// light volume, each with its floor and ceiling, its hall light, outline and shape on the map,
// spawn points, the exit button, trigger zones that report to the mission, a mission's plain
// buttons and map icons; MissionPrefabs' containers, doors and map terminal placed under a module
// with the names the missions know them by; and the fixed fittings a ship's modules name.
using System.Collections.Generic;
using UnityEngine;

static class ShipParts
{
    public static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// The hall light fitting a room's hall light puts up (ShipScenes.Register makes it).
    public static GameObject LightFitting;

    /// A room of a module: its box, its ambient light volume, a ceiling light, the floor that the
    /// player, the level generator and footsteps find (its top at the room's origin) and the ceiling
    /// (its underside at the room's height); the hall light fitting put up to the ceiling (the
    /// entry's volume gathers the ship's hall lights), the floor's outline and the room's shape on
    /// the map.
    public static Room Room(Transform module, string name, Vector3 position, Vector3 size, bool entry = false, bool crawlspace = false)
    {
        GameObject go = Make(name, module, position);
        Room room = go.AddComponent<Room>();
        room.size = size;
        AmbientLightVolume volume = go.AddComponent<AmbientLightVolume>();
        volume.isEntry = entry;
        volume.isCrawlspace = crawlspace;
        if (entry) go.AddComponent<ShipLightGatherer>();
        Light light = Make("Light", go.transform, new Vector3(0f, size.y * 0.5f - 0.2f, 0f)).AddComponent<Light>();
        light.intensity = 1f;
        MissionPrefabs.Solid(Make("Floor", go.transform), new Vector3(size.x, 0.1f, size.z), new Vector3(0f, -0.05f, 0f));
        MissionPrefabs.Solid(Make("Ceiling", go.transform, new Vector3(0f, size.y, 0f)), new Vector3(size.x, 0.1f, size.z), new Vector3(0f, 0.05f, 0f));
        GameObject hall = Make("HallLight", go.transform, new Vector3(0f, size.y - 1f, 0f));
        hall.tag = "Hall Light";
        hall.AddComponent<InstantiateRandomPrefab>().prefabs.Add(new InstantiateRandomPrefab.PrefabOption { prefab = LightFitting });
        hall.AddComponent<PlaceOnRoof>();
        float x = size.x * 0.5f, z = size.z * 0.5f;
        Vector3[] corners = { new Vector3(-x, 0.01f, -z), new Vector3(x, 0.01f, -z), new Vector3(x, 0.01f, z), new Vector3(-x, 0.01f, z) };
        InnerLines outline = Make(name + "Outline", go.transform).AddComponent<InnerLines>();
        outline.material = MissionPrefabs.UnlitMaterial;
        outline.autoPoints = new List<Vector3>();
        for (int i = 0; i < corners.Length; i++)
            outline.autoPoints.AddRange(new[] { corners[i], corners[(i + 1) % corners.Length] });
        MissionPrefabs.MapShape(go.transform, corners);
        return room;
    }

    public static SpawnPoint SpawnPoint(Transform parent, Vector3 position, params SpawnPoint.Category[] categories)
    {
        GameObject go = Make("SpawnPoint", parent, position);
        go.tag = "Spawn Point";
        SpawnPoint point = go.AddComponent<SpawnPoint>();
        point.categories = new List<SpawnPoint.Category>(categories);
        return point;
    }

    /// A copy of a mission prefab (MissionPrefabs) under a parent, named.
    public static GameObject Place(string prefab, Transform parent, string name, Vector3 position)
    {
        GameObject go = MissionPrefabs.Place(prefab, position);
        go.name = name;
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// A closed locker (its contents come from the module state) with the button that opens it.
    public static Container Container(Transform parent, string name, Vector3 position, string buttonName = "ContainerButton")
    {
        Container container = Place("Locker", parent, name, position).GetComponent<Container>();
        container.GetComponentInChildren<ContainerButton>().name = buttonName;
        return container;
    }

    /// A closed door between rooms along x (its portal joins them) with its panels: the front ones
    /// face -x, to the right (-z) of the leaf.
    public static Door Door(Transform parent, string name, Vector3 position, bool secure = false)
    {
        GameObject go = Place(secure ? "SecureDoor" : "Door", parent, name, position);
        go.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
        return go.GetComponent<Door>();
    }

    /// A map terminal with its button.
    public static MapTerminal MapTerminal(Transform parent, Vector3 position) =>
        Place("MapTerminal", parent, "MapTerminal", position).GetComponent<MapTerminal>();

    /// The ship's exit: the button (tagged as the game looks it up) that leaves the ship.
    public static GameObject Exit(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        GameObject go = Make(name, parent, position);
        GameObject button = Make("ExitButton", go.transform, new Vector3(0f, 1.5f, 0f));
        button.tag = "Exit Button";
        MissionPrefabs.Solid(button, new Vector3(0.3f, 0.3f, 0.3f));
        button.AddComponent<ExitButton>();
        MissionPrefabs.MapIcon(go, "Exit");
        return go;
    }

    /// A trigger zone that reports entries to the mission by its name.
    public static MissionTrigger Zone(Transform parent, string name, Vector3 position, float radius = 2f) =>
        Trigger<MissionTrigger>(parent, name, position, radius);

    /// A mission's button whose use the mission scripts (named as the mission knows it).
    public static FL_Interactable Button(Transform parent, string name, Vector3 position)
    {
        GameObject go = Make(name, parent, position);
        MissionPrefabs.Solid(go, new Vector3(0.3f, 0.3f, 0.3f));
        return go.AddComponent<FL_Interactable>();
    }

    /// A fixed fitting of a ship's module (LevelContent names them) in the module's room (10 by 10
    /// around its origin; door is the module's door to the next).
    public static void Fitting(Transform module, string fitting, Door door)
    {
        switch (fitting)
        {
            case "Prompts":
                // Towards the lockers a hint to loot them, by the door one to open it.
                TriggeredPrompt loot = Trigger<TriggeredPrompt>(module, "LootPrompt", new Vector3(0f, 0f, 1.5f), 0.8f);
                loot.message = "RightClickLoot";
                loot.action = "Interact";
                Trigger<PromptTrigger>(module, "DoorPrompt", new Vector3(4.5f, 0f, 0f), 1f).PromptToSend = I2.Loc.ScriptLocalization.Get("Mission/RightClickOpen");
                break;
            case "Screw":
                // Through the door from the arrival, once the ship's sentinels have been told of, the
                // guide says what the ship is boarded for (the mission's screw lines).
                Zone(module, "ScrewPromptZone", new Vector3(-3f, 0f, 0f), 1f);
                break;
            case "Grate":
                Place("Grate", module, "Grate", Vector3.zero);
                break;
            case "Ambush":
                // Whatever stands at the module's enemy point sees only what is inside.
                Trigger<VisionBlocker>(module, "Ambush", new Vector3(3f, 0f, -3f), 2f);
                break;
            case "Security":
                // On the way to the next module: the ship's security robots wake, suspicious.
                Trigger<SecurityTrigger>(module, "SecurityTrigger", new Vector3(4.5f, 0f, 0f), 1f);
                break;
            case "Spawners":
                // Crossing the middle of the room brings a gremlin out of each spawner in turn.
                NPCSpawnerTrigger burst = Trigger<NPCSpawnerTrigger>(module, "SpawnerTrigger", Vector3.zero, 1.5f);
                burst.EnemyToSpawn = MissionPrefabs.Get("Gremlin");
                burst.Spawners = new List<NPCSpawner>();
                foreach (float x in new[] { -2.5f, 2.5f })
                {
                    NPCSpawner spawner = Place("NPCSpawner", module, "Spawner", new Vector3(x, 0f, 4.6f)).GetComponent<NPCSpawner>();
                    spawner.minSpawnInterval = spawner.maxSpawnInterval = -1f;
                    burst.Spawners.Add(spawner);
                }
                break;
            case "Furnace":
                // The module's door is locked; its hack panel takes the furnace key, hidden in a locker.
                door.startLocked = 1f;
                FurnaceKeyScript furnace = Make("FurnaceKey", module).AddComponent<FurnaceKeyScript>();
                furnace.furnaceKey = Content.FurnaceKey;
                furnace.FurnaceKeySprite = Content.BlankSprite;
                furnace.FurnaceDoor = door;
                furnace.HackPanels = new List<HackPanel>(door.GetComponentsInChildren<HackPanel>());
                foreach (HackPanel panel in furnace.HackPanels) panel.unitTypeKey = Content.FurnaceKey;
                break;
            case "PirateRadio":
                // The pirates' tether: its radio holds the ship's exits until it is switched off.
                GameObject tether = Make("PirateTether", module, new Vector3(4.4f, 0f, 2f));
                tether.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
                MissionPrefabs.MapIcon(tether, "PirateTether");
                GameObject button = Make("PirateButton", tether.transform, new Vector3(0f, 1.5f, -0.3f));
                MissionPrefabs.Solid(button, new Vector3(0.3f, 0.3f, 0.1f));
                PirateButton radio = button.AddComponent<PirateButton>();
                radio.useAnimation = button.AddComponent<Animation>();
                radio.useAudioEvent = "Play_Pirate_Radio_Disabled";
                radio.radioStartAudioEvent = "Play_Radio_Start";
                radio.radioStopAudioEvent = "Play_Radio_Stop";
                break;
            case "WarpRoom":
                Place("WarpRoom", module, "WarpRoom", Vector3.zero);
                break;
        }
    }

    /// A trigger volume with its script.
    static T Trigger<T>(Transform parent, string name, Vector3 position, float radius) where T : Component
    {
        GameObject go = Make(name, parent, position);
        MissionPrefabs.Volume(go, radius);
        return go.AddComponent<T>();
    }

    /// A map icon on its own object (or on parent's).
    public static TORVATRA.DMMapIcon Icon(Transform parent, string name = null)
    {
        GameObject go = name == null ? parent.gameObject : Make(name, parent);
        return go.AddComponent<TORVATRA.DMMapIcon>();
    }
}
