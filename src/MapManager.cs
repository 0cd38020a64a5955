using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using InControl;
using SimpleJSON;
using Spine.Unity;

/// <summary>
/// The Map scene's root "MapManager": the level icons (Icon components below it, named by level
/// id), the shop icon ("ShopIcon") and, on the "Main Menu" canvas, the loading overlay
/// ("Loading"), the records board ("RecordsPanel": "Objectives/1..3" and "Highscore" texts) and
/// the option board ("Options", whose "Records" button toggles the records board). Levels before
/// the slot's first locked level can be played; a level cleared for the first time is unlocked
/// here on arrival.
/// </summary>
public class MapManager : MonoBehaviour
{
    public GameObject mainMenu;
    // Shown on the Main Menu canvas after some unlocks; it calls AfterIconUnlock when answered.
    public RatePopup ratePopup;

    public bool recordsOpen;
    public bool optionsOpen;

    SavedData savedData;
    LichtShop shopManager;
    Loading loading;
    GameObject records;
    GameObject options;
    Dictionary<string, Icon> icons = new Dictionary<string, Icon>();
    // Set once a level or the main menu is being loaded; the map then takes no more input.
    bool leaving;

    void Start()
    {
        if (mainMenu == null)
        {
            mainMenu = GameObject.Find("Main Menu");
        }
        savedData = (SavedData)Resources.Load("SavedData/NewSavedData");
        shopManager = GameObject.Find("ShopManager").GetComponent<LichtShop>();
        loading = mainMenu.transform.Find("Loading").GetComponent<Loading>();
        records = mainMenu.transform.Find("RecordsPanel").gameObject;
        options = mainMenu.transform.Find("Options").gameObject;
        foreach (Icon icon in GetComponentsInChildren<Icon>(true))
        {
            icons[icon.name] = icon;
        }

        options.transform.Find("Records").GetComponent<Button>().onClick.AddListener(OnClickRecords);
        Utils.GetPromptBack(mainMenu.transform).Find("Back").GetComponent<Button>().onClick.AddListener(OnClickBack);
        Utils.ActivatePromptBack(mainMenu.transform);

        records.SetActive(false);
        recordsOpen = false;
        ActivateOptions();
        EnableIconColliders();

        string levelToUnlock = savedData.slotFields.isPlus ? savedData.slotFields.levelToUnlockPlus : savedData.slotFields.levelToUnlock;
        if (!string.IsNullOrEmpty(levelToUnlock))
        {
            StartCoroutine(UnlockIcon(levelToUnlock));
        }
    }

    string FirstLockedLevel()
    {
        return savedData.slotFields.isPlus ? savedData.slotFields.firstLockedLevelPlus : savedData.slotFields.firstLockedLevel;
    }

    string LastSelectedLevel()
    {
        return savedData.slotFields.isPlus ? savedData.slotFields.lastSelectedLevelPlus : savedData.slotFields.lastSelectedLevel;
    }

    /// <summary>
    /// A level is open when it comes before the first locked one; with no locked level left (all
    /// cleared) every level is open.
    /// </summary>
    bool IsUnlocked(string level)
    {
        int firstLocked = Utils.levels.IndexOf(FirstLockedLevel());
        return Utils.levels.Contains(level) && (firstLocked < 0 || Utils.levels.IndexOf(level) < firstLocked);
    }

    /// <summary>
    /// Starts the clicked level: it becomes the slot's last selected level and the loading overlay
    /// takes over. Locked levels and clicks after the first are ignored.
    /// </summary>
    public void PressedLevel(string level)
    {
        if (leaving || !IsUnlocked(level))
        {
            return;
        }
        leaving = true;
        icons[level].isFocused = true;
        if (savedData.slotFields.isPlus)
        {
            savedData.slotFields.lastSelectedLevelPlus = level;
        }
        else
        {
            savedData.slotFields.lastSelectedLevel = level;
        }
        DisableIconColliders();
        Utils.DeactivatePromptBack(mainMenu.transform);
        loading.LoadScene("Level_" + level);
    }

    /// <summary>
    /// The level icons fade out (0) while the shop covers the map and back in (1) after.
    /// </summary>
    public void ShopTweenIconAlpha(int alpha)
    {
        foreach (Icon icon in icons.Values)
        {
            icon.StartTweenIconAlpha(alpha, 0.35f);
        }
    }

    public void DisableIconColliders()
    {
        foreach (Icon icon in icons.Values)
        {
            icon.GetComponent<Collider2D>().enabled = false;
        }
    }

    /// <summary>
    /// Only the open levels take clicks again.
    /// </summary>
    public void EnableIconColliders()
    {
        foreach (Icon icon in icons.Values)
        {
            icon.GetComponent<Collider2D>().enabled = !leaving && IsUnlocked(icon.name);
        }
    }

    /// <summary>
    /// The newly reached level's icon plays its unlock; after a beaten boss (a new episode opens)
    /// the player is asked once more for a rating until a review was posted. AfterIconUnlock ends
    /// it, from here or from the rate popup.
    /// </summary>
    IEnumerator UnlockIcon(string level)
    {
        DisableIconColliders();
        if (icons.ContainsKey(level))
        {
            yield return new WaitForSeconds(1f);
            Utils.FSound("level unlock");
            icons[level].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "unlock", false);
            yield return new WaitForSeconds(1.5f);
        }

        if (ratePopup != null && level.EndsWith(".1") && PlayerPrefs.GetString("reviewPosted") != "yes")
        {
            StartCoroutine(ratePopup.ShowCustomRatePopup(gameObject, 0.5f));
        }
        else
        {
            AfterIconUnlock();
        }
    }

    /// <summary>
    /// Saves the unlock: the level to unlock becomes playable and selected (it was the first
    /// locked one, so the next level becomes the first locked), and the map takes clicks again.
    /// </summary>
    public void AfterIconUnlock()
    {
        SlotFields slot = savedData.slotFields;
        string level = slot.isPlus ? slot.levelToUnlockPlus : slot.levelToUnlock;
        bool opens = Utils.levels.Contains(level) && !IsUnlocked(level);
        if (slot.isPlus)
        {
            if (opens)
            {
                slot.firstLockedLevelPlus = Utils.NextLevel(level);
                slot.lastSelectedLevelPlus = level;
            }
            slot.levelToUnlockPlus = string.Empty;
        }
        else
        {
            if (opens)
            {
                slot.firstLockedLevel = Utils.NextLevel(level);
                slot.lastSelectedLevel = level;
            }
            slot.levelToUnlock = string.Empty;
        }
        SaveGame.SlotSave(slot.slot);
        EnableIconColliders();
    }

    // ---- Records board ----

    void OnClickRecords()
    {
        if (recordsOpen)
        {
            DeactivateRecords(true);
        }
        else
        {
            ActivateRecords(LastSelectedLevel());
        }
    }

    /// <summary>
    /// Shows the level's three objectives for the slot's mode and its highscore.
    /// </summary>
    void ActivateRecords(string level)
    {
        Utils.FSound("button press");
        bool hardcore = savedData.slotFields.mode == "hardcore";
        bool plus = savedData.slotFields.isPlus;
        JSONNode levelObjectives = JSON.Parse(loading.levelObjectivesJSON.text)[level];

        Transform objectives = records.transform.Find("Objectives");
        objectives.Find("1").GetComponent<Text>().text = Utils.GetBronzeObjectiveLocal(level);
        for (int i = 2; i <= 3; i++)
        {
            string objective = (string)levelObjectives[Utils.GetObjectiveType(i.ToString(), hardcore, plus)];
            objectives.Find(i.ToString()).GetComponent<Text>().text = Utils.GetSilverGoldObjectiveLocal(objective);
        }

        int highscore = 0;
        foreach (LevelData levelData in plus ? savedData.slotFields.levelsDataPlus : savedData.slotFields.levelsData)
        {
            if (levelData.name == level)
            {
                highscore = levelData.highscore;
            }
        }
        records.transform.Find("Highscore").GetComponent<Text>().text = highscore.ToString("D7");

        records.SetActive(true);
        recordsOpen = true;
    }

    public void DeactivateRecords(bool withSound)
    {
        if (withSound)
        {
            Utils.FSound("go back");
        }
        records.SetActive(false);
        recordsOpen = false;
    }

    // ---- Option board ----

    public void ActivateOptions()
    {
        options.SetActive(true);
        optionsOpen = true;
    }

    public void DeactivateOptions()
    {
        options.SetActive(false);
        optionsOpen = false;
    }

    /// <summary>
    /// After a purchase with a pad, the selection goes back from the buy buttons to the chosen
    /// power in the shop's list.
    /// </summary>
    public void BackToLeftSidePad()
    {
        shopManager.DeselectButtonPad();
        Transform power = mainMenu.transform.Find("LichtShop/LeftSide/Powers/" + savedData.slotFields.lastSelectedPower);
        Utils.SelectOption(shopManager.eventSystem, power.gameObject);
    }

    // ---- Back ----

    /// <summary>
    /// Back closes the shop, then the records board, and otherwise returns to the main menu.
    /// </summary>
    void OnClickBack()
    {
        if (leaving)
        {
            return;
        }
        if (shopManager.isActive)
        {
            transform.Find("ShopIcon").GetComponent<ShopIcon>().CloseShopIcon();
        }
        else if (recordsOpen)
        {
            DeactivateRecords(true);
        }
        else
        {
            leaving = true;
            Utils.FSound("go back");
            DisableIconColliders();
            loading.LoadScene("Menu");
        }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) || InputManager.ActiveDevice.Action2.WasPressed)
        {
            OnClickBack();
        }
        else if (ControllerManager.Instance.getPad() && !leaving)
        {
            if (shopManager.isActive)
            {
                ShopPad();
            }
            else
            {
                MapPad();
            }
        }
    }

    // ---- Pad ----

    // The pad's stop on the map: an open level or, after the last one, the shop.
    string padFocus;

    /// <summary>
    /// Left and right move the focus (first on the last selected level) and each icon fades by its
    /// place from it; the focus is highlighted and pressed through the icons' own mouse handlers.
    /// </summary>
    void MapPad()
    {
        int move = Utils.MenuRight() ? 1 : Utils.MenuLeft() ? -1 : 0;
        if (move != 0 || padFocus == null)
        {
            List<string> stops = Utils.levels.FindAll(IsUnlocked);
            stops.Add("ShopIcon");
            int focus = Mathf.Clamp(stops.IndexOf(padFocus ?? LastSelectedLevel()) + move, 0, stops.Count - 1);
            if (padFocus != null)
            {
                transform.Find(padFocus).SendMessage("OnMouseExit");
            }
            padFocus = stops[focus];
            transform.Find(padFocus).SendMessage("OnMouseEnter");
            foreach (Icon icon in icons.Values)
            {
                icon.positionNumber = Utils.levels.IndexOf(icon.name) - focus;
                icon.TweenIconAlpha();
            }
        }
        else if (InputManager.ActiveDevice.Action1.WasPressed)
        {
            // An opening shop starts with nothing selected.
            shopManager.eventSystem.SetSelectedGameObject(null);
            transform.Find(padFocus).SendMessage("OnMouseDown");
        }
    }

    /// <summary>
    /// In the shop the selection starts on the last selected power. Up and down move it along the
    /// powers and Action1 picks one; then left and right choose its level, Action1 goes to the buy
    /// button and Action1 there presses it.
    /// </summary>
    void ShopPad()
    {
        GameObject selected = shopManager.eventSystem.currentSelectedGameObject;
        PowerIcon[] powers = shopManager.GetComponentsInChildren<PowerIcon>();
        int power = System.Array.FindIndex(powers, p => p.name == savedData.slotFields.lastSelectedPower);
        int move = Utils.MenuDown() ? 1 : Utils.MenuUp() ? -1 : 0;
        if (selected == null)
        {
            BackToLeftSidePad();
            powers[power].OnMouseEnter();
        }
        else if (selected.transform.parent.name == "Powers")
        {
            if (move != 0)
            {
                powers[power].OnMouseExit();
                power = Utils.NextInListRotating(power + move, powers.Length);
                Utils.SelectOption(shopManager.eventSystem, selected.transform.parent.Find(powers[power].name).gameObject);
                powers[power].OnMouseEnter();
            }
            else if (InputManager.ActiveDevice.Action1.WasPressed)
            {
                powers[power].OnMouseDown();
                shopManager.SelectButtonPad(powers[power].name, "enter");
            }
        }
        else if (Utils.MenuLeft() || Utils.MenuRight())
        {
            shopManager.SelectButtonPad(powers[power].name, Utils.MenuLeft() ? "left" : "right");
        }
        else if (InputManager.ActiveDevice.Action1.WasPressed)
        {
            Button buy = mainMenu.transform.Find("LichtShop/RightSide/BuyMobile/BuyCostMenu/Buy").GetComponent<Button>();
            if (selected != buy.gameObject)
            {
                shopManager.SelectBuyPad();
            }
            // A button takes a press only when it can be used.
            else if (buy.interactable)
            {
                buy.onClick.Invoke();
            }
        }
    }
}
