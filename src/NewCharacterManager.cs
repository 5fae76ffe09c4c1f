/// <summary>
/// Sets up a freshly generated prisoner on the campaign's player object when this screen starts,
/// applies it, and counts one more respawn on the campaign. It then fills six text fields with the
/// name, gender and first two traits. refresh can also be called from outside, and
/// ensureInitialized looks up the Character lazily so refresh works even if it runs before Start.
/// </summary>
public class NewCharacterManager : UnityEngine.MonoBehaviour
{
	private Character character;

	private bool initialized;

	public UnityEngine.UI.Text nameText;

	public UnityEngine.UI.Text genderText;

	public UnityEngine.UI.Text trait1Text;

	public UnityEngine.UI.Text trait2Text;

	public UnityEngine.UI.Text trait1DetailText;

	public UnityEngine.UI.Text trait2DetailText;

	private void ensureInitialized()
	{
		if (!initialized)
		{
			PlayerPersistence player = Campaign.instance.getPlayer();
			character = player.GetComponent<Character>();
			initialized = true;
		}
	}

	private void Start()
	{
		ensureInitialized();
		character.generate(Campaign.instance);
		character.apply();
		refresh();
		Campaign.instance.respawns++;
	}

	public void refresh()
	{
		ensureInitialized();
		nameText.text = I2.Loc.ScriptLocalization.Get("Profile/PrisonerTitle") + " " + character.getName();
		genderText.text = character.data.gender.ToString();
		// Trait slots past the character's trait count are blanked rather than indexed, so a
		// character with zero or one trait leaves the later fields empty instead of throwing.
		trait1Text.text = character.data.traits.Count > 0 ? I2.Loc.ScriptLocalization.Get("Character Trait/" + character.data.traits[0].tag.ToString()) : string.Empty;
		trait1DetailText.text = character.data.traits.Count > 0 ? I2.Loc.ScriptLocalization.Get("Character Trait Tooltip/" + character.data.traits[0].tag.ToString()) : string.Empty;
		trait2Text.text = character.data.traits.Count > 1 ? I2.Loc.ScriptLocalization.Get("Character Trait/" + character.data.traits[1].tag.ToString()) : string.Empty;
		trait2DetailText.text = character.data.traits.Count > 1 ? I2.Loc.ScriptLocalization.Get("Character Trait Tooltip/" + character.data.traits[1].tag.ToString()) : string.Empty;
	}
}
