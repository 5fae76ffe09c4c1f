/*
 * Marks a placement spot with the kinds of object that may appear there; the tableau classes read
 * categories to choose what to place. In the editor, OnDrawGizmos draws one icon per category at
 * the point.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public enum Category
    {
        Enemy,
        Consumable,
        Loot,
        Player,
        Weapon,
        Exit,
        Spawner,
        Turret,
        Terminal,
        Camera,
        SecurityBot,
        Radiation,
        SmallRadiation,
        PirateSpawner,
        FloorRadiation,
		Tableau
    }

    /// <summary>
    /// May hold several categories; a null list draws nothing.
    /// </summary>
    public List<Category> categories;
    
	public bool forceViaShipTrait;
    public float arc = -1;
    

    void OnDrawGizmos()
    {
        for (int i = 0; this.categories != null && i < this.categories.Count; i++)
        {
            Vector3 offset;

            // With several categories the icons are spread on a 0.1-unit circle so they don't
            // overlap. For example, four categories sit at 0°, 90°, 180° and 270°, with offsets
            // (0,0,0.1), (0.1,0,0), (0,0,-0.1) and (-0.1,0,0).
            if (this.categories.Count > 1)
            {
                float angle = (float)i * Mathf.PI * 2 / this.categories.Count;
                offset = new Vector3(0.1f * Mathf.Sin(angle), 0, 0.1f * Mathf.Cos(angle));
            }
            else
            {
                offset = Vector3.zero;
            }

            string iconFile = string.Empty;

            // Radiation, SmallRadiation and FloorRadiation have no case here; Tableau reuses the
            // pirate spawner icon.
            switch(this.categories[i])
            {
                case Category.Enemy:
                    iconFile = "enemy.png";
                    break;
                case Category.Consumable:
                    iconFile = "consumable.png";
                    break;
                case Category.Loot:
                    iconFile = "loot.png";
                    break;
                case Category.Player:
                    iconFile = "player.png";
                    break;
                case Category.Weapon:
                    iconFile = "weapon.png";
                    break;
                case Category.Exit:
                    iconFile = "exit.png";
                    break;
                case Category.Spawner:
                    iconFile = "spawner.png";
                    break;
                case Category.Turret:
                    iconFile = "turret.png";
                    break;
                case Category.Terminal:
                    iconFile = "terminal.png";
                    break;
                case Category.Camera:
                    iconFile = "camera.png";
                    break;
                case Category.SecurityBot:
                    iconFile = "robot.png";
                    break;
                case Category.PirateSpawner:
                    iconFile = "piratespawn.png";
                    break;
				case Category.Tableau:
					iconFile = "piratespawn.png";
					break;
			}

            // Unity looks icon files up in the project's Gizmos folder; false keeps the icon from
            // scaling with camera distance.
            Gizmos.DrawIcon(this.transform.position + offset, iconFile, false);
        }
    }
}
