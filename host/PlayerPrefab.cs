// The player prefab: one root "Player" with the game's player components (PlayerPersistence keeps
// one alive across scene loads), a camera child, a child per weapon type and the loadout's slot
// children. Scenes place it with Place(), as each of the game's scenes holds a player.
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityStandardAssets.ImageEffects;

static class PlayerPrefab
{
    public const string ResourcePath = "Prefabs/Player";

    /// The prefab, made by Make() in Scenes.Register.
    public static GameObject Prefab;
    /// What the firearms shoot: a hitscan bullet.
    public static GameObject Bullet;

    public static GameObject Make()
    {
        Bullet = EngineLoop.Asset(() =>
        {
            var go = new GameObject("Bullet");
            go.AddComponent<FL_FXBullet>().Damage = 25f;
            return Inspector.Fill(go);
        });
        Prefab = Inspector.Fill(EngineLoop.Asset(Build));
        return Prefab;
    }

    /// Puts a copy of the prefab in the scene being built, named as the scene's own player is.
    public static PlayerPersistence Place(Vector3 position = default(Vector3))
    {
        GameObject player = Object.Instantiate(Prefab, position, Quaternion.identity);
        player.name = "Player";
        return player.GetComponent<PlayerPersistence>();
    }

    static GameObject Build()
    {
        var player = new GameObject("Player");
        player.tag = "Player";
        player.layer = FL_Layer.LocalPlayer;
        // A capsule two units tall standing on the player's feet (the camera is at eye height).
        player.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
        player.AddComponent<PlayerPersistence>();
        player.AddComponent<FL_FPPlayerEventHandler>();

        FL_PlayerInventory inventory = player.AddComponent<FL_PlayerInventory>();
        inventory.ammoTypes = Content.Ammo;
        inventory.weaponTypes = Content.Weapons;
        inventory.partTypes = new System.Collections.Generic.List<PartItem>(Content.Parts);
        inventory.unitTypes = Concat(Content.Units, Content.Components);

        EquipmentSlots slots = player.AddComponent<EquipmentSlots>();
        slots.slots.Add(Slot(player, "primary", 0, Content.Pistol, Content.Shotgun));
        slots.slots.Add(Slot(player, "secondary", 0, Content.DartGun, Content.RadDartGun));
        slots.slots.Add(Slot(player, "tool", -1, Content.GrenadeThrower, Content.MineThrower));
        slots.foon = Content.Foon;

        // The camera's grading: toxic gas (Nausea) grades a copy of it, the character restores it;
        // a colour-blind clone sees through a grading that takes the colour out.
        var grading = new PostProcessingProfile { name = "Normal" };
        Character character = player.AddComponent<Character>();
        character.normalProfile = grading;
        character.colorBlindProfile = new PostProcessingProfile { name = "ColorBlind" };
        character.colorBlindProfile.colorGrading.enabled = true;
        character.colorBlindProfile.colorGrading.settings.basic.saturation = 0f;
        player.AddComponent<Upgrades>().upgrades = Content.MakeUpgrades();
        // What the scavenger upgrade may find in a container opened, a level for each of its levels.
        player.AddComponent<ScavengeData>().scavengeDataByLevel = new[]
        {
            new ScavengeLevel { chance = 0.5f, items = new[]
            {
                new ScavengeLevel.ScavengeItem { unitType = Content.Food },
                new ScavengeLevel.ScavengeItem { unitType = Content.PistolBullet, minCount = 2, maxCount = 4 },
                new ScavengeLevel.ScavengeItem { unitType = Content.Nanobot, minCount = 2, maxCount = 3 },
            } },
        };
        FL_PlayerDamageHandler health = player.AddComponent<FL_PlayerDamageHandler>();
        health.MaxHealth = health.CurrentHealth = 500f;
        health.recentHealthAnim = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        OxygenSupply oxygen = player.AddComponent<OxygenSupply>();
        oxygen.supplyDurationLevels = new[] { 120f, 180f, 240f };
        oxygen.depthMultipliers = new[] { 1f, 1f, 1f, 1f, 1f };
        player.AddComponent<Stats>();
        player.AddComponent<Nausea>();
        player.AddComponent<FL_Input>().slotSelectKeys = new[] { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4 };
        player.AddComponent<Rumble>();
        player.AddComponent<FL_WeaponHandler>();
        player.AddComponent<FL_FPController>();
        player.AddComponent<FL_FPInteractManager>();
        player.AddComponent<FL_PlayerFootFXHandler>();
        player.AddComponent<RadiationHandler>();
        player.AddComponent<AudioTextManager>();
        FL_PainHUD pain = player.AddComponent<FL_PainHUD>();
        pain.PainTexture = Overlay("Pain"); pain.DeathTexture = Overlay("Death"); pain.ArrowTexture = Overlay("PainArrow");
        pain.PreResurrectTexture = Overlay("PreResurrect"); pain.HeartStartTexture = Overlay("HeartStart"); pain.PostResurrectTexture = Overlay("PostResurrect");
        pain.beep1Texture = pain.beep2Texture = pain.beep3Texture = pain.beep4Texture = pain.beep5Texture = Overlay("Beep");
        pain.textBackground = Content.BlankTexture;
        pain.heartStarterTextStyle = new GUIStyle();

        var camera = new GameObject("FPSCamera");
        camera.tag = "MainCamera";
        camera.transform.SetParent(player.transform, false);
        camera.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        camera.AddComponent<Camera>();
        camera.AddComponent<FL_FPCamera>();
        camera.AddComponent<PostProcessingBehaviour>().profile = grading;
        camera.AddComponent<MotionBlur>();
        // The torch, which the ship's lighting switches on in the dark and off in the light.
        var torch = new GameObject("Torch");
        torch.transform.SetParent(camera.transform, false);
        torch.AddComponent<Light>().enabled = false;

        foreach (FL_UnitBankType type in Content.Weapons)
            Weapon(camera.transform, type);
        return player;
    }

    static EquipmentSlots.Slot Slot(GameObject player, string name, int selected, params vp_ItemType[] items)
    {
        var go = new GameObject(name);
        go.transform.SetParent(player.transform, false);
        EquipmentSlots.Slot slot = go.AddComponent<EquipmentSlots.Slot>();
        slot.itemTypes.AddRange(items);
        slot.selectedIndex = selected;
        return slot;
    }

    static void Weapon(Transform parent, FL_UnitBankType type)
    {
        var go = new GameObject(type.name);
        go.layer = FL_Layer.Weapon;
        go.transform.SetParent(parent, false);
        go.AddComponent<vp_ItemIdentifier>().Type = type;
        FL_FPWeapon weapon = go.AddComponent<FL_FPWeapon>();
        weapon.WeaponType = type == Content.GrenadeThrower || type == Content.MineThrower ? FL_FPWeapon.Type.Thrown : type.Unit == null ? FL_FPWeapon.Type.Melee : FL_FPWeapon.Type.Firearm;
        FL_FPWeaponShooter shooter = go.AddComponent<FL_FPWeaponShooter>();
        shooter.ProjectilePrefab = type.Unit != null ? Bullet : null;
        shooter.ProjectileFiringRate = 0.3f;
        // The sound events by the weapon's name (Play_Pistol_Fire); NPCs hear the shot.
        shooter.fireAudioEvent = "Play_" + type.name + "_Fire";
        shooter.dryFireAudioEvent = "Play_" + type.name + "_Dry_Fire";
        if (weapon.WeaponType != FL_FPWeapon.Type.Firearm) return;
        // A gun's muzzle flash: its picture (named for the screen) shows for a moment after a shot
        // at the muzzle, half a unit ahead of the eye.
        var flash = new GameObject("MuzzleFlash");
        flash.transform.SetParent(go.transform, false);
        flash.transform.localPosition = new Vector3(0f, -0.1f, 0.5f);
        SpriteRenderer sprite = flash.AddComponent<SpriteRenderer>();
        sprite.sprite = Content.Picture("MuzzleFlash");
        sprite.enabled = false;
        flash.AddComponent<MuzzleFlash>();
        shooter.MuzzleFlash = flash;
    }

    /// A pain HUD overlay: placeholder art named for the screen.
    static Texture Overlay(string name) => Content.Picture(name).texture;

    static FL_UnitType[] Concat(FL_UnitType[] a, FL_UnitType[] b)
    {
        var all = new FL_UnitType[a.Length + b.Length];
        a.CopyTo(all, 0);
        b.CopyTo(all, a.Length);
        return all;
    }
}
