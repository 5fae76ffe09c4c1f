// The pieces the ship scenes are made of, in their plainest working form: rooms lit by an ambient
// light volume, spawn points, containers with their button, doors with a panel, a map terminal with
// its button, the exit button, trigger zones that report to the mission, map icons, and a pickup.
// (The mission props writer owns the game's proper props; these stand until theirs arrive.)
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

    /// A room of a module: its box, its ambient light volume and a ceiling light.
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

    /// A closed container (its contents come from the module state) with the button that opens it.
    public static Container Container(Transform parent, string name, Vector3 position, string buttonName = "ContainerButton")
    {
        GameObject go = Make(name, parent, position);
        go.AddComponent<vp_Inventory>();
        Container container = go.AddComponent<Container>();
        container.state = global::Container.State.CLOSED;
        Icon(go.transform);
        GameObject button = Make(buttonName, go.transform, new Vector3(0f, 1f, 0f));
        button.AddComponent<SphereCollider>();
        button.AddComponent<ContainerButton>();
        return container;
    }

    /// A door between rooms (its portal joins them), closed, with the panel that toggles it.
    public static Door Door(Transform parent, string name, Vector3 position, bool secure = false)
    {
        GameObject go = Make(name, parent, position);
        Door door = go.AddComponent<Door>();
        door.secure = secure;
        door.startOpen = 0f;
        door.startLocked = 0f;
        go.AddComponent<Portal>();
        // The leaf slides up from its closed waypoint to its open one.
        Transform waypoints = Make("Waypoints", go.transform).transform;
        Make("Closed", waypoints);
        Make("Open", waypoints, new Vector3(0f, 3f, 0f));
        GameObject leaf = Make("Leaf", go.transform);
        leaf.AddComponent<CapsuleCollider>();
        FL_Mover mover = leaf.AddComponent<FL_Mover>();
        mover.PathWaypoints = waypoints;
        mover.MoveSpeed = 6f;
        GameObject panel = Make("DoorPanel", go.transform, new Vector3(1f, 1.2f, 0f));
        panel.AddComponent<SphereCollider>();
        panel.AddComponent<DoorPanel>();
        return door;
    }

    /// A map terminal with its button.
    public static MapTerminal MapTerminal(Transform parent, Vector3 position)
    {
        GameObject go = Make("MapTerminal", parent, position);
        MapTerminal terminal = go.AddComponent<MapTerminal>();
        AmbientAudio hum = go.AddComponent<AmbientAudio>();
        hum.startAudioEvent = "Play_Terminal_Hum";
        hum.stopAudioEvent = "Stop_Terminal_Hum";
        GameObject button = Make("TerminalButton", go.transform, new Vector3(0f, 1.2f, 0f));
        button.AddComponent<SphereCollider>();
        button.AddComponent<TerminalButton>();
        return terminal;
    }

    /// The ship's exit: the button (tagged as the game looks it up) that leaves the ship.
    public static GameObject Exit(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        GameObject go = Make(name, parent, position);
        GameObject button = Make("ExitButton", go.transform, new Vector3(0f, 1.2f, 0f));
        button.tag = "Exit Button";
        button.AddComponent<SphereCollider>();
        button.AddComponent<ExitButton>();
        Icon(go.transform);
        return go;
    }

    /// A trigger zone that reports entries to the mission by its name.
    public static MissionTrigger Zone(Transform parent, string name, Vector3 position, float radius = 2f)
    {
        GameObject go = Make(name, parent, position);
        go.AddComponent<SphereCollider>().radius = radius;
        return go.AddComponent<MissionTrigger>();
    }

    /// A mission's button whose use the mission scripts (named as the mission knows it).
    public static FL_Interactable Button(Transform parent, string name, Vector3 position)
    {
        GameObject go = Make(name, parent, position);
        go.AddComponent<SphereCollider>();
        return go.AddComponent<FL_Interactable>();
    }

    /// A map icon on its own object (or on parent's).
    public static TORVATRA.DMMapIcon Icon(Transform parent, string name = null)
    {
        GameObject go = name == null ? parent.gameObject : Make(name, parent);
        return go.AddComponent<TORVATRA.DMMapIcon>();
    }

    /// A pickup of an item.
    public static GameObject Pickup(string name, vp_ItemType item, int amount)
    {
        GameObject go = Make(name);
        go.AddComponent<SphereCollider>();
        InteractivePickup pickup = go.AddComponent<InteractivePickup>();
        pickup.ItemTypeObject = item;
        pickup.Amount = amount;
        return go;
    }
}
