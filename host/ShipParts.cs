// The pieces the ship scenes are made of, in their plainest working form: rooms lit by an ambient
// light volume, each with its floor, spawn points, the exit button, trigger zones that report to the
// mission, a mission's plain buttons and map icons; and MissionPrefabs' containers, doors and map
// terminal placed under a module with the names the missions know them by.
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

    /// A room of a module: its box, its ambient light volume, a ceiling light and the floor that
    /// the player, the level generator and footsteps find (its top at the room's origin).
    public static Room Room(Transform module, string name, Vector3 position, Vector3 size, bool entry = false, bool crawlspace = false)
    {
        GameObject go = Make(name, module, position);
        Room room = go.AddComponent<Room>();
        room.size = size;
        AmbientLightVolume volume = go.AddComponent<AmbientLightVolume>();
        volume.isEntry = entry;
        volume.isCrawlspace = crawlspace;
        Light light = Make("Light", go.transform, new Vector3(0f, size.y * 0.5f - 0.2f, 0f)).AddComponent<Light>();
        light.intensity = 1f;
        MissionPrefabs.Solid(Make("Floor", go.transform), new Vector3(size.x, 0.1f, size.z), new Vector3(0f, -0.05f, 0f));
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
        Icon(go.transform);
        return go;
    }

    /// A trigger zone that reports entries to the mission by its name.
    public static MissionTrigger Zone(Transform parent, string name, Vector3 position, float radius = 2f)
    {
        GameObject go = Make(name, parent, position);
        MissionPrefabs.Volume(go, radius);
        return go.AddComponent<MissionTrigger>();
    }

    /// A mission's button whose use the mission scripts (named as the mission knows it).
    public static FL_Interactable Button(Transform parent, string name, Vector3 position)
    {
        GameObject go = Make(name, parent, position);
        MissionPrefabs.Solid(go, new Vector3(0.3f, 0.3f, 0.3f));
        return go.AddComponent<FL_Interactable>();
    }

    /// A map icon on its own object (or on parent's).
    public static TORVATRA.DMMapIcon Icon(Transform parent, string name = null)
    {
        GameObject go = name == null ? parent.gameObject : Make(name, parent);
        return go.AddComponent<TORVATRA.DMMapIcon>();
    }
}
