/*
 * Offers three character trait changes, one per button, and lets the player use one of them before
 * the terminal locks. Each slot either removes the player's negative trait in that position,
 * replaces the trait there, or adds a new trait when the player has no trait in that position. The
 * offers are computed in reset from the campaign's trait pool, and a successful hack rolls new
 * offers and unlocks the terminal again.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class CharacterTerminal : Terminal
{
    /// <summary>
    /// Set by use; while it is true, isUsable returns false until a hack clears it.
    /// </summary>
    protected bool used;
    protected Character playerCharacter;
    /// <summary>
    /// One entry per button. A null entry means "remove the player's trait at this index".
    /// </summary>
    protected List<CharacterTrait> replacementTraits = new List<CharacterTrait>();
    public Campaign campaignPrefab;

    /// <summary>
    /// When set, entry i forces the trait offered in slot i.
    /// </summary>
    public CharacterTrait.Tag[] testTraits;

    public override void Start()
    {
        if (started) return;
        playerCharacter = PlayerPersistence.instance.GetComponent<Character>();
        reset();
        base.Start();
    }

    void reset()
    {
        // Outside a running campaign, the trait pool comes from campaignPrefab.
        Campaign camp = Campaign.instance != null ? Campaign.instance : campaignPrefab;

        //Set replacement traits
        replacementTraits.Clear();
        // Works on a copy, so picks can be added to it without changing the player's own trait
        // list.
        List<CharacterTrait> currentTraits = new List<CharacterTrait>(playerCharacter.data.traits);

        for (int i = 0; i < 3; i++)
        {
            CharacterTrait newTrait;
            // The order of priority for each slot is: forced test trait, then the fixed
            // character's first trait, then removal of a negative trait, then a random positive or
            // neutral trait.
            if (testTraits.Length > i)
                newTrait = camp.characterTraits.getFromTag(testTraits[i]);
            else if (i == 0 && CampaignMode.getCharacterTag() != CharacterTrait.Tag.NONE)
                newTrait = currentTraits[i];
            else if (i < playerCharacter.data.traits.Count && playerCharacter.data.traits[i].alignment == CharacterTrait.Alignment.NEGATIVE)
                newTrait = null;
            else
                newTrait = camp.characterTraits.getRandom(CharacterTrait.Alignment.POSITIVE, CharacterTrait.Alignment.NONE, currentTraits);
            // A null is still added so that button indices stay aligned with slots.
            replacementTraits.Add(newTrait);
            // Each non-null pick is added to currentTraits, which is passed to getRandom for the
            // slots that follow.
            if (newTrait != null)
                currentTraits.Add(newTrait);
        }
    }

    public override bool isCurrentlyUsable(FL_FPPlayerEventHandler player, int buttonID = 0)
    {
        // Calls isUsable with the default button 0 rather than the requested buttonID.
        return isUsable();
    }

    public override bool isUsable(int buttonID = 0)
    {
        if (buttonID >= 0)
            return base.isUsable() && !used && buttonID < replacementTraits.Count;
        else
            return base.isUsable() && !used && !(replacementTraits.Count < 0);
    }

    public override void use(FL_FPPlayerEventHandler player, int buttonID = 0)
    {
        // A null offer can only come from a negative trait at this index, so
        // playerCharacter.data.traits[buttonID] exists.
        if (replacementTraits[buttonID] == null)
        {
            //Remove negative trait.
            player.LogMessage.Send(new FL_NewHUD.LogInfo(ScriptLocalization.Get("Log/CharacterTraitRemoved"), ScriptLocalization.Get("Character Trait/" + playerCharacter.data.traits[buttonID].tag)));
            playerCharacter.removeTrait(buttonID);
        }
        else if (buttonID < playerCharacter.data.traits.Count)
        {
            //Replace trait.
            player.LogMessage.Send(new FL_NewHUD.LogInfo(ScriptLocalization.Get("Log/CharacterTraitRemoved"), ScriptLocalization.Get("Character Trait/" + playerCharacter.data.traits[buttonID].tag)));
            player.LogMessage.Send(new FL_NewHUD.LogInfo(ScriptLocalization.Get("Log/CharacterTraitAdded"), ScriptLocalization.Get("Character Trait/" + replacementTraits[buttonID].tag)));
            playerCharacter.replaceTrait(buttonID, replacementTraits[buttonID]);
        }
        else
        {
            //Add new trait.
            player.LogMessage.Send(new FL_NewHUD.LogInfo(ScriptLocalization.Get("Log/CharacterTraitAdded"), ScriptLocalization.Get("Character Trait/" + replacementTraits[buttonID].tag)));
            playerCharacter.addTrait(replacementTraits[buttonID]);
        }
        // The trait change is applied to the current mission, and the terminal is marked used
        // before the base use runs.
        playerCharacter.applyInMission();
        used = true;
        base.use(player, buttonID);
    }

    public override string getUseText(int buttonID = 0)
    {
        if (replacementTraits[buttonID] == null)
        {
            //Remove negative trait.
            string traitString = ScriptLocalization.Get("Character Trait/" + playerCharacter.data.traits[buttonID].tag);
            // When a localization key returns empty, the raw tag name is shown instead.
            if (traitString == string.Empty)
                traitString = playerCharacter.data.traits[buttonID].tag.ToString();
            return ScriptLocalization.Get("Interact/CharacterTraitRemove").Replace("TRAIT", traitString);
        }
        else
        {
            string traitString = ScriptLocalization.Get("Character Trait/" + replacementTraits[buttonID].tag);
            if (traitString == string.Empty)
                traitString = replacementTraits[buttonID].tag.ToString();
            if (buttonID < playerCharacter.data.traits.Count)
            {
                //Replace trait.
                string failString = ScriptLocalization.Get("Character Trait/" + playerCharacter.data.traits[buttonID].tag);
                if (failString == string.Empty)
                    failString = playerCharacter.data.traits[buttonID].tag.ToString();
                // The localized template contains TRAIT1 for the outgoing trait and TRAIT2 for the
                // incoming one.
                return ScriptLocalization.Get("Interact/CharacterTraitReplace").Replace("TRAIT1", failString).Replace("TRAIT2", traitString);
            }
            else
            {
                //Add new trait.
                return ScriptLocalization.Get("Interact/CharacterTraitAdd").Replace("TRAIT", traitString);
            }
        }
    }

    public override string getFollowupText(int buttonID = 0)
    {
        if (replacementTraits[buttonID] != null)
        {
            return ScriptLocalization.Get("Character Trait Tooltip/" + replacementTraits[buttonID].tag);
        }
        // Removal slots have no tooltip, so null is returned for them.
        return null;
    }

    public override void onHackSuccess(HackEventData data)
    {
        // Rolls new offers from the player's current traits before the terminal is unlocked again.
        reset();
        used = false;
        base.onHackSuccess(data);
    }
}
