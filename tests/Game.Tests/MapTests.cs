// The Map scene (level selection, the Licht shop, the rate popup) and the Story scene, run as a player would.
using System.Linq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Xunit;

/// <summary>
/// Tests for the Map and Story scenes. Each test first writes a slot with NewSlot, then drives the
/// scene through clicks, key presses, pad axes and engine steps. It then checks UI objects found by
/// their hierarchy path, or the slot data the game wrote back.
/// </summary>
public class MapTests : GameTest
{
    const string Shop = "Main Menu/LichtShop/";
    /// <summary>
    /// Built from Shop, so a change to the shop's hierarchy must be made in Shop and will carry
    /// into this path as well.
    /// </summary>
    const string BuyButton = Shop + "RightSide/BuyMobile/BuyCostMenu/Buy";
    const string Card = "Main Menu/Loading/LoadPanel/";

    /// <summary>
    /// The slot the game is playing. NewSlot and ContinueSlot point it at a numbered slot's fields,
    /// and the tests read the game's changes back through it.
    /// </summary>
    static SavedData Active => (SavedData)Resources.Load("SavedData/NewSavedData");

    /// <summary>A new hero in the slot, made the active one, as the Menu's new game does; then the test's changes, saved.</summary>
    static SlotFields NewSlot(int slot, System.Action<SlotFields> change = null)
    {
        // Each slot has its own asset, named by appending the slot number to the active asset's
        // path.
        var data = (SavedData)Resources.Load("SavedData/NewSavedData" + slot);
        data.ResetSavedData(slot);
        // The test's changes are applied before SlotSave, so the saved slot carries them and a
        // later ContinueSlot reads them back.
        change?.Invoke(data.slotFields);
        Active.slotFields = data.slotFields;
        SaveGame.SlotSave(slot);
        return data.slotFields;
    }

    /// <summary>The Menu's Continue: the slots come from the cloud save and the chosen one becomes active.</summary>
    static SlotFields ContinueSlot(int slot)
    {
        // The saved slots must be loaded before a numbered asset is read, or the fields taken on
        // the next line would be whatever the assets held before.
        SaveGame.LoadSlots();
        Active.slotFields = ((SavedData)Resources.Load("SavedData/NewSavedData" + slot)).slotFields;
        return Active.slotFields;
    }

    /// <summary>The number shown by a Points row (digits n0.. ones first, leading zeros hidden).</summary>
    static long Shown(string path)
    {
        var row = Find(path).transform;
        string digits = "";
        // Goes through the digit objects n0 to n9 and puts each active one in front of the digits
        // found so far, so n0 ends up as the ones digit. For 14000, n0 to n4 read "0", "0", "0",
        // "4", "1", which builds "14000". If no digit is active, digits stays empty and long.Parse
        // throws.
        for (int n = 0; n < 10; n++)
        {
            var d = row.Find("n" + n);
            if (d != null && d.gameObject.activeSelf) digits = d.GetComponent<Text>().text + digits;
        }
        return long.Parse(digits);
    }

    static string TextAt(string path) => Find(path).GetComponent<Text>().text;
    /// <summary>
    /// Checks only animator layer 0.
    /// </summary>
    static bool Playing(string path, string state) => Find(path).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
    static LichtShop ShopManager => Find("ShopManager").GetComponent<LichtShop>();

    /// <summary>
    /// The extra second lets the map's entry animations and its first frames run before the test
    /// looks at it.
    /// </summary>
    void OpenMap() { Load("Map"); Engine.StepSeconds(1); }
    /// <summary>
    /// The same icon opens and closes the shop; the first test clicks it a second time to close it.
    /// </summary>
    void OpenShop() { Click("MapManager/ShopIcon"); Engine.StepSeconds(1); }
    void ChoosePower(string power) { Click("ShopManager/PowerIcons/" + power); Engine.StepSeconds(0.3f); }

    [Fact]
    public void BuyingAndEquippingAPowerSpendsMoneyAndIsKeptAfterRestart()
    {
        // 20000 is enough for LichtGun level 1, which costs 6000 in a normal slot.
        NewSlot(1, s => s.moneyScore = 20000);
        OpenMap();
        Assert.Equal(20000, Shown("Main Menu/Points"));
        OpenShop();
        ChoosePower("LichtGun");
        Assert.Equal("Buy", TextAt(BuyButton + "/Text"));
        Assert.Equal(6000, Shown(Shop + "RightSide/BuyMobile/BuyCostMenu/CostMono"));
        Click(BuyButton);
        Engine.StepSeconds(0.5f);

        // 20000 minus the 6000 shown on the cost line. Buying also equips the power, which the
        // next lines check.
        Assert.Equal(14000, Shown("Main Menu/Points"));
        Assert.True(Find(Shop + "RightSide/Status/Equipped").activeSelf);
        Assert.Equal("LichtGun", Active.slotFields.equippedPowerAttack);
        Assert.True(CloudOnce.Cloud.Achievements.IsUnlocked("FIRST_POWER_BOUGHT"));

        // Equip: the starter power (same type) takes the attack slot back; its button offers Equip, not Buy.
        ChoosePower("Multiplikation");
        Click(Shop + "RightSide/BuyMobile/Level 1"); // the level it owns
        Assert.Equal("Equip", TextAt(BuyButton + "/Text"));
        Click(BuyButton);
        Assert.Equal("Multiplikation", Active.slotFields.equippedPowerAttack);
        // Equipping LichtGun again, at a level already owned, costs nothing, so the points stay at
        // 14000.
        ChoosePower("LichtGun");
        Click(Shop + "RightSide/BuyMobile/Level 1");
        Click(BuyButton);
        Assert.Equal(14000, Shown("Main Menu/Points"));
        // Only selected, not bought, so it can show that the selection is saved when the shop
        // closes.
        ChoosePower("LichtHammer");
        OpenShop(); // closes it
        Assert.False(ShopManager.isActive);

        // Everything after the restart comes from the saved slot, read in again through
        // ContinueSlot.
        Restart();
        var slot = ContinueSlot(1);
        OpenMap();
        Assert.Equal(14000, Shown("Main Menu/Points"));
        Assert.Equal(1, Utils.GetPowerLevel("LichtGun", slot.powers));
        Assert.Equal("LichtGun", slot.equippedPowerAttack);
        Assert.Equal("LichtHammer", slot.lastSelectedPower); // saved on closing the shop
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TooLittleMoneyLeavesTheBuyButtonDisabled()
    {
        // 5000 is below LichtGun level 1's price of 6000.
        NewSlot(1, s => s.moneyScore = 5000);
        OpenMap();
        OpenShop();
        ChoosePower("LichtGun");
        var buy = Find(BuyButton).GetComponent<Button>();
        Assert.False(buy.interactable);
        // The click goes to a button that cannot be pressed, so money and the power's level must
        // stay unchanged.
        Click(BuyButton);
        Assert.Equal(5000, Shown("Main Menu/Points"));
        Assert.Equal(0, Utils.GetPowerLevel("LichtGun", Active.slotFields.powers));
        // Level 3 of an unowned power needs the levels before it.
        Click(Shop + "RightSide/BuyMobile/Level 3");
        Assert.True(Find(Shop + "RightSide/BuyMobile/BuyCostMenu/NeedUpgrade").activeSelf);
    }

    [Fact]
    public void HardcoreSlotsPayThePriceRQ()
    {
        // Same money and power as the test above, but in hardcore mode.
        NewSlot(1, s => { s.moneyScore = 5000; s.mode = "hardcore"; });
        OpenMap();
        OpenShop();
        ChoosePower("LichtGun");
        // Hardcore shows 4000 where the normal slot shows 6000. The 5000 in the slot then leaves
        // 1000 after the purchase.
        Assert.Equal(4000, Shown(Shop + "RightSide/BuyMobile/BuyCostMenu/CostMono"));
        Click(BuyButton);
        Assert.Equal(1000, Active.slotFields.moneyScore);
    }

    [Fact]
    public void BannerAndExclamationMarksFollowTheSlot()
    {
        NewSlot(1, s => s.moneyScore = 3000); // enough for Multiplikation level 2 only
        OpenMap();
        // One more second, in addition to OpenMap's, for the banner and the exclamation mark to be
        // set.
        Engine.StepSeconds(1);
        Assert.Equal("New powers!", Find("MapManager/ShopIcon/ShopBanner/ShopNewPower").GetComponent<TextMeshPro>().text);
        Assert.True(Find("MapManager/ShopIcon/NewPowersExclamation").GetComponent<ExclamationMarkLevel>().isSwitchedOn);
        OpenShop();
        Assert.True(Find("ShopManager/NewPowersExclamations/Exclamation2").GetComponent<ExclamationMarkLevel>().isSwitchedOn);
        // The icon's animation on track 1, not track 0, is the one showing that the power is new.
        Assert.Equal("new power on", Find("ShopManager/PowerIcons/Multiplikation").GetComponent<SkeletonAnimation>().state.GetCurrent(1).ToString());
        // No power is chosen first: the shop opens on the starter power's next level, and buying
        // it for 3000 leaves 0.
        Click(BuyButton); // level 2 bought: nothing affordable is left
        // The exclamation marks are switched off only after these 1.5 seconds.
        Engine.StepSeconds(1.5f);
        Assert.False(Find("MapManager/ShopIcon/NewPowersExclamation").GetComponent<ExclamationMarkLevel>().isSwitchedOn);
        Assert.False(Find("ShopManager/NewPowersExclamations/Exclamation2").GetComponent<ExclamationMarkLevel>().isSwitchedOn);
    }

    [Fact]
    public void AllPowersAtTopLevelShowSoldOut()
    {
        string[] powers = { "Multiplikation", "LichtHammer", "LichtGun", "LichtRay", "LichtColumn", "LichtRein", "LichtOrb", "LichtPunkte", "LichtWall", "SuperHeiss" };
        // Every power at level 3, so there is nothing left to buy, whatever the money.
        NewSlot(1, s => { s.moneyScore = 100000; s.powers = powers.Select(p => new Power(p, 3)).ToList(); });
        OpenMap();
        Engine.StepSeconds(1);
        Assert.Equal("Sold out", Find("MapManager/ShopIcon/ShopBanner/ShopNewPower").GetComponent<TextMeshPro>().text);
        Assert.False(Find("MapManager/ShopIcon/NewPowersExclamation").GetComponent<ExclamationMarkLevel>().isSwitchedOn);
    }

    [Fact]
    public void PowerInfoAndPreviewVideo()
    {
        NewSlot(1);
        OpenMap();
        OpenShop();
        ChoosePower("LichtOrb");
        var video = Object.FindObjectOfType<MediaPlayerCtrl>();
        // The video path is built from the power's name and the level it shows, here level 1.
        Assert.Equal("LichtpowersVideos/LichtOrb_1.mp4", video.m_strFileName);
        Assert.Equal(MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING, video.GetCurrentState());
        Assert.StartsWith("<b>How to use:</b> ", Find(Shop + "RightSide/PowerInfo/Activation").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("DURATION: 5s", Find(Shop + "RightSide/PowerInfo/Duration").GetComponent<TextMeshProUGUI>().text);

        Engine.StepSeconds(3.1f); // the how-to-use panels fade out, a tap on the video brings them back
        Assert.True(Playing(Shop + "RightSide/PowerInfo/Activation", "ActivationShopFadeOutText"));
        Click("VideoManager");
        Assert.True(Playing(Shop + "RightSide/PowerInfo/Activation", "ActivationShopFadeInText"));

        // The same button fades the info side in and out. The level name shown is level 1's
        // localised text.
        Click(Shop + "RightSide/PowerInfoButton");
        Assert.True(Playing(Shop + "InfoSide", "InfoSideFadeIn"));
        Assert.Equal(S_Locals.instance.GetCurrentLanguageString("txt_powerLevel1"), TextAt(Shop + "InfoSide/LevelName"));
        Click(Shop + "RightSide/PowerInfoButton");
        Assert.True(Playing(Shop + "InfoSide", "InfoSideFadeOut"));

        OpenShop(); // closing drops the video player
        // Closing the shop removes the video player, so it cannot be found any more.
        Assert.Null(Object.FindObjectOfType<MediaPlayerCtrl>());
    }

    [Fact]
    public void PickingAnOpenLevelShowsItsObjectivesAndLoadsIt()
    {
        NewSlot(1);
        OpenMap();
        Click("MapManager/1.2"); // locked by the slot
        // The locked level's collider is off, so the click never reaches it and no objectives card
        // appears.
        Assert.False(Find("MapManager/1.2").GetComponent<Collider2D>().enabled);
        Assert.Null(GameObject.Find(Card + "Objectives"));

        // Kept before the hover, so the same skeleton can be checked for the "selected" slot
        // gaining its attachment and then losing it.
        var icon = Find("MapManager/1.1").GetComponent<SkeletonAnimation>().skeleton;
        Engine.MouseEnter(Find("MapManager/1.1"));
        Assert.NotNull(icon.FindSlot("selected").attachment);
        Click("MapManager/1.1");
        Assert.Null(icon.FindSlot("selected").attachment);
        Assert.Equal("Viking Mountains I", Find(Card + "LoadingLevelName").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(S_Locals.instance.GetCurrentLanguageString("obj_bronze"), TextAt(Card + "Objectives/3/Text"));
        // The choice is stored in the slot as soon as the level is clicked, before its scene
        // loads.
        Assert.Equal("1.1", Active.slotFields.lastSelectedLevel);
        // After 1.1 seconds the level's scene has replaced the map.
        Engine.StepSeconds(1.1f);

        // The level's own card waits for a press, with the game all but stopped.
        Assert.Equal("Level_1.1", SceneManager.GetActiveScene().name);
        Assert.Equal(0.001f, Time.timeScale);
        Assert.Equal("Viking Mountains I", Find("Loading/LoadPanel/LoadingLevelName").GetComponent<TextMeshProUGUI>().text);
        // Twenty steps, for the press prompt to appear on the card.
        Engine.Step(20);
        Assert.True(Find("Loading/LoadPanel/PressPromptTouch").activeSelf);
        // Pressed, held for one step, then released, so the game sees a full press.
        Engine.PressKey(KeyCode.Space);
        Engine.Step();
        Engine.ReleaseKey(KeyCode.Space);
        // These steps let the card close and time run again at its full scale of 1.
        Engine.Step(35);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(GameObject.Find("Loading/LoadPanel/PressPromptTouch"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LichtGunFiresInTheLevelForTheShopsDuration()
    {
        NewSlot(1, s =>
        {
            // With 2.1 as the first locked level, 1.1 and 1.2 are open.
            s.firstLockedLevel = "2.1";
            // Learned and equipped at level 1, so the level starts with LichtGun in the attack
            // slot.
            s.powers.Add(new Power("LichtGun", 1) { isLearned = true });
            s.equippedPowerAttack = "LichtGun";
        });
        OpenMap();
        Click("MapManager/1.2");
        Engine.StepSeconds(1.5f);
        // The key closes the level's objectives card.
        Engine.PressKey(KeyCode.Space); Engine.Step(); Engine.ReleaseKey(KeyCode.Space);
        Engine.StepSeconds(1);
        var spear = Object.FindObjectOfType<Speer>().GetComponent<SkeletonAnimation>().state;
        // A fires the equipped attack power, which starts the spear's "bullet gun start"
        // animation.
        Engine.PressKey(KeyCode.A); Engine.Step(); Engine.ReleaseKey(KeyCode.A);
        Assert.Equal("bullet gun start", spear.ToString());
        // 1.5 seconds in, the gun has not ended yet. After 0.6 more, 2.1 seconds have passed,
        // which is past the 2 second duration.
        Engine.StepSeconds(1.5f);
        Assert.DoesNotContain("bullet gun end", spear.ToString());
        Engine.StepSeconds(0.6f); // level 1: "duration": 2 in the shop's data
        Assert.Contains("bullet gun end", spear.ToString());
    }

    /// <summary>A boss beaten: the next episode's first level opens on the map, and the player is asked to rate.</summary>
    static void BossBeaten() => NewSlot(1, s => { s.firstLockedLevel = "2.1"; s.levelToUnlock = "2.1"; });

    [Fact]
    public void RatePopupYesOpensTheStoreAndUnlocksTheLevel()
    {
        BossBeaten();
        OpenMap();
        // The popup appears about 2 seconds after the map opens. While it is open, level 2.1 stays
        // locked.
        Engine.StepSeconds(2.1f);
        Assert.True(Find("Main Menu/RatePopup").activeSelf);
        Assert.False(Find("MapManager/2.1").GetComponent<Collider2D>().enabled);
        Click("Main Menu/RatePopup/RateMessage/Yes");
        Engine.StepSeconds(0.3f);
        // The Yes answer opens the store page built from the app's identifier, which the engine
        // writes to its log.
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=" + Application.identifier, Engine.Log);
        Assert.Equal("yes", PlayerPrefs.GetString("reviewPosted"));
        Assert.True(Find("MapManager/2.1").GetComponent<Collider2D>().enabled);

        Restart();
        var slot = ContinueSlot(1);
        // After the unlock, the first locked level moves on to 2.2 and the pending unlock is
        // cleared.
        Assert.Equal("2.2", slot.firstLockedLevel);
        Assert.Equal("", slot.levelToUnlock);
        OpenMap();
        Engine.StepSeconds(3);
        Assert.Null(GameObject.Find("Main Menu/RatePopup")); // the level is already open: no unlock, no popup
    }

    [Fact]
    public void RatePopupNoGoesOnWithoutTheStore()
    {
        BossBeaten();
        OpenMap();
        Engine.StepSeconds(2.1f);
        Click("Main Menu/RatePopup/RateMessage/No");
        Engine.StepSeconds(0.3f);
        // No store page is opened and nothing is stored in reviewPosted. The level opens all the
        // same.
        Assert.DoesNotContain(Engine.Log, l => l.StartsWith("OpenURL"));
        Assert.Equal("", PlayerPrefs.GetString("reviewPosted"));
        Assert.Equal("2.2", Active.slotFields.firstLockedLevel);
        Assert.True(Find("MapManager/2.1").GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void BackClosesTheShopThenLeavesForTheMenu()
    {
        NewSlot(1);
        OpenMap();
        OpenShop();
        // While the shop is open, the back prompt is absent. Escape closes the shop first, and
        // only then does the prompt appear.
        Assert.Null(GameObject.Find("Main Menu/PromptBack"));
        Press(KeyCode.Escape);
        Assert.False(ShopManager.isActive);
        Click("Main Menu/PromptBack/Back");
        // After 1.1 seconds the Menu scene has replaced the map.
        Engine.StepSeconds(1.1f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    static Spine.Skeleton IconOf(string level) => Find("MapManager/" + level).GetComponent<SkeletonAnimation>().skeleton;

    /// <summary>With the pad chosen, the map opens and the pad's right takes the focus over to the shop, which Action1 opens.</summary>
    void OpenShopByPad(long money)
    {
        // Set before the map loads, so the map starts in pad mode with a level focused.
        PlayerPrefs.SetString("controller", "GAMEPAD");
        NewSlot(1, s => s.moneyScore = money);
        OpenMap();
        Engine.SetAxis("Horizontal", 1f); Engine.Step(); Engine.SetAxis("Horizontal", 0f);   // the stick: past 1.1, the last open level
        Press(KeyCode.JoystickButton0);
        Engine.StepSeconds(1);
        Assert.True(ShopManager.isActive);
    }

    [Fact]
    public void APadMovesAlongTheOpenLevelsFadingFarIconsAndEntersOne()
    {
        PlayerPrefs.SetString("controller", "GAMEPAD");
        // The map puts the pad's focus on the last selected level, 1.2.
        NewSlot(1, s => { s.firstLockedLevel = "2.1"; s.lastSelectedLevel = "1.2"; });
        OpenMap();
        Assert.NotNull(IconOf("1.2").FindSlot("selected").attachment);
        // The alpha of an icon depends on how far it is from the focus. 2.2, two places beyond
        // 1.2, is fully shown, while 3.1, three places away, is hidden.
        Assert.Equal(1f, IconOf("2.2").a);   // two places on
        Assert.Equal(0f, IconOf("3.1").a);   // three

        Press(KeyCode.JoystickButton12);    // d-pad left
        Engine.StepSeconds(0.4f);
        Assert.NotNull(IconOf("1.1").FindSlot("selected").attachment);
        Assert.Null(IconOf("1.2").FindSlot("selected").attachment);
        // With the focus moved to 1.1, 2.2 is now three places away and fades out.
        Assert.Equal(0f, IconOf("2.2").a);
        Press(KeyCode.JoystickButton0);
        // A stores the level in the slot straight away. The scene change follows 1.1 seconds
        // later.
        Assert.Equal("1.1", Active.slotFields.lastSelectedLevel);
        Engine.StepSeconds(1.1f);
        Assert.Equal("Level_1.1", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void APadPicksAPowerAndItsLevelInTheShopAndBuysIt()
    {
        OpenShopByPad(14000);
        Press(KeyCode.JoystickButton11);    // d-pad down: the next power, described
        Assert.Contains(S_Locals.instance.GetCurrentLanguageString("LichtHammer_desc1"), Find(Shop + "RightSide/PowerInfo/Description").GetComponent<TextMeshProUGUI>().text);
        Press(KeyCode.JoystickButton0);     // picked: its first level
        Press(KeyCode.JoystickButton13);    // level 2, affordable but not before level 1
        Press(KeyCode.JoystickButton0);     // over to the buy button
        Press(KeyCode.JoystickButton0);
        // The attempt on level 2 is refused while level 1 is not owned, so no money is spent.
        Assert.Equal(14000, Active.slotFields.moneyScore);
        Press(KeyCode.JoystickButton13);    // level 3, then round to level 1
        Press(KeyCode.JoystickButton13);
        // Level selection wraps around: from level 3, one more step goes back to level 1.
        Assert.Equal(1, ShopManager.selectedLevel);
        Press(KeyCode.JoystickButton0);
        Press(KeyCode.JoystickButton0);
        // LichtHammer level 1 costs 4000, so 14000 becomes 10000.
        Assert.Equal(10000, Shown("Main Menu/Points"));

        Restart();
        var slot = ContinueSlot(1);
        Assert.Equal(10000, slot.moneyScore);
        Assert.Equal(1, Utils.GetPowerLevel("LichtHammer", slot.powers));
    }

    [Fact]
    public void APadCannotBuyPastTheMoneyAndBacksOutOfTheShopThenTheMap()
    {
        OpenShopByPad(2000);
        // 2000 is below the 3000 that level 2 costs, so the three presses must change neither the
        // money nor the level.
        Press(KeyCode.JoystickButton0);     // the starter power: its level 2 costs 3000
        Press(KeyCode.JoystickButton0);
        Press(KeyCode.JoystickButton0);
        Assert.Equal(2000, Active.slotFields.moneyScore);
        Assert.Equal(1, Utils.GetPowerLevel("Multiplikation", Active.slotFields.powers));

        // B backs out one layer at a time: first the shop, then the map to the Menu.
        Press(KeyCode.JoystickButton1);     // Back: the shop closes
        Assert.False(ShopManager.isActive);
        Press(KeyCode.JoystickButton1);     // then the map
        Engine.StepSeconds(1.1f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StoryEndsOnAKeyAndOpensTheMap()
    {
        NewSlot(1);
        Load("Story");
        // A key after the first second ends the story. The map is active 1.1 seconds later.
        Engine.StepSeconds(1);
        Engine.PressKey(KeyCode.Space);
        Engine.Step();
        Engine.ReleaseKey(KeyCode.Space);
        Engine.StepSeconds(1.1f);
        Assert.Equal("Map", SceneManager.GetActiveScene().name);
        Assert.NotNull(GameObject.Find("MapManager"));
    }

    [Fact]
    public void StoryInThePlusRunAsksForARatingWithTimeStopped()
    {
        // The plus run changes the end of the story: instead of going straight to the map, it asks
        // for a rating.
        NewSlot(1, s => s.isPlus = true);
        Load("Story");
        Engine.StepSeconds(30.1f); // the story's length
        Engine.Step();
        // Time stays at 0 while the popup waits for an answer. It is back at 1 once the map is
        // loaded.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Find("Canvas/RatePopup").activeSelf);
        Click("Canvas/RatePopup/RateMessage/No");
        Engine.StepSeconds(1.3f);
        Assert.Equal("Map", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }
}
