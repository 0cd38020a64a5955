/*
 * Runs an in-game shop where the player browses powers, buys levels 1 to 3 with saved money and
 * equips one power per type. Start parses a JSON asset of per-power, per-level data (prices,
 * cooldown, duration, video suffix, type), caches UI references found under "Main Menu" and wires
 * the button listeners, so it must run before anything else here is called. Two layouts share the
 * state in _chosenPower and selectedLevel: a three-row layout driven by OnClickBuy, and a
 * single-button pad/mobile layout driven by SetPowerInfo, UpdateButtonsMobile and
 * OnClickBuyMobile. Purchases and equip changes are written into savedData and then saved. Several
 * coroutines run on short delays, and later ones read dictionaries that earlier ones fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UniLinq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine.Unity;
using SimpleJSON;

public class LichtShop : MonoBehaviour
{
    Transform powerLevelRight;
    Transform powerPointers;
    Transform mainMenu;
    GameObject chosenPowerIcon;
    GameObject noMoney;

    /// <summary>
    /// Filled by PopulatePowerIconsList with the active children of "PowerIcons". Each icon's
    /// GameObject name is used as the power key in the JSON, in savedData and in the Spine
    /// attachment names, so the names must match exactly and must be unique, because the
    /// dictionaries built from them use Add.
    /// </summary>
    List<GameObject> powerIcons = new List<GameObject>();
    [SerializeField]
    List<PowerSprite> powerSprites = new List<PowerSprite>();
    /// <summary>
    /// Icons whose next level was affordable at the last indicator check, mapped to that next
    /// level. CheckNewPowersIndicators replaces it wholesale and CheckLevelExclamationMarks reads
    /// it, so the indicator pass has to run before the exclamation pass.
    /// </summary>
    Dictionary<GameObject, int> lastNewPowersIconsLevels = new Dictionary<GameObject, int>();
    
    /// <summary>
    /// Gamepad glyphs shown beside the activation heading in SetPowerDescription, chosen by the
    /// power's JSON "type": 1 for "attack", 2 for "uber" and 3 for "defence".
    /// </summary>
    public Sprite powerButton1;
    public Sprite powerButton2;
    public Sprite powerButton3;

    //PowerUpShop
    public TextAsset powerupShopJSON;
    /// <summary>
    /// Parsed from powerupShopJSON in Start. It is read as [power]["type"] and as
    /// [power]["level"]["1".."3"][price key | "cooldown" | "duration" | "video"].
    /// </summary>
    JSONNode powerupShop;
    
    /// <summary>
    /// Key of the price field used by every price lookup. Start sets it to "price", or to "priceRQ"
    /// when the save's mode is "hardcore".
    /// </summary>
    string priceTag;
    /// <summary>
    /// The three price colours are assigned in Start; SetPriceColor applies them to a row's level
    /// text and its price digits.
    /// </summary>
    Color enabledColor;
    Color disabledColor;
    Color boughtColor;
    /// <summary>
    /// Row buttons of the three-row layout. Their Image sprite also acts as state: OnClickBuy only
    /// buys or equips when the sprite is not disabledSprite.
    /// </summary>
    GameObject buy1;
    GameObject buy2;
    GameObject buy3;
    GameObject equipped;
    GameObject unequipped;
    GameObject activationBackground;
    GameObject durationBackground;
    /// <summary>
    /// The single buy/equip button inside buyCostMenu, used by the pad/mobile layout and wired to
    /// OnClickBuyMobile.
    /// </summary>
    GameObject buy;

    GameObject cooldownBackground;
    
    /// <summary>
    /// Row texts of the three-row layout. The one-argument SetPowerDescription assigns them, along
    /// with priceMono1..3, before UpdateButtonsNew colours them.
    /// </summary>
    Text level1;
    Text level2;
    Text level3;

    /// <summary>
    /// Price displays whose children all carry a Text component, which SetPriceColor requires.
    /// priceMono (the fourth one) is re-found under buyCostMenu on every pad/mobile refresh.
    /// </summary>
    Transform priceMono1;
    Transform priceMono2;
    Transform priceMono3;
    Transform priceMono;
    TextMeshProUGUI activation;
    TextMeshProUGUI duration;
    TextMeshProUGUI description;
    TextMeshProUGUI cooldown;
    public Color buyTextColor;
    public Color equipTextColor;
    public Color disabledTextColor;
    public Sprite buySprite;
    public Sprite equipSprite;
    public Sprite disabledSprite;

    /// <summary>
    /// Set true by OpenShop and false by CloseShop.
    /// </summary>
    public bool isActive = false;

    public SavedData savedData;
    public EventSystem eventSystem;
    /// <summary>
    /// Level currently previewed, normally 1 to 3. SetPowerInfo sets it, and SelectButtonPad steps
    /// it. PlayMovie, FadeInDuration and ChangeInfoDescription read it afterwards, and some of them
    /// map 0 to 1.
    /// </summary>
    public int selectedLevel;

    MapManager mapManager;

    /// <summary>
    /// Created lazily from VideoManagerPrefab by PlayMovie. It is destroyed and nulled in CloseShop
    /// and OnDestroy, so the next open creates a fresh one.
    /// </summary>
    MediaPlayerCtrl videoManager;
    public MediaPlayerCtrl VideoManagerPrefab;

    /// <summary>
    /// Seconds that FadeInActivation and FadeInDuration wait before scheduling their fade-out with
    /// Invoke.
    /// </summary>
    public float fadeOutStartTime;

    Button level1Mobile;
    Button level2Mobile;
    Button level3Mobile;
    GameObject buyCostMenu;
    Button powerInfoButton;
    GameObject infoSide;
    /// <summary>
    /// Tracks the info side panel. ClosePowerInfo only plays the fade-out when this is true, so it
    /// is fine to call it at any time.
    /// </summary>
    bool infoSideOpen = false;

    // New powers notifications
    ExclamationMarkLevel exclamation1;
    ExclamationMarkLevel exclamation2;
    ExclamationMarkLevel exclamation3;

    /// <summary>
    /// Name of the power shown on the right side. It is restored from lastSelectedPower in Start
    /// and changed by DescriptionPreview and PressedPower; most display and buy methods read it
    /// instead of taking a parameter.
    /// </summary>
    string _chosenPower;

    /// <summary>
    /// Inspector pair of icon sprites for one power; name must equal the power key used in
    /// _chosenPower.
    /// </summary>
    [System.Serializable]
    class PowerSprite
    {
        public string name;
        public Sprite unequipped;
        public Sprite equipped;
    }

    // used in inspector
    public void PressBuyButton()
    {
        // Maps selectedLevel to its row button. Any value other than 1, 2 or 3 does nothing.
        if(selectedLevel == 1)
        {
            OnClickBuy(1, buy1);
        }
        else if(selectedLevel == 2)
        {
            OnClickBuy(2, buy2);
        }
        else if(selectedLevel == 3)
        {
            OnClickBuy(3, buy3);
        }
    }

    /// <summary>
    /// Keyboard/mouse counterpart of SetSelectedLevel: it focuses the row button and previews that
    /// level's description and cooldown. The level is clamped to 0..3, and 0 leaves nothing
    /// selected after DeselectButtonPad has cleared the focus.
    /// </summary>
    void SelectBuyButton(int powerLevel)
    {
        DeselectButtonPad();
        if(powerLevel < 0)
        {
            powerLevel = 0;
        }
        if(powerLevel > 3)
        {
            powerLevel = 3;
        }
        if(powerLevel == 1)
        {
            Utils.SelectOption(eventSystem, buy1);
            OnPointerEnterChangeDescription("1");
        }
        else if(powerLevel == 2)
        {
            Utils.SelectOption(eventSystem, buy2);
            OnPointerEnterChangeDescription("2");
        }
        else if(powerLevel >= 3)
        {
            Utils.SelectOption(eventSystem, buy3);
            OnPointerEnterChangeDescription("3");
        }
    }
    
    /// <summary>
    /// Pad path: it focuses and highlights the level button, then calls SetPowerInfo to refresh the
    /// whole right side for that level. After clamping, 0 highlights no button, and
    /// SetPowerDescription then logs an error and returns without updating the texts.
    /// </summary>
    void SetSelectedLevel(int powerLevel)
    {
        DeselectButtonPad();

        if(powerLevel < 0)
        {
            powerLevel = 0;
        }
        if(powerLevel > 3)
        {
            powerLevel = 3;
        }
        if(powerLevel == 1)
        {
            Utils.SelectOption(eventSystem, level1Mobile.gameObject);
            Animator anim = level1Mobile.GetComponent<Animator>();
            anim.SetTrigger("Highlighted");
        }
        else if(powerLevel == 2)
        {
            Utils.SelectOption(eventSystem, level2Mobile.gameObject);
            Animator anim = level2Mobile.GetComponent<Animator>();
            anim.SetTrigger("Highlighted");
        }
        else if(powerLevel >= 3)
        {
            Utils.SelectOption(eventSystem, level3Mobile.gameObject);
            Animator anim = level3Mobile.GetComponent<Animator>();
            anim.SetTrigger("Highlighted");
        }
        SetPowerInfo(powerLevel);
    }

    // every time a direction is pressed this method is called to change the level 
    public void SelectButtonPad(string powerName, string direction)
    {
        // get the current level 
        int currentLevel = GetPowerLevel(powerName);
        // "enter" jumps to the next level to buy, capped at 3: owned 0 gives 1, owned 1 gives 2,
        // and owned 2 or 3 gives 3.
        if(direction == "enter")
        {
            // try to select what is maximum available level, if not highlight the smaller one
            if(currentLevel == 0)
            {
                selectedLevel = 1;
            }
            else if(currentLevel == 1)
            {
                selectedLevel = 2;
            }
            else if(currentLevel >= 2)
            {
                selectedLevel = 3;
            }
        }
        else if(direction == "up")
        {
            // Up and down wrap around within 1..3, for example 1 up gives 3 and 3 down gives 1.
            selectedLevel--;
            if(selectedLevel < 1)
            {
                selectedLevel = 3;
            }
        }
        else if(direction == "down")
        {
            selectedLevel++;
            if(selectedLevel > 3)
            {
                selectedLevel = 1;
            }
        }
        else if(direction == "left")
        {
            // Example: owned 2 with level 2 selected gives 1, which is below the owned level, so
            // the selection jumps to 3. Owned 0 with level 1 selected gives 0, which also becomes
            // 3.
            selectedLevel--;
            if(selectedLevel < 1 || selectedLevel < currentLevel)
            {
                selectedLevel = 3;
            }
        }
        else if(direction == "right")
        {
            selectedLevel++;
            // Moving right past 3, or below the owned level, clamps to the owned level, or to 1 for
            // an unowned power.
            if(selectedLevel > 3 || selectedLevel < currentLevel)
            {
                // Example: owned 2 with level 3 selected gives 4, which resets to Mathf.Max(2, 1)
                // = 2.
                selectedLevel = Mathf.Max(currentLevel, 1);
            }
        }

        // With a pad the level buttons are driven through SetPowerInfo; otherwise the row buy
        // buttons are focused.
        if(ControllerManager.Instance.getPad())
        {
            SetSelectedLevel(selectedLevel);
        }
        else
        {
            SelectBuyButton(selectedLevel);
        }        
    }

    public void SelectBuyPad()
    {
        DeselectButtonPad();
        Utils.SelectOption(eventSystem, buy);
    }

    // used to deselect all the buttons in the pad
    public void DeselectButtonPad()
    {
        // Clearing the focus first ensures that no stale focus survives.
        // OnPointerExitChangeDescription then restores the description for the owned level (or
        // level 1).
        eventSystem.SetSelectedGameObject(null);

        OnPointerExitChangeDescription();

        // Only interactable buttons are reset, so a button that ManageLevelHighlights sent to
        // "Disabled" keeps that look.
        if(ControllerManager.Instance.getPad())
        {
            //set buttons to normal if interactable
            Animator button1Anim = level1Mobile.GetComponent<Animator>();
            Animator button2Anim = level2Mobile.GetComponent<Animator>();
            Animator button3Anim = level3Mobile.GetComponent<Animator>();
            if (level1Mobile.GetComponent<Button>().interactable)
            {
                button1Anim.SetTrigger("Normal");
            }
            if (level2Mobile.GetComponent<Button>().interactable)
            {
                button2Anim.SetTrigger("Normal");
            }
            if (level3Mobile.GetComponent<Button>().interactable)
            {
                button3Anim.SetTrigger("Normal");
            }
        }
    }
    /// <summary>
    /// Appends without clearing and skips inactive children. Start calls it once, before
    /// SetPowerLevels uses the list.
    /// </summary>
    void PopulatePowerIconsList()
    {
        Transform powerParent = transform.Find("PowerIcons");
        foreach(Transform p in powerParent)
        {
            if (p.gameObject.activeSelf){
                powerIcons.Add(p.gameObject);
            }
        }
    }
    /// <summary>
    /// Builds a bold localized form heading for the level. "2" and "3" pick their own keys and any
    /// other value, "1" included, uses the simple form. LichtRein gets no heading.
    /// </summary>
    string StartDescription(string level)
    {

        if(_chosenPower == "LichtRein")
        {
            return String.Empty;
        }
        string type = "txt_simpleForm";
        if(level == "2")
        {
            type = "txt_expandedForm";
        }
        if(level == "3")
        {
            type = "txt_uberForm";
        }
        string subTitile = "<b>" + S_Locals.instance.GetCurrentLanguageString(type) + "</b> ";

        return subTitile;
    }

    string ActivationDevice()
    {
        if(ControllerManager.Instance.getPad())
        {
            return "activationController";
        }
        else
        {
            return "activationMouse";
        }
    }
    /// <summary>
    /// Used on hover to show the hovered level's description and cooldown for _chosenPower. Nothing
    /// here changes selectedLevel.
    /// </summary>
    public void OnPointerEnterChangeDescription(string level)
    {
        string name = _chosenPower;
        description.text = GetPowerDescription(level, name);

        cooldown.text = GetPowerCooldown(level, name);
    }
     /// <summary>
     /// Falls back to the owned level, or "1" for an unowned power. For example, owned 2 shows the
     /// "_desc2" text and level "2" cooldown.
     /// </summary>
     public void OnPointerExitChangeDescription()
     {
        string name = _chosenPower;

        // if player has the power it goes to that level, if not goes to level 1
        string level =  GetPowerLevel(name) > 0 ? GetPowerLevel(name).ToString() : "1";
        description.text = GetPowerDescription(level, name);

        cooldown.text = GetPowerCooldown(level, name);
     }

    // batch of method to encapsulate complex calls
    void EnableButton(GameObject button, string txt)
    {
        button.GetComponent<Image>().enabled = true;
        button.transform.Find("Text").GetComponent<Text>().enabled = true;
        button.transform.Find("Text").GetComponent<Text>().text = txt;
    }
    /// <summary>
    /// The triangles mark bought or equipped levels in the three-row layout. UpdateButtonsNew hides
    /// all of them first, then re-enables those that apply.
    /// </summary>
    void DisableTriangles()
    {
        mainMenu.Find("LichtShop/RightSide/Buy/Level 1/Triangle").GetComponent<Image>().enabled = false;
        mainMenu.Find("LichtShop/RightSide/Buy/Level 2/Triangle").GetComponent<Image>().enabled = false;
        mainMenu.Find("LichtShop/RightSide/Buy/Level 3/Triangle").GetComponent<Image>().enabled = false;
    }
    void EnableTriangle(string number)
    {
        mainMenu.Find("LichtShop/RightSide/Buy/Level " + number + "/Triangle").GetComponent<Image>().enabled = true;
    }

    /// <summary>
    /// Recomputes the three-row layout from scratch. All rows are reset to disabled, bought rows
    /// are recoloured, and then only the next purchasable row is checked against the player's
    /// money.
    /// </summary>
    IEnumerator UpdateButtonsNew(string chosenPowerName)
    {
        // wait a moment so the previous panel could set the power level
        yield return new WaitForSeconds(0.1f);
        int currentLevel = GetPowerLevel(chosenPowerName);
        SetPriceColor(priceMono1, level1, disabledColor);
        SetPriceColor(priceMono2, level2, disabledColor);
        SetPriceColor(priceMono3, level3, disabledColor);
        // Rows up to the owned level use boughtColor. For example, owned 2 colours rows 1 and 2,
        // and row 3 stays disabled.
        switch (currentLevel)
        {
            case 1:
                SetPriceColor(priceMono1, level1, boughtColor);
                break;
            case 2:
                SetPriceColor(priceMono1, level1, boughtColor);
                SetPriceColor(priceMono2, level2, boughtColor);
                break;
            case 3:
                SetPriceColor(priceMono1, level1, boughtColor);
                SetPriceColor(priceMono2, level2, boughtColor);
                SetPriceColor(priceMono3, level3, boughtColor);
                break;
        }

        string buyLocals = S_Locals.instance.GetCurrentLanguageString("btn_buy");
        string equipLocals = S_Locals.instance.GetCurrentLanguageString("btn_equip");

        //to set all disabled...
        buy1.GetComponent<Image>().enabled = false;
        buy1.GetComponent<Image>().sprite = disabledSprite;
        Text buy1Text = buy1.transform.Find("Text").GetComponent<Text>();
        buy1Text.text = buyLocals;
        buy1Text.color = disabledTextColor;
        buy1Text.enabled = false;

        buy2.GetComponent<Image>().enabled = false;
        buy2.GetComponent<Image>().sprite = disabledSprite;
        Text buy2Text = buy2.transform.Find("Text").GetComponent<Text>();
        buy2Text.text = buyLocals;
        buy2Text.color = disabledTextColor;
        buy2Text.enabled = false;

        buy3.GetComponent<Image>().enabled = false;
        buy3.GetComponent<Image>().sprite = disabledSprite;
        Text buy3Text = buy3.transform.Find("Text").GetComponent<Text>();
        buy3Text.text = buyLocals;
        buy3Text.color = disabledTextColor;
        buy3Text.enabled = false;

        DisableTriangles();

        // The case is the owned level. Rows beyond the next level stay on disabledSprite even when
        // shown, so clicking them in OnClickBuy opens the no-money panel instead of buying.
        switch (currentLevel)
        {
            case 0:
                EnableButton(buy1, buyLocals);
                EnableButton(buy2, buyLocals);
                EnableButton(buy3, buyLocals);
                // The JSON price is parsed as double and compared with the saved money. Only row 1
                // can become buyable when nothing is owned.
                if (savedData.slotFields.moneyScore >= double.Parse(powerupShop[chosenPowerName]["level"]["1"][priceTag].Value))
                {
                    buy1.GetComponent<Image>().sprite = buySprite;
                    buy1Text.color = buyTextColor;
                    SetPriceColor(priceMono1, level1, enabledColor);
                }
                else
                {
                    buy1.GetComponent<Image>().sprite = disabledSprite;
                    buy1Text.color = disabledTextColor;
                    SetPriceColor(priceMono1, level1, disabledColor);
                }
                break;
            // Level 1 is owned: it shows a triangle if this power is equipped, otherwise it
            // becomes an Equip button. Level 2 is the only one that can be bought.
            case 1:                
                EnableButton(buy2, buyLocals);
                EnableButton(buy3, buyLocals);
                if (GetEquippedPower(chosenPowerName))
                {
                    EnableTriangle("1");
                }
                else
                {
                    EnableButton(buy1, equipLocals);
                    buy1.GetComponent<Image>().sprite = equipSprite;
                    buy1Text.color = equipTextColor;
                }

                if (savedData.slotFields.moneyScore >= double.Parse(powerupShop[chosenPowerName]["level"]["2"][priceTag].Value))
                {
                    buy2.GetComponent<Image>().sprite = buySprite;
                    buy2Text.color = buyTextColor;
                    SetPriceColor(priceMono2, level2, enabledColor);
                }
                else
                {
                    buy2.GetComponent<Image>().sprite = disabledSprite;
                    buy2Text.color = disabledTextColor;
                    SetPriceColor(priceMono2, level2, disabledColor);
                }
                break;
            // Level 2 is owned: level 1 always shows its triangle, level 2 shows a triangle or
            // Equip, and level 3 is priced.
            case 2:
                EnableTriangle("1");
                EnableButton(buy3, buyLocals);
                if (GetEquippedPower(chosenPowerName))
                {
                    EnableTriangle("2");
                }
                else
                {
                    EnableButton(buy2, equipLocals);
                    buy2.GetComponent<Image>().sprite = equipSprite;
                    buy2Text.color = equipTextColor;
                }
                if (savedData.slotFields.moneyScore >= double.Parse(powerupShop[chosenPowerName]["level"]["3"][priceTag].Value))
                {
                    buy3.GetComponent<Image>().sprite = buySprite;
                    buy3Text.color = buyTextColor;
                    SetPriceColor(priceMono3, level3, enabledColor);
                }
                else
                {
                    buy3.GetComponent<Image>().sprite = disabledSprite;
                    buy3Text.color = disabledTextColor;
                    SetPriceColor(priceMono3, level3, disabledColor);
                }
                break;
            // Fully owned: nothing is left to buy, and level 3 shows a triangle when equipped or
            // an Equip button otherwise.
            case 3:
                EnableTriangle("1");
                EnableTriangle("2");
                if (GetEquippedPower(chosenPowerName))
                {
                    EnableTriangle("3");
                }
                else
                {
                    EnableButton(buy3, equipLocals);
                    buy3.GetComponent<Image>().sprite = equipSprite;
                    buy3Text.color = equipTextColor;
                }
                break;
        }
    }

    /// <summary>
    /// The parameter shadows the selectedLevel field. The button becomes Equip when the previewed
    /// level equals the owned level, Buy when it is higher and hidden when it is lower; the extra
    /// panels are reset to hidden before the checks.
    /// </summary>
    void UpdateButtonsMobile(string chosenPowerName, int selectedLevel)
    {
        int currentLevel = GetPowerLevel(chosenPowerName);
        string buyLocals = S_Locals.instance.GetCurrentLanguageString("btn_buy");
        string equipLocals = S_Locals.instance.GetCurrentLanguageString("btn_equip");
        Text buttonText = buy.transform.Find("Text").GetComponent<Text>();

        GameObject needUpgrade = buyCostMenu.transform.Find("NeedUpgrade").gameObject;
        GameObject buttonLicht = buyCostMenu.transform.Find("LichtReinInfo").gameObject;

        buy.SetActive(true);
        buy.GetComponent<Button>().interactable = true; 
        priceMono.gameObject.SetActive(true);
        needUpgrade.SetActive(false);
        buttonLicht.SetActive(false);
        // LichtRein has a single tier. Any owned level is treated as 3 and the preview is forced
        // to 3, so the button is either Equip (owned) or Buy (not owned).
        if (chosenPowerName == "LichtRein")
        {
            if (currentLevel > 0)
            {
                currentLevel = 3;
            }
            selectedLevel = 3;
            buttonLicht.SetActive(true);
        }

        // Equipping an owned level is blocked (not interactable) when the power is already
        // equipped, and no price is shown.
        if (currentLevel == selectedLevel)
        {
            buttonText.text = equipLocals;
            priceMono.gameObject.SetActive(false);
            if (GetEquippedPower(chosenPowerName))
            {
                buy.GetComponent<Button>().interactable = false;
            }
        }
        else if (currentLevel < selectedLevel)
        {            
            buttonText.text = buyLocals;
            // When the player cannot afford the level, the button is disabled and buyCostMenu's
            // animator gets the "NoLSD" trigger.
            if (GetPowerPrice(chosenPowerName, selectedLevel) > savedData.slotFields.moneyScore)
            {
                buy.GetComponent<Button>().interactable = false;
                buyCostMenu.GetComponent<Animator>().SetTrigger("NoLSD");
            }
        }
        else if (currentLevel > selectedLevel)
        {
            buy.SetActive(false);
            priceMono.gameObject.SetActive(false);
        }

        // Skipping a level is blocked. For example, owned 0 with level 2 previewed gives a gap of
        // 2, so the price is hidden, "NeedUpgrade" is shown and Buy is disabled.
        if (chosenPowerName != "LichtRein" && (selectedLevel - currentLevel) >= 2)
        {
            priceMono.gameObject.SetActive(false);
            needUpgrade.SetActive(true);
            buy.GetComponent<Button>().interactable = false;
        }

        // Delayed so the exclamation check runs after this refresh has finished.
        StartCoroutine(CheckLevelExclamationMarks(0.15f));
    }

    void DisableAllExclamationMarks()
    {
        SwitchExclamationMark(1, false);
        SwitchExclamationMark(2, false);
        SwitchExclamationMark(3, false);
    }

    /// <summary>
    /// Shows the exclamation on the chosen power's next level when that icon was in the last
    /// affordable set and the money still covers its price. LichtRein, icons not in the set and
    /// unaffordable levels clear all three marks.
    /// </summary>
    IEnumerator CheckLevelExclamationMarks(float delay)
    {
        yield return new WaitForSeconds(delay);

        GameObject chosenPowerIcon = lastNewPowersIconsLevels.Keys.ToList().Find(p => p.name == _chosenPower);
        if(chosenPowerIcon != null && chosenPowerIcon.name != "LichtRein"){
            int powerLevel = lastNewPowersIconsLevels[chosenPowerIcon];
            // The level comes from lastNewPowersIconsLevels, so it is always the next level (1 to
            // 3) that was recorded for this icon.
            int price = int.Parse((string)powerupShop[_chosenPower]["level"][powerLevel.ToString()][priceTag]);
            long currentMoney = savedData.slotFields.moneyScore;
            if (currentMoney >= price)
            {
                SwitchExclamationMark(powerLevel, true);
            } else {
                DisableAllExclamationMarks();
            }
        } else {
            DisableAllExclamationMarks();
        }
    }

    /// <summary>
    /// Keeps at most one mark on: the given level gets switchOn and the other two are forced off.
    /// Levels outside 1..3 change nothing.
    /// </summary>
    void SwitchExclamationMark(int level, bool switchOn)
    {
        if(level == 1){
            exclamation1.SwitchNewPowers(switchOn);
            exclamation2.SwitchNewPowers(false);
            exclamation3.SwitchNewPowers(false);
        } else if(level == 2){
            exclamation1.SwitchNewPowers(false);
            exclamation2.SwitchNewPowers(switchOn);
            exclamation3.SwitchNewPowers(false);
        } else if(level == 3){
            exclamation1.SwitchNewPowers(false);
            exclamation2.SwitchNewPowers(false);
            exclamation3.SwitchNewPowers(switchOn);
        }
    }

    void SetAlphaForChildren(float amount, Transform priceMono)
    {
        foreach (Transform t in priceMono)
        {
            Color originalPrice = t.GetComponent<Text>().color;
            t.GetComponent<Text>().color = new Color(originalPrice.r, originalPrice.g, originalPrice.b, amount);
        }
    }

    /// <summary>
    /// Colours every child of the price transform as well as the level text. Each child must have a
    /// Text component.
    /// </summary>
    void SetPriceColor(Transform priceMono, Text levelText, Color colorPrice)
    {
        foreach (Transform t in priceMono)
        {
            t.GetComponent<Text>().color = colorPrice;
        }
        levelText.color = colorPrice;
    }

    string ReplaceGlyph(string beforeReplace)
    {
        string afterReplaced = beforeReplace;
        afterReplaced = afterReplaced.Replace("<sprite name=\"gl_0\">", "2F");
        afterReplaced = afterReplaced.Replace("<sprite name=\"gl_3\">", "4F");
        afterReplaced = afterReplaced.Replace("<sprite name=\"gl_1\">", "3F");
        return afterReplaced;
    }

    /// <summary>
    /// The localisation key is the power name plus "_desc" plus the level, for example
    /// "&lt;power&gt;_desc2". It is prefixed with the form heading from StartDescription.
    /// </summary>
    string GetPowerDescription(string descriptionLevel, string descriptionPowerName)
    {
        string powerDescriptionLevel = S_Locals.instance.GetCurrentLanguageString(descriptionPowerName + "_desc" + descriptionLevel);
        return StartDescription(descriptionLevel) + powerDescriptionLevel;
    }

    /// <summary>
    /// Produces "&lt;cooldown label&gt; &lt;value&gt;s", where the value is the JSON "cooldown"
    /// string for that power and level, cast from the node.
    /// </summary>
    string GetPowerCooldown(string cooldownPowerLevel, string cooldownPowerName)
    {
        string strCooldown = S_Locals.instance.GetCurrentLanguageString("txt_cooldown");
        string value = strCooldown + " " + (string)powerupShop[cooldownPowerName]["level"][cooldownPowerLevel]["cooldown"] + "s";
        return value;
    }

    /// <summary>
    /// Same pattern as the cooldown, but the label is upper-cased and followed by ": ".
    /// </summary>
    string GetPowerDuration(string durationPowerLevel, string durationPowerName)
    {
        string strDuration = S_Locals.instance.GetCurrentLanguageString("txt_duration").ToUpper();
        string value = strDuration + ": " + (string)powerupShop[durationPowerName]["level"][durationPowerLevel]["duration"] + "s";
        
        return value;
    }

    /// <summary>
    /// Refresh for the three-row layout. It re-finds the row texts and price displays, fills the
    /// name, description, cooldown and activation, writes all three prices, and then starts
    /// UpdateButtonsNew for the button states.
    /// </summary>
    void SetPowerDescription(string chosenPowerName)
    {
        TextMeshProUGUI powerName = mainMenu.Find("LichtShop/RightSide/PowerInfo/PowerNameMobile").GetComponent<TextMeshProUGUI>();
        level1 = mainMenu.Find("LichtShop/RightSide/Buy/Level 1").GetComponent<Text>();
        level2 = mainMenu.Find("LichtShop/RightSide/Buy/Level 2").GetComponent<Text>();
        level3 = mainMenu.Find("LichtShop/RightSide/Buy/Level 3").GetComponent<Text>();
        priceMono1 = mainMenu.Find("LichtShop/RightSide/Buy/Level 1/CostMono");
        priceMono2 = mainMenu.Find("LichtShop/RightSide/Buy/Level 2/CostMono");
        priceMono3 = mainMenu.Find("LichtShop/RightSide/Buy/Level 3/CostMono");

        string powerNameLoc = "txt_" + chosenPowerName + "Name";
        powerName.GetComponent<LocalizedText>().RequestLocalization(powerNameLoc);

        // Shows the owned level's text, or level 1 when the power is not owned.
        string powerLevel = GetPowerLevel(chosenPowerName) > 0 ? GetPowerLevel(chosenPowerName).ToString() : "1";
        description.text = GetPowerDescription(powerLevel, chosenPowerName);
        cooldown.text = GetPowerCooldown(powerLevel, chosenPowerName);

        string strHowToUse = S_Locals.instance.GetCurrentLanguageString("txt_howToUse");
        string strSubTitile = "<b>" + strHowToUse + "</b> ";
        string strActivation = S_Locals.instance.GetCurrentLanguageString(chosenPowerName + "_activation");
        activation.text = strSubTitile + strActivation;

        // Prices are parsed as int here, while UpdateButtonsNew compares them as double.
        priceMono1.GetComponent<Points>().UpdateScore(int.Parse(powerupShop[chosenPowerName]["level"]["1"][priceTag].Value), true);
        priceMono2.GetComponent<Points>().UpdateScore(int.Parse(powerupShop[chosenPowerName]["level"]["2"][priceTag].Value), true);
        priceMono3.GetComponent<Points>().UpdateScore(int.Parse(powerupShop[chosenPowerName]["level"]["3"][priceTag].Value), true);

        SetPriceColor(priceMono1, level1, disabledColor);
        SetPriceColor(priceMono2, level2, disabledColor);
        SetPriceColor(priceMono3, level3, disabledColor);

        StartCoroutine(UpdateButtonsNew(chosenPowerName));

        if (GetEquippedPower(chosenPowerName))
        {
            equipped.SetActive(true);
            unequipped.SetActive(false);
        }
        else
        {
            equipped.SetActive(false);
            unequipped.SetActive(true);
        }
    }

    /// <summary>
    /// Refresh for the pad/mobile layout, for a single previewed level. Level 0 is rejected because
    /// every lookup below needs a "1".."3" JSON key.
    /// </summary>
    void SetPowerDescription(string chosenPowerName, int level)
    {
        if(level == 0)
        {
            Debug.LogErrorFormat("[LichtShop] SetPowerDescription ({0}, {1}) level cannot be 0", chosenPowerName, level);
            return;
        }
        TextMeshProUGUI powerName = mainMenu.Find("LichtShop/RightSide/PowerInfo/PowerNameMobile").GetComponent<TextMeshProUGUI>();

        string powerNameLoc = "txt_" + chosenPowerName + "Name";
        powerName.GetComponent<LocalizedText>().RequestLocalization(powerNameLoc);

        string powerLevel = level.ToString();
        
        description.text = GetPowerDescription(powerLevel, chosenPowerName);
        cooldown.text = GetPowerCooldown(powerLevel, chosenPowerName);

        string strHowToUse = S_Locals.instance.GetCurrentLanguageString("txt_howToUse");
        string strSubTitile = "<b>" + strHowToUse + "</b> ";
        string strActivation = S_Locals.instance.GetCurrentLanguageString(chosenPowerName + "_activation");
        Image powerButton = activation.transform.Find("GamePadImage").GetComponent<Image>();
        // With a pad, the activation line is just the heading plus a glyph picked by power type; a
        // type other than the three listed keeps the glyph's previous sprite. Without a pad, the
        // localized "<power>_activation" text is shown and the glyph is hidden.
        if(ControllerManager.Instance.getPad())
        {
            activation.text = strSubTitile;
            powerButton.gameObject.SetActive(true);
            if(powerupShop[chosenPowerName]["type"].Value == "attack")
            {
                powerButton.sprite = powerButton1;
            }
            else if(powerupShop[chosenPowerName]["type"].Value == "uber")
            {
                powerButton.sprite = powerButton2;
            }
            else if(powerupShop[chosenPowerName]["type"].Value == "defence")
            {
                powerButton.sprite = powerButton3;
            }
        }
        else
        {
            powerButton.gameObject.SetActive(false);
            activation.text = strSubTitile + strActivation;
        }

        // mobile
        priceMono = buyCostMenu.transform.Find("CostMono");
        // Writes the price of the previewed level into the single cost display before
        // UpdateButtonsMobile decides whether to show it.
        priceMono.GetComponent<Points>().UpdateScore(int.Parse(powerupShop[chosenPowerName]["level"][level.ToString()][priceTag].Value), true);

        UpdateButtonsMobile(chosenPowerName, level);

        SetEquippedBanner(chosenPowerName);
    }

    void SetEquippedBanner(string chosenPowerName)
    {
        // fix banner for mobile
        if (GetEquippedPower(chosenPowerName))
        {
            equipped.SetActive(true);
            unequipped.SetActive(false);
        }
        else
        {
            equipped.SetActive(false);
            unequipped.SetActive(true);
        }
    }

    /// <summary>
    /// Central refresh for the pad/mobile layout. selectedLevel is stored first, because later
    /// calls such as PlayMovie, FadeInDuration and ChangeInfoDescription read the field rather than
    /// a parameter.
    /// </summary>
    void SetPowerInfo(int chosenPowerLevel)
    {
        selectedLevel = chosenPowerLevel;
        SetPowerLevelRight(_chosenPower); // this set a animation for the power level ui in the right side
        SetPowerDescription(_chosenPower, chosenPowerLevel);
    }
    /// <summary>
    /// Level indicator children are named "0".."3". All are hidden and then the one for the owned
    /// level is shown, for example "2" when level 2 is owned.
    /// </summary>
    void SetPowerLevelRight(string chosenPowerName)
    {        
        powerLevelRight.transform.Find("0").gameObject.SetActive(false);
        powerLevelRight.transform.Find("1").gameObject.SetActive(false);
        powerLevelRight.transform.Find("2").gameObject.SetActive(false);
        powerLevelRight.transform.Find("3").gameObject.SetActive(false);
        if(chosenPowerName != "LichtRein")
        {
            powerLevelRight.transform.Find(GetPowerLevel(chosenPowerName).ToString()).gameObject.SetActive(true);
        }
        else
        {
            powerLevelRight.transform.Find(GetPowerLevelForLichtRein().ToString()).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Purchases store LichtRein at level 3 (see SetPowerLevel), so a stored 1 or 3 both count as
    /// fully owned and anything else shows nothing.
    /// </summary>
    int GetPowerLevelForLichtRein()
    {
        if(GetPowerLevel("LichtRein") == 1 ||
           GetPowerLevel("LichtRein") == 3)
        {
            return 3;
        }
        else
        {
            return 0; // 0 to not highlight anything
        }
    }

    /// <summary>
    /// Picks the equipped or unequipped sprite for the chosen power's large icon.
    /// </summary>
    void SetChosenIconPowerSprite(){
        PowerSprite power = powerSprites.Find(p => p.name == _chosenPower);

        if (GetEquippedPower(power.name))
        {
            chosenPowerIcon.GetComponent<Image>().sprite = power.equipped;
        } else {
            chosenPowerIcon.GetComponent<Image>().sprite = power.unequipped;
        }
    }

    /// <summary>
    /// Restores the last viewed power from the save and previews its next level to buy.
    /// </summary>
    void SetChosenPower()
    {
        _chosenPower = savedData.slotFields.lastSelectedPower;

        SetChosenIconPowerSprite();
        SetPowerInfo(GetPowerLevelToBuy());
    }
    /// <summary>
    /// Levels below the owned one are disabled; the owned level and higher stay interactable, with
    /// the given level shown as pressed. For example, owned 2 with 3 selected disables 1, leaves 2
    /// normal and presses 3.
    /// </summary>
    void ManageLevelHighlights(int selectedLevel)
    {
        // Set highlights for all buttons
        int currentLevel = GetPowerLevel(_chosenPower);
        for(int i = 1; i <= 3; i++)
        {
            Transform button = mainMenu.Find("LichtShop/RightSide/BuyMobile/Level " + i.ToString());
            if (i < currentLevel)
            {                            
                button.GetComponent<Button>().interactable = false;
                button.GetComponent<Animator>().SetTrigger("Disabled");
            }
            else
            {
                if (!button.GetComponent<Button>().interactable)
                {
                    button.GetComponent<Button>().interactable = true;
                }

                if (i == selectedLevel)
                {
                    button.GetComponent<Animator>().SetTrigger("Pressed");
                }
                else
                {
                    button.GetComponent<Animator>().SetTrigger("Normal");
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds each Spine icon from the save. The power and equipped attachments are both cleared,
    /// then exactly one is set, and an equipped icon also starts the looping "equipped" animation.
    /// Each icon is then bound to the canvas pointer of the same name under
    /// "LichtShop/LeftSide/Powers".
    /// </summary>
    void SetPowerLevels()
    {
        for(int i = 0; i < powerIcons.Count; i++)
        {
            SkeletonAnimation skeletonIcon = powerIcons[i].GetComponent<SkeletonAnimation>();
            skeletonIcon.skeleton.SetAttachment("power", null);
            skeletonIcon.skeleton.SetAttachment("equipped", null);

            if (!GetEquippedPower(powerIcons[i].name))
            {
                skeletonIcon.skeleton.SetAttachment("power", powerIcons[i].name);
            }
            else
            {
                skeletonIcon.skeleton.SetAttachment("equipped", powerIcons[i].name + "_Eq");
                skeletonIcon.state.SetAnimation(0, "equipped" , true);
            }

            if(powerIcons[i].name != "LichtRein")
            {
                // The level attachment is named "Level " plus the owned level, so "Level 0"
                // through "Level 3" must exist in the skeleton.
                skeletonIcon.skeleton.SetAttachment("level", "Level " + GetPowerLevel(powerIcons[i].name) );
            }
            else
            {
                skeletonIcon.skeleton.SetAttachment("level", "Level " + GetPowerLevelForLichtRein() );
            }
            
            powerIcons[i].GetComponent<PositionWithCanvas>().canvasTransform = powerPointers.Find(powerIcons[i].name);
            powerIcons[i].GetComponent<PositionWithCanvas>().enabled = true;
        }
    }

    // used to show a power description when selected by mouse hover, not by actual purchase
    public void DescriptionPreview(string powerName)
    {
        // Stores the previewed power as lastSelectedPower in savedData as well, so it is restored
        // on the next Start.
        _chosenPower = powerName;
        SetChosenIconPowerSprite();
        savedData.slotFields.lastSelectedPower = powerName;
        SetPowerInfo(GetPowerLevelToBuy());

        // Runs after SetPowerInfo so the hover text for the next level to buy is shown.
        OnPointerEnterChangeDescription(GetPowerLevelToBuy().ToString());
    }

    /// <summary>
    /// After the delay, it builds "LichtpowersVideos/" plus the power name plus the level's JSON
    /// "video" suffix plus ".mp4". It only reloads when the file name differs from the one already
    /// loaded, so picking the same level again does not restart the video. Level 0 is mapped to 1.
    /// </summary>
    IEnumerator PlayMovie(float delay, bool showHowToUse)
    {
        yield return new WaitForSeconds(delay);
        int level = selectedLevel;
        if(level == 0)
        {
            level = 1;
        }
        string videoFileName = "LichtpowersVideos/" + _chosenPower + powerupShop[_chosenPower]["level"][level.ToString()]["video"].Value + ".mp4";
        if (videoManager == null)
        {
            videoManager = Instantiate(VideoManagerPrefab);
        }
        
        if (videoManager.m_strFileName != videoFileName)
        {
            videoManager.Load(videoFileName);
            videoManager.Play();
        }
        if (showHowToUse){
            FadeInActivation();
            FadeInDuration();
        }
    }

    /// <summary>
    /// Touching the video replays the activation, cooldown and duration overlays and restarts their
    /// fade-out timers.
    /// </summary>
    public void OnTouchMovieCollider()
    {
        FadeInActivation();
        FadeInDuration();
    }

    /// <summary>
    /// Shows the activation and cooldown overlays and plays their fade-in clips. CancelInvoke
    /// before Invoke restarts the fade-out timer, so repeated calls extend the display instead of
    /// stacking several fade-outs.
    /// </summary>
    void FadeInActivation()
    {
        activation.gameObject.SetActive(true);
        activationBackground.gameObject.SetActive(true);
        activation.GetComponent<Animator>().Play("ActivationShopFadeInText");
        activationBackground.GetComponent<Animator>().Play("ActivationShopFadeIn");

        cooldown.gameObject.SetActive(true);
        cooldownBackground.gameObject.SetActive(true);
        cooldown.GetComponent<Animator>().Play("CooldownShopFadeInText");
        cooldownBackground.GetComponent<Animator>().Play("CooldownShopFadeIn");

        CancelInvoke("FadeOutActivation");
        Invoke("FadeOutActivation", fadeOutStartTime);
    }

    /// <summary>
    /// Only plays fade-out clips; the objects stay active. It also hides the gamepad glyph that
    /// SetPowerDescription may have turned on.
    /// </summary>
    void FadeOutActivation()
    {
        activation.GetComponent<Animator>().Play("ActivationShopFadeOutText");
        activationBackground.GetComponent<Animator>().Play("ActivationShopFadeOut");

        cooldown.GetComponent<Animator>().Play("CooldownShopFadeOutText");
        cooldownBackground.GetComponent<Animator>().Play("CooldownShopFadeOut");
        
        activation.transform.Find("GamePadImage").gameObject.SetActive(false);
    }

    /// <summary>
    /// Reads the duration for selectedLevel. Levels with no duration text skip the fade-in and
    /// schedule the fade-out at once, which also cuts short an earlier duration overlay.
    /// </summary>
    void FadeInDuration()
    {
        string durationString = GetPowerDuration(selectedLevel.ToString(), _chosenPower);
        string durationStringNum = (string)powerupShop[_chosenPower]["level"][selectedLevel.ToString()]["duration"];

        if(!String.IsNullOrEmpty(durationStringNum))
        {
            duration.gameObject.SetActive(true);
            durationBackground.gameObject.SetActive(true);
            duration.text = durationString;
            duration.GetComponent<Animator>().Play("DurationShopFadeInText");
            durationBackground.GetComponent<Animator>().Play("DurationShopFadeIn");

            CancelInvoke("FadeOutDuration");
            Invoke("FadeOutDuration", fadeOutStartTime);
        }
        else
        {
            CancelInvoke("FadeOutDuration");
            Invoke("FadeOutDuration", 0.0f);
        }
    }

    void FadeOutDuration()
    {
        duration.GetComponent<Animator>().Play("DurationShopFadeOutText");
        durationBackground.GetComponent<Animator>().Play("DurationShopFadeOut");
    }

    /// <summary>
    /// Full selection flow when a power icon is pressed. The level buttons are reset using the
    /// parameter before _chosenPower changes, then the right side is refreshed for the next level
    /// to buy, the buy panel and highlights are set, the video starts, and the info panel is
    /// updated and closed.
    /// </summary>
    public void PressedPower(string powerName)
    {
        SetPowerLevelButtons(powerName);
        _chosenPower = powerName;
        // This owned level is only temporary: SetPowerInfo immediately replaces selectedLevel with
        // the level to buy.
        selectedLevel = GetPowerLevel(_chosenPower);
        SetChosenIconPowerSprite();
        savedData.slotFields.lastSelectedPower = powerName;
        SetPowerInfo(GetPowerLevelToBuy());
        BuyFadeIn();
        ManageLevelHighlights(GetPowerLevelToBuy());

        StartCoroutine(PlayMovie(0.0f, true));        

        ChangeInfoDescription();
        
        ClosePowerInfo();
    }

    /// <summary>
    /// All three level buttons are first restored to full alpha with their text shown. For
    /// LichtRein they are then faded to alpha 0 with the text hidden, though they stay
    /// interactable.
    /// </summary>
    void SetPowerLevelButtons(string powerName)
    {
        // alway start for enabling buttons
        ButtonsDuringLichtreinChangeAlpha(level1Mobile.gameObject, 1.0f, true);
        ButtonsDuringLichtreinChangeAlpha(level2Mobile.gameObject, 1.0f, true);
        ButtonsDuringLichtreinChangeAlpha(level3Mobile.gameObject, 1.0f, true);

        if (powerName == "LichtRein")
        {
            ButtonsDuringLichtreinChangeAlpha(level1Mobile.gameObject, 0.0f, false);
            ButtonsDuringLichtreinChangeAlpha(level2Mobile.gameObject, 0.0f, false);
            ButtonsDuringLichtreinChangeAlpha(level3Mobile.gameObject, 0.0f, false);
        }
    }

    void ButtonsDuringLichtreinChangeAlpha(GameObject changeAlphaObject, float alpha, bool active)
    {
        Image changeAlphaObjectImage = changeAlphaObject.GetComponent<Image>();
        changeAlphaObjectImage.color = new Color(changeAlphaObjectImage.color.r, changeAlphaObjectImage.color.g, changeAlphaObjectImage.color.b, alpha);

        Text changeAlphaObjectText = changeAlphaObject.transform.Find("Text").GetComponent<Text>();
        changeAlphaObjectText.gameObject.SetActive(active);
    }

    /// <summary>
    /// Unlocks achievements from the save. Two or more owned powers (LichtRein included) gives the
    /// first one. With the full count owned, the result depends on whether every non-LichtRein
    /// power has reached level 3.
    /// </summary>
    void CheckPowerUnlocks()
    {
        int chosenPowerCount = savedData.slotFields.powers.Count; //how many are bought
        int powerMaxCount = 10; // total of flavours

        List<Power> bought = new List<Power>(savedData.slotFields.powers);
        int indexLicht = bought.FindIndex(p => p.powerName == "LichtRein");
        if(indexLicht >= 0){
            bought.RemoveAt(indexLicht);
        }

        // Relies on at least one owned power other than LichtRein, because First needs a non-empty
        // sequence. Callers run it only right after a purchase.
        int minPowerLevel = bought.OrderBy(p => p.powerLevel).First().powerLevel; // min level of all

        if (chosenPowerCount >= 2)
        {
            UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.FIRST_POWER_BOUGHT);
        }
        if (chosenPowerCount == powerMaxCount)
        {
            if (minPowerLevel != 3) //if someone has less that 3
            {
                UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.ALL_POWERS_BOUGHT);
            }
            else //if all are on level 3
            {
                UnlockHandler.UnlockAchievement(UnlockHandler.SteamNames.ALL_POWERS_BOUGHT_MAX_LEVEL);
            }
        }
    }
    /// <summary>
    /// Previews one level in the pad/mobile layout: refresh, show the buy panel, press the level
    /// button, start the video and update the info panel. The sound is skipped when OnClickEquip
    /// calls it.
    /// </summary>
    void OnClickLevel(int level, bool withHighlightSound)
    {
        if (withHighlightSound){
            Utils.FSound("button press");
        }

        string name = _chosenPower;

        SetPowerInfo(level);
        BuyFadeIn();
        ManageLevelHighlights(level); // also fix pressed button
        
        StartCoroutine(PlayMovie(0.0f, true));

        ChangeInfoDescription();
    }
    /// <summary>
    /// Three-row buy handler. Money is not checked here: UpdateButtonsNew only gives an affordable
    /// next level a non-disabled sprite, so the sprite is the gate. For example, owned 1, clicking
    /// row 2 with buySprite buys level 2, and clicking row 1 with equipSprite only equips.
    /// </summary>
    void OnClickBuy(int level, GameObject buy)
    {
        string name = _chosenPower;
        if (buy.GetComponent<Image>().sprite != disabledSprite)
        {
            if (GetPowerLevel(name) < level)
            {
                // The level is recorded before the money is deducted, and the price is parsed as
                // int from the JSON for that level.
                SetPowerLevel(name, level);
                int price = int.Parse((string)powerupShop[name]["level"][level.ToString()][priceTag]);
                savedData.slotFields.moneyScore -= price;
                mainMenu.Find("Points").GetComponent<Points>().UpdateScore(savedData.slotFields.moneyScore, true);
                Utils.FSound("power buy");
                // Equipping after a purchase refreshes the display and saves the slot, so the
                // deduction above is persisted there.
                OnClickEquip(false);

                if(ControllerManager.Instance.getPad())
                {
                    // Back to the left side of the menu
                    mapManager.BackToLeftSidePad();
                }

                StartCoroutine(ShowNewLichtPowers(0.0f));

                CheckPowerUnlocks();
            }
            else
            {
                OnClickEquip(true);

                if(ControllerManager.Instance.getPad())
                {
                    // Back to the left side of the menu
                    mapManager.BackToLeftSidePad();
                }
            }
        }
        else
        {
            // show 'get that coin' panel message
            if (buy.transform.GetComponent<Image>().enabled && GetPowerLevel(name) <= (level - 1))
            {
                // Only for a visible row that is above the owned level, for example owned 0 and
                // clicking row 3. Rows already bought that show disabledSprite do nothing.
                ShowNoMoney();
                Utils.FSound("not enough money");
            }
        }
    }

    // used for mobile, only buys the selected level (no need to buy previous powers for mobile)
    public void OnClickBuyMobile()
    {
        // Reads the level from selectedLevel, which SetPowerInfo or OnClickLevel must have set
        // beforehand.
        string name = _chosenPower;
        int level = selectedLevel;

        if(GetPowerLevel(name) < level)
        {
            long price = GetPowerPrice(name, level);
            if(savedData.slotFields.moneyScore >= price)
            {
                SetPowerLevel(name, level);
                savedData.slotFields.moneyScore -= price;
                mainMenu.Find("Points").GetComponent<Points>().UpdateScore(savedData.slotFields.moneyScore, true);
                Utils.FSound("power buy");
                OnClickEquip(false);

                StartCoroutine(ShowNewLichtPowers(0.0f));
                // Unlike the row handler, this also refreshes the per-icon indicators, 0.1 s
                // later.
                StartCoroutine(ShowNewLichtPowersIndicators(0.1f));

                CheckPowerUnlocks();
            }
            else
            {
                // not enough money
                return;
            }
        }
        else
        {
            // Level already owned (or lower), so this only re-equips the power; no money changes
            // hands.
            OnClickEquip(true);
        }

        if(ControllerManager.Instance.getPad())
        {
            // Back to the left side of the menu
            mapManager.BackToLeftSidePad();
        }
    }

    /// <summary>
    /// Parses the price as long for the given level of the power, using priceTag.
    /// </summary>
    long GetPowerPrice(string power, int level)
    {
        return long.Parse((string)powerupShop[power]["level"][level.ToString()][priceTag]);
    }

    /// <summary>
    /// Equips _chosenPower: clears focus, shows the equipped banner, shakes the icon, then swaps
    /// the icon animations and the saved slot for its type, refreshes the level preview and saves
    /// the slot.
    /// </summary>
    void OnClickEquip(bool equipOnly)
    {
        if(equipOnly)
        {
            Utils.FSound("power equip");
        }
        GameObject.Find("EventSystem").GetComponent<EventSystem>().SetSelectedGameObject(null);

        unequipped.SetActive(false);
        equipped.SetActive(true);

        string name = _chosenPower;

        Utils.ObjectShake(chosenPowerIcon, 5.0f, 0.2f);

        ClosePowerInfo();

        // Runs once per owned power of the same type as the chosen one. The first match clears the
        // type's saved slot through DeleteEquippedPower, so later iterations find no equipped name
        // and skip the unequip animation.
        foreach (Power p in savedData.slotFields.powers)
        {
            // check to see if you already have a power of the same type equipped
            if (powerupShop[p.powerName]["type"].Value == powerupShop[name]["type"].Value)
            {
                //if you do, makes the one equipped turn into normal
                for (int i = 0; i < powerIcons.Count; i++)
                {
                    if (powerIcons[i].name == GetEquippedPowerName(powerupShop[name]["type"].Value))
                    {
                        powerIcons[i].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "after equipped", false);
                        powerIcons[i].GetComponent<SkeletonAnimation>().state.AddAnimation(0, "normal", false, 0f );
                        powerIcons[i].GetComponent<SkeletonAnimation>().skeleton.SetAttachment("equipped", null);
                        powerIcons[i].GetComponent<SkeletonAnimation>().skeleton.SetAttachment("power", powerIcons[i].name);
                        DeleteEquippedPower(p.powerName); // delete on the savedData that the other one is equipped
                    }
                    if (powerIcons[i].name == name)
                    {
                        powerIcons[i].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "before equipped", false);
                        powerIcons[i].GetComponent<SkeletonAnimation>().state.AddAnimation(0, "equipped", true, 0f );
                        powerIcons[i].GetComponent<SkeletonAnimation>().skeleton.SetAttachment("equipped", name + "_Eq");
                        powerIcons[i].GetComponent<SkeletonAnimation>().skeleton.SetAttachment("power", null);
                        if (powerIcons[i].name != "LichtRein")
                        {
                            powerIcons[i].GetComponent<SkeletonAnimation>().skeleton.SetAttachment("level", "Level " + GetPowerLevel(powerIcons[i].name) );
                        }
                        else
                        {
                            powerIcons[i].GetComponent<SkeletonAnimation>().skeleton.SetAttachment("level", "Level " + GetPowerLevelForLichtRein() );
                        }
                    }
                }
            }
        }

        // Writes the chosen power into its type's slot, after the loop above has cleared the
        // previous occupant.
        SetEquippedPower(name); // save the new equipped power
        // After a purchase the preview moves to the next level to buy; a plain equip keeps the
        // owned level. For example, buying level 2 of 3 previews 3, while equipping an owned level
        // 2 previews 2.
        int levelToSet = GetPowerLevelToBuy();
        if (equipOnly)
        {
            levelToSet = GetPowerLevel(name);
        }
        OnClickLevel(levelToSet, false);
        SaveGame.SlotSave(savedData.slotFields.slot);
    }
    
    // if the player does not have enough money
    void SetNoMoney()
    {
        noMoney.GetComponent<Image>().enabled = false;
        noMoney.transform.Find("Text").GetComponent<Text>().enabled = false;
        noMoney.GetComponent<Animator>().enabled = false;
    }
    /// <summary>
    /// Plays the exit clip 0.8 s after the entry clip.
    /// </summary>
    IEnumerator ShowNoMoneyExit(Animator anim)
    {
        yield return new WaitForSeconds(0.8f);
        anim.Play("morelsdexit");
    }
    void ShowNoMoney()
    {
        noMoney.gameObject.SetActive(true);
        noMoney.GetComponent<Image>().enabled = true;
        noMoney.transform.Find("Text").GetComponent<Text>().enabled = true;

        Animator a = noMoney.GetComponent<Animator>();
        a.enabled = true;
        a.Play("morelsd");
        StartCoroutine(ShowNoMoneyExit(a));
    }

    // shop open and close

    public void OpenShop()
    {
        Animator a = mainMenu.Find("LichtShop").GetComponent<Animator>();
        a.enabled = true;
        a.Play("LichtShop");

        this.isActive = true;

        StartCoroutine(PlayMovie(0.5f, true));

        ManageLevelHighlights(GetPowerLevelToBuy());

        StartCoroutine(ShowNewLichtPowersIndicators(0.5f));
        StartCoroutine(CheckLevelExclamationMarks(0.6f));

        ChangeInfoDescription();
    }

    /// <summary>
    /// Saves the slot on close and destroys the video player so PlayMovie creates a new one next
    /// time.
    /// </summary>
    public void CloseShop()
    {
        Animator a = mainMenu.Find("LichtShop").GetComponent<Animator>();
        a.enabled = true;
        a.Play("LichtShopExit");

        this.isActive = false;
        SaveGame.SlotSave(savedData.slotFields.slot);

        if(videoManager != null)
        {
            Destroy(videoManager.gameObject);
            videoManager = null;
        }

        ClosePowerInfo();
    }

    void OnDestroy()
    {
        if (videoManager != null)
        {
            Destroy(videoManager.gameObject);
            videoManager = null;
        }
    }
    /// <summary>
    /// Must run before any other entry point: it parses the JSON, finds every UI reference by path,
    /// sets priceTag, wires listeners and builds the initial icon and selection state.
    /// </summary>
    private void Start()
    {
        powerupShop = JSON.Parse(powerupShopJSON.text);

        mainMenu = GameObject.Find("Main Menu").transform;
        mapManager = GameObject.Find("MapManager").gameObject.GetComponent<MapManager>();
        powerPointers = mainMenu.Find("LichtShop/LeftSide/Powers");
        powerLevelRight = mainMenu.Find("LichtShop/RightSide/PowerInfo/Level");
        chosenPowerIcon = mainMenu.Find("LichtShop/Icon").gameObject;

        mainMenu.Find("LichtShop").GetComponent<RectTransform>().anchoredPosition = new Vector3(0.0f, -481.0f);

        buy1 = mainMenu.Find("LichtShop/RightSide/Buy/Level 1/Buy").gameObject;
        buy2 = mainMenu.Find("LichtShop/RightSide/Buy/Level 2/Buy").gameObject;
        buy3 = mainMenu.Find("LichtShop/RightSide/Buy/Level 3/Buy").gameObject;
        equipped = mainMenu.Find("LichtShop/RightSide/Status/Equipped").gameObject;
        unequipped = mainMenu.Find("LichtShop/RightSide/Status/Unequipped").gameObject;        
        description = mainMenu.Find("LichtShop/RightSide/PowerInfo/Description").GetComponent<TextMeshProUGUI>();
        activation = mainMenu.Find("LichtShop/RightSide/PowerInfo/Activation").GetComponent<TextMeshProUGUI>();
        activationBackground = mainMenu.Find("LichtShop/RightSide/PowerInfo/ActivationBackground").gameObject;
        cooldown = mainMenu.Find("LichtShop/RightSide/PowerInfo/Cooldown").GetComponent<TextMeshProUGUI>();
        cooldownBackground = mainMenu.Find("LichtShop/RightSide/PowerInfo/CooldownBackground").gameObject;
        duration = mainMenu.Find("LichtShop/RightSide/PowerInfo/Duration").GetComponent<TextMeshProUGUI>();
        durationBackground = mainMenu.Find("LichtShop/RightSide/PowerInfo/DurationBackground").gameObject;
        noMoney = mainMenu.Find("LichtShop/NoMoney").gameObject;
        level1Mobile = mainMenu.Find("LichtShop/RightSide/BuyMobile/Level 1").GetComponent<Button>();
        level2Mobile = mainMenu.Find("LichtShop/RightSide/BuyMobile/Level 2").GetComponent<Button>();
        level3Mobile = mainMenu.Find("LichtShop/RightSide/BuyMobile/Level 3").GetComponent<Button>();

        exclamation1 = transform.Find("NewPowersExclamations/Exclamation1").GetComponent<ExclamationMarkLevel>();
        exclamation2 = transform.Find("NewPowersExclamations/Exclamation2").GetComponent<ExclamationMarkLevel>();
        exclamation3 = transform.Find("NewPowersExclamations/Exclamation3").GetComponent<ExclamationMarkLevel>();

        buyCostMenu = mainMenu.Find("LichtShop/RightSide/BuyMobile/BuyCostMenu").gameObject;
        powerInfoButton = mainMenu.Find("LichtShop/RightSide/PowerInfoButton").GetComponent<Button>();
        infoSide = mainMenu.Find("LichtShop/InfoSide").gameObject;
        buy = buyCostMenu.transform.Find("Buy").gameObject;

        // The overlays start hidden; FadeInActivation and FadeInDuration activate them when
        // needed.
        activation.gameObject.SetActive(false);
        activationBackground.gameObject.SetActive(false);
        cooldown.gameObject.SetActive(false);
        cooldownBackground.gameObject.SetActive(false);
        duration.gameObject.SetActive(false);
        durationBackground.gameObject.SetActive(false);

        //level price dependant on gameMode
        priceTag = "price";
        if (savedData.slotFields.mode == "hardcore")
        {
            priceTag = "priceRQ";
        }

        // Add listeners
        buy1.GetComponent<Button>().onClick.AddListener(delegate { OnClickBuy(1, buy1); });
        buy2.GetComponent<Button>().onClick.AddListener(delegate { OnClickBuy(2, buy2); });
        buy3.GetComponent<Button>().onClick.AddListener(delegate { OnClickBuy(3, buy3); });
        buy.GetComponent<Button>().onClick.AddListener(delegate { OnClickBuyMobile(); });

        level1Mobile.onClick.AddListener(delegate { OnClickLevel(1, true); });
        level2Mobile.onClick.AddListener(delegate { OnClickLevel(2, true); });
        level3Mobile.onClick.AddListener(delegate { OnClickLevel(3, true); });

        powerInfoButton.onClick.AddListener(delegate { OnClickPowerInfo(); });

        equipped.SetActive(false);
        unequipped.SetActive(true);
        boughtColor = Utils.RGBAColor(255, 28, 145, 255);
        enabledColor = Utils.RGBAColor(255, 255, 255, 255);
        disabledColor = Utils.RGBAColor(92, 83, 83, 255);


        // The order matters: icons must be collected before SetPowerLevels reads them, and the
        // JSON and priceTag must be ready before SetChosenPower looks up prices.
        PopulatePowerIconsList();
        SetPowerLevels();
        SetChosenPower();
        mainMenu.Find("Points").GetComponent<Points>().UpdateScore(savedData.slotFields.moneyScore, true); //update money
        SetNoMoney();

        StartCoroutine(ShowNewLichtPowers(0.0f));
    }

    /// <summary>
    /// Toggles the info side panel. The first open also activates it and enables its animator.
    /// </summary>
    void OnClickPowerInfo()
    {
        if(!infoSideOpen){
            infoSideOpen = true;
            if(!infoSide.activeSelf) {
                infoSide.SetActive(true);
                infoSide.GetComponent<Animator>().enabled = true;
            }
            infoSide.GetComponent<Animator>().Play("InfoSideFadeIn", 0);
        } else {
            ClosePowerInfo();
        }
    }

    void ClosePowerInfo() {
        if(infoSideOpen)
        {
            infoSideOpen = false;
            infoSide.GetComponent<Animator>().Play("InfoSideFadeOut", 0);
            
        }
    }

    /// <summary>
    /// Fills the info panel for selectedLevel, with 0 mapped to 1. For LichtRein the localized
    /// level name is replaced by a fixed string.
    /// </summary>
    void ChangeInfoDescription()
    {
        int level = selectedLevel;
        if (level == 0)
        {
            level = 1;
        }

        // set description
        string strDescription = GetPowerDescription(level.ToString(), _chosenPower);
        TextMeshProUGUI description = infoSide.transform.Find("DescriptionNew").GetComponent<TextMeshProUGUI>();
        description.text = strDescription;

        // set level name
        string strLevel = S_Locals.instance.GetCurrentLanguageString("txt_powerLevel" + level.ToString());
        Text levelName = infoSide.transform.Find("LevelName").GetComponent<Text>();
        levelName.text = strLevel;

        if (_chosenPower == "LichtRein")
        {
            levelName.text = "das ultimate uber";
        }
    }

    /// <summary>
    /// Shows the cost panel of the pad/mobile layout and plays its fade-in.
    /// </summary>
    void BuyFadeIn()
    {
        buyCostMenu.SetActive(true);
        buyCostMenu.GetComponent<Animator>().Play("ShopBuyButtonCostFadeIn");
    }

    /// <summary>
    /// Counts the powers whose next level is affordable: unowned powers are tested at level 1,
    /// owned powers below 3 at their level plus one, and maxed powers are skipped. For example,
    /// with 500 money, level prices of 300 and 600 count as 1.
    /// </summary>
    int CountNewLichtPowers()
    {
        long currentMoney = savedData.slotFields.moneyScore;
        List<Power> alreadyBoughtPowers = savedData.slotFields.powers;
        Dictionary<string, int> powerNextLevels = new Dictionary<string, int>();
        foreach (GameObject power in powerIcons)
        {
            int boughtPowerIndex = alreadyBoughtPowers.FindIndex(p => p.powerName == power.name);
            if (boughtPowerIndex >= 0)
            {
                if (alreadyBoughtPowers[boughtPowerIndex].powerLevel < 3){
                    powerNextLevels.Add(alreadyBoughtPowers[boughtPowerIndex].powerName, alreadyBoughtPowers[boughtPowerIndex].powerLevel + 1);
                }
            }
            else
            {
                powerNextLevels.Add(power.name, 1);
            }
        }

        int powersToBuy = 0;
        foreach(var powerLevel in powerNextLevels)
        {
            int price = int.Parse((string)powerupShop[powerLevel.Key]["level"][powerLevel.Value.ToString()][priceTag]);
            if( currentMoney >= price){
                powersToBuy++;
            }
        }

        return powersToBuy;
    }

    void RandomAttachment(SkeletonAnimation skeletonAnimation, string slotName)
    {
        List<string> attachmentNames = new List<string>();
        attachmentNames.Clear();

        skeletonAnimation.skeleton.Data.DefaultSkin.FindNamesForSlot(skeletonAnimation.skeleton.FindSlotIndex(slotName), attachmentNames);
        int randomAttachmentIndex = UnityEngine.Random.Range(0, attachmentNames.Count);
        skeletonAnimation.skeleton.SetAttachment(slotName, attachmentNames[randomAttachmentIndex]);
    }

    /// <summary>
    /// Updates the shop banner on the map. It shows "sold out" when the full count of powers is
    /// owned and all non-LichtRein powers are at level 3, "new powers" when something is
    /// affordable, and turns the banner off otherwise. Waiting for the end of the frame lets this
    /// frame's state changes finish first.
    /// </summary>
    IEnumerator ShowNewLichtPowers(float delay)
    {
        RectTransform newPowers = mapManager.transform.Find("ShopIcon/ShopBanner/ShopNewPower").GetComponent<RectTransform>();
        string newPowersText = S_Locals.instance.GetCurrentLanguageString("txt_newPowers");
        string soldOut = S_Locals.instance.GetCurrentLanguageString("txt_soldOut");
        yield return new WaitForSeconds(delay);
        yield return new WaitForEndOfFrame();
        int newLichtPowersCount = CountNewLichtPowers();
        GameObject shopIcon = mapManager.transform.Find("ShopIcon").gameObject;

        int allPowersCount = 10;
        List<Power> powersList = new List<Power>(savedData.slotFields.powers);
        int lichtReinIndex = powersList.FindIndex(p => p.powerName == "LichtRein");
        if(lichtReinIndex >= 0){
            powersList.RemoveAt(lichtReinIndex);
        }

        // Like CheckPowerUnlocks, this needs at least one owned power other than LichtRein,
        // because First fails on an empty sequence.
        int minPowerLevel = powersList.OrderBy(p => p.powerLevel).First().powerLevel; // min level of all

        if(minPowerLevel == 3 && savedData.slotFields.powers.Count == allPowersCount){
            newPowers.GetComponent<TextMeshPro>().text = soldOut;
            StartCoroutine(shopIcon.GetComponent<ShopIcon>().NewPowersBannerOn(0.75f, false));
        } else if(newLichtPowersCount > 0){
            newPowers.GetComponent<TextMeshPro>().text = newPowersText;
            StartCoroutine(shopIcon.GetComponent<ShopIcon>().NewPowersBannerOn(0.75f, true));
        } else {
            StartCoroutine(shopIcon.GetComponent<ShopIcon>().NewPowersBannerOff(0.1f));
        }
    }

    /// <summary>
    /// Same affordability test as CountNewLichtPowers, but keyed by icon, so the result can drive
    /// the per-icon "new power" animations.
    /// </summary>
    IEnumerator ShowNewLichtPowersIndicators(float delay)
    {
        yield return new WaitForSeconds(delay);

        long currentMoney = savedData.slotFields.moneyScore;
        List<Power> alreadyBoughtPowers = savedData.slotFields.powers;
        Dictionary<GameObject, int> powerNextLevels = new Dictionary<GameObject, int>();

        // Generate for all the icons possible next level GameObject and its level
        foreach (GameObject power in powerIcons)
        {
            // if there is a power
            int boughtPowerIndex = alreadyBoughtPowers.FindIndex(p => p.powerName == power.name);
            if (boughtPowerIndex >= 0)
            {
                if (alreadyBoughtPowers[boughtPowerIndex].powerLevel < 3){
                    powerNextLevels.Add(power, alreadyBoughtPowers[boughtPowerIndex].powerLevel + 1);
                }
            }
            else
            {
                powerNextLevels.Add(power, 1);
            }
        }

        // Generate another dictionary of same type to be used later. Cannot modify just this one because it's being iterated
        Dictionary<GameObject, int> newPowersIconsLevels = new Dictionary<GameObject, int>();
        foreach(KeyValuePair<GameObject, int> powerLevel in powerNextLevels)
        {
            int price = int.Parse((string)powerupShop[powerLevel.Key.name]["level"][powerLevel.Value.ToString()][priceTag]);
            if( currentMoney >= price){
                newPowersIconsLevels.Add(powerLevel.Key, powerLevel.Value);
            }
        }

        // Set new indicators
        CheckNewPowersIndicators(newPowersIconsLevels);
    }

    /// <summary>
    /// Only icons entering or leaving the affordable set animate. An icon that stays in the set
    /// with a different next level keeps its loop, but its stored level is still updated for
    /// CheckLevelExclamationMarks.
    /// </summary>
    void CheckNewPowersIndicators(Dictionary<GameObject, int> currentNewPowersIconsLevels){
        List<GameObject> lastNewPowersList = new List<GameObject>(lastNewPowersIconsLevels.Keys);
        List<GameObject> currentNewPowersList = new List<GameObject>(currentNewPowersIconsLevels.Keys);
        List<GameObject> powersToSwitchOff = lastNewPowersList.Except(currentNewPowersList).ToList();
        List<GameObject> powersToSwitchOn = currentNewPowersList.Except(lastNewPowersList).ToList();

        StartCoroutine(SwitchNewPowersOn(powersToSwitchOn));
        StartCoroutine(SwitchNewPowersOff(powersToSwitchOff));

        lastNewPowersIconsLevels = currentNewPowersIconsLevels;
    }

    /// <summary>
    /// Uses Spine track 1 so the indicator plays on top of the equip and normal animations on track
    /// 0. Each icon starts 0.15 s after the previous one.
    /// </summary>
    IEnumerator SwitchNewPowersOn(List<GameObject> powersToChange)
    {
        float delay = 0.15f;
        foreach(GameObject power in powersToChange){
            power.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "new power on" , false);
            power.GetComponent<SkeletonAnimation>().state.AddAnimation(1, "new power loop" , true, 0f );
            
            yield return new WaitForSeconds(delay);
        }
    }

    IEnumerator SwitchNewPowersOff(List<GameObject> powersToChange)
    {
        float delay = 0.15f;
        foreach(GameObject power in powersToChange){
            power.GetComponent<SkeletonAnimation>().state.SetAnimation(1, "new power off" , false);
            
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// True when the name is in any of the three saved type slots.
    /// </summary>
    bool GetEquippedPower(string powerName)
    {
        //return true or false on if that specific power is equipped
        if (savedData.slotFields.equippedPowerAttack == powerName || savedData.slotFields.equippedPowerUber == powerName || savedData.slotFields.equippedPowerDefence == powerName)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the saved slot for "attack", "uber" or "defence", and null for any other type.
    /// </summary>
    string GetEquippedPowerName(string type)
    {
        //return the name of the equipped power of the category
        if (type == "attack")
        {
            return savedData.slotFields.equippedPowerAttack;
        }
        if (type == "uber")
        {
            return savedData.slotFields.equippedPowerUber;
        }
        if (type == "defence")
        {
            return savedData.slotFields.equippedPowerDefence;
        }
        return null;
    }
    /// <summary>
    /// Clears the slot of the power's JSON type; an unknown type changes nothing.
    /// </summary>
    void DeleteEquippedPower(string powerName)
    {
        if (powerupShop[powerName]["type"].Value == "attack")
        {
            savedData.slotFields.equippedPowerAttack = null;
        }
        else if (powerupShop[powerName]["type"].Value == "uber")
        {
            savedData.slotFields.equippedPowerUber = null;
        }
        else if (powerupShop[powerName]["type"].Value == "defence")
        {
            savedData.slotFields.equippedPowerDefence = null;
        }
    }
    /// <summary>
    /// Overwrites the slot of the power's JSON type, so only one power per type stays equipped.
    /// </summary>
    void SetEquippedPower(string powerName)
    {
        if (powerupShop[powerName]["type"].Value == "attack")
        {
            savedData.slotFields.equippedPowerAttack = powerName;
        }
        else if (powerupShop[powerName]["type"].Value == "uber")
        {
            savedData.slotFields.equippedPowerUber = powerName;
        }
        else if (powerupShop[powerName]["type"].Value == "defence")
        {
            savedData.slotFields.equippedPowerDefence = powerName;
        }
    }

    // return the level that the player has of that power, returns 0 if doesn't not have any
    int GetPowerLevel(string powerName)
    {
        foreach (Power p in savedData.slotFields.powers)
        {
            if (powerName == p.powerName)
            {
                return p.powerLevel;
            }
        }
        return 0;
    }

    /// <summary>
    /// The next level is the owned level plus one, capped at 3. For example, owned 2 gives 3, owned
    /// 3 gives 4 which becomes 3, and unowned gives 1. LichtRein always gives 1.
    /// </summary>
    int GetPowerLevelToBuy()
    {
        int levelToBuy = 1;
        if(_chosenPower == "LichtRein")
        {
            return 1;
        }
        foreach (Power p in savedData.slotFields.powers)
        {
            if (_chosenPower == p.powerName)
            {
                levelToBuy = p.powerLevel + 1;
            }
        }
        if (levelToBuy > 3)
        {
            levelToBuy = 3;
        }
        return levelToBuy;
    }

    // match the power with the savedData and updates the level (if 1, adds the new power to the savedData)
    void SetPowerLevel(string powerName, int level)
    {
        if (powerName == "LichtRein" && level == 1)
        {
            savedData.slotFields.powers.Add(new Power(powerName, 3));
        }
        else if (level == 1)
        {
            savedData.slotFields.powers.Add(new Power(powerName, level));
        }
        else
        {
            foreach (Power p in savedData.slotFields.powers)
            {
                if (powerName == p.powerName)
                {
                    p.powerLevel = level;
                }
            }
        }
    }
}
