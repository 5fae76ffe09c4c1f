/*
 * Drives the start menu's panel flow. New game or a numbered dev load hides the start panel and
 * asks for confirmation only when Campaign reports a save. After that it either opens the
 * difficulty panel or calls the matching Campaign load. Choosing a difficulty stores it and plays
 * the intro comic. The shared devLoadIndex carries the pending choice from the first click to
 * onConfirm, and focus is reset through selectDefaultButton after each panel change.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StartMenu : MonoBehaviour
{
    public GameObject startPanel;
    public GameObject difficultyPanel;
    public GameObject confirmPanel;
    public GameObject confirmNewGameText;
    public GameObject confirmDevLoadText;
    public GameObject continueButton;
    public List<Button> defaultButtons;
    public GameObject introComic;

    /// <summary>
    /// -1 marks a new game; 1 to 4 name a dev load. It must be set before onConfirm runs, because
    /// onConfirm reads it.
    /// </summary>
    int devLoadIndex;

    /// <summary>
    /// Assigned in Start; whichever StartMenu starts last is the one referenced.
    /// </summary>
    public static StartMenu instance;

    public Campaign.Difficulty difficulty;

    void Start()
    {
        instance = this;

        // The continue button is shown only when a save exists; without one, focus falls back to
        // the default buttons.
        if (Campaign.instance.HasSave())
        {
            continueButton.SetActive(true);
            continueButton.GetComponent<Button>().Select();
        }
        else
        {
            continueButton.SetActive(false);
            selectDefaultButton();
        }

        vp_Utility.LockCursor = false;
    }

    public void onNewGame()
    {
        devLoadIndex = -1;
        startPanel.SetActive(false);
        if (Campaign.instance.HasSave())
        {
            confirmPanel.SetActive(true);
            confirmNewGameText.SetActive(true);
            confirmDevLoadText.SetActive(false);
            selectDefaultButton();
        }
        else
        {
            onConfirm();
        }
    }

    /// <summary>
    /// Activating introComic first matters: GetComponentInChildren skips inactive children by
    /// default, so the cutscene would not be found. The other difficulty handlers differ only in
    /// the enum value.
    /// </summary>
    public void onDifficultyCakewalk()
    {
        difficulty = Campaign.Difficulty.CAKEWALK;
        introComic.SetActive(true);
        difficultyPanel.SetActive(false);
        introComic.GetComponentInChildren<CutsceneAnimation>().play("");
    }

    public void onDifficultyEasy()
    {
        difficulty = Campaign.Difficulty.EASY;
        introComic.SetActive(true);
        difficultyPanel.SetActive(false);
        introComic.GetComponentInChildren<CutsceneAnimation>().play("");
    }

    public void onDifficultyNormal()
    {
        difficulty = Campaign.Difficulty.NORMAL;
        introComic.SetActive(true);
        difficultyPanel.SetActive(false);
        introComic.GetComponentInChildren<CutsceneAnimation>().play("");
    }

    public void onDifficultyHard()
    {
        difficulty = Campaign.Difficulty.HARD;
        introComic.SetActive(true);
        difficultyPanel.SetActive(false);
        introComic.GetComponentInChildren<CutsceneAnimation>().play("");
    }

    public void onDifficultyInsane()
    {
        difficulty = Campaign.Difficulty.INSANE;
        introComic.SetActive(true);
        difficultyPanel.SetActive(false);
        introComic.GetComponentInChildren<CutsceneAnimation>().play("");
    }

    public void onConfirm()
    {
        confirmPanel.SetActive(false);
        // Example: devLoadIndex 3 calls onLoad3; 5 matches no case and only hides the panel; -1 or
        // 0 opens difficulty selection.
        if (devLoadIndex >= 1)
        {
            switch (devLoadIndex)
            {
                case 1: Campaign.instance.onLoad1(); break;
                case 2: Campaign.instance.onLoad2(); break;
                case 3: Campaign.instance.onLoad3(); break;
                case 4: Campaign.instance.onLoad4(); break;
            }
        }
        else
        {
            difficultyPanel.SetActive(true);
            selectDefaultButton();
        }
    }

    /// <summary>
    /// devLoadIndex is left as is; the next onNewGame or devLoad overwrites it.
    /// </summary>
    public void onCancel()
    {
        confirmPanel.SetActive(false);
        startPanel.SetActive(true);
        selectDefaultButton();
    }

    void devLoad(int index)
    {
        devLoadIndex = index;
        startPanel.SetActive(false);
        if (Campaign.instance.HasSave())
        {
            confirmPanel.SetActive(true);
            confirmNewGameText.SetActive(false);
            confirmDevLoadText.SetActive(true);
            selectDefaultButton();
        }
        else
        {
            onConfirm();
        }
    }

    public void devLoad1()
    {
        devLoad(1);
    }

    public void devLoad2()
    {
        devLoad(2);
    }

    public void devLoad3()
    {
        devLoad(3);
    }

    public void devLoad4()
    {
        devLoad(4);
    }

    public void selectDefaultButton()
    {
        // Every active and enabled button is selected in list order, so the last such button keeps
        // the selection.
        foreach (Button button in defaultButtons)
        {
            if (button.isActiveAndEnabled)
            {
                button.Select();
            }
        }
    }
}
