// The Map scene (level icons, the Licht shop, the rate popup, the loading overlay) and the Story scene, as their
// scene files would hold them: only the objects, components and inspector values their scripts look up.
using System;
using System.Collections;
using System.Reflection;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static partial class Scenes
{
    /// <summary>
    /// Both builders are registered under the scene names the game loads by, so each runs when its
    /// scene is built.
    /// </summary>
    static partial void RegisterMap()
    {
        UnityHost.Engine.RegisterScene("Map", MapScenes.BuildMap);
        UnityHost.Engine.RegisterScene("Story", MapScenes.BuildStory);
    }
}

static class MapScenes
{
    /// <summary>
    /// Level ids in map order; each becomes an icon named by its id, placed 150 units right of the
    /// one before, so "1.1" (index 0) sits at x 0 and "6.3" (index 12) at x 1800.
    /// </summary>
    static readonly string[] Levels = { "1.1", "1.2", "2.1", "2.2", "3.1", "3.2", "4.1", "4.2", "5.1", "5.2", "6.1", "6.2", "6.3" };
    /// <summary>
    /// The same ten names and order are used three times: world icons under ShopManager/PowerIcons,
    /// canvas images under LichtShop/LeftSide/Powers, and the shop's PowerSprite entries, so a
    /// power added here appears in all three.
    /// </summary>
    static readonly string[] Powers = { "Multiplikation", "LichtHammer", "LichtGun", "LichtRay", "LichtColumn", "LichtRein", "LichtOrb", "LichtPunkte", "LichtWall", "SuperHeiss" };
    /// <summary>
    /// Flags for the reflection writes below, which reach non-public instance fields of
    /// LocalizedText and LichtShop.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    static Sprite Art(string name)
    {
        // A new blank 64×64 texture takes the asset name; the sprite covers all of it with its
        // pivot at the centre.
        var texture = new Texture2D(64, 64) { name = name };
        return Sprite.Create(texture, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
    }

    /// <summary>The persistent singletons every scene carries (copies made by a later scene destroy themselves).</summary>
    static void Singletons()
    {
        // Every scene builder here calls this first, so these managers exist before the rest of
        // the scene is made.
        Build.Root("GM", typeof(GM));
        Build.Root("ControllerManager", typeof(ControllerManager));
        Build.Root("PreloadingManager", typeof(PreloadingManager));
        Build.Root("AudioManager", typeof(AudioManager), typeof(MusicManager));
        var locals = Build.Get<S_Locals>(Build.Root("S_Locals"));
        locals.localsFile = Build.Text("Localization");
        // Keys and enums pair by index and must stay the same length (twelve each); "spa" and
        // "lat" both map to Spanish, and "bra" maps to Portuguese.
        locals.languageKeys = new[] { "eng", "ger", "fre", "spa", "lat", "ita", "jpn", "kor", "bra", "rus", "chs", "cht" };
        locals.languageEnums = new[]
        {
            SystemLanguage.English, SystemLanguage.German, SystemLanguage.French, SystemLanguage.Spanish, SystemLanguage.Spanish,
            SystemLanguage.Italian, SystemLanguage.Japanese, SystemLanguage.Korean, SystemLanguage.Portuguese, SystemLanguage.Russian,
            SystemLanguage.ChineseSimplified, SystemLanguage.ChineseTraditional
        };
    }

    /// <summary>The loading overlay: the large animation (Map, Menu, Story) and the level objectives card.</summary>
    static void LoadingOverlay(GameObject parent)
    {
        var loading = Build.At(parent, "Loading", typeof(RectTransform));
        // The objectives card reads its texts from the LevelObjectives text asset.
        Build.Get<Loading>(loading).levelObjectivesJSON = Build.Text("LevelObjectives");
        var panel = Build.At(loading, "LoadPanel", typeof(RectTransform), typeof(Image), typeof(Animator));
        Build.At(panel, "LoadingAnimation");
        Build.Get<Text>(panel, "LoadingText").text = "loading";
        Build.At(panel, "LoadingTextAnimation/Text", typeof(Text));
        Build.Get<Text>(panel, "LoadingTitle").text = "objectives";
        Build.At(panel, "LoadingLevelName", typeof(TextMeshProUGUI));
        string[] medals = { "gold", "silver", "bronze" };
        for (int i = 1; i <= 3; i++)
        {
            // Medals follow the objective number: i = 1 takes medals[0], "medal_gold", and i = 3
            // takes "medal_bronze".
            Build.Get<Image>(panel, "Objectives/" + i).sprite = Art("medal_" + medals[i - 1]);
            Build.At(panel, "Objectives/" + i + "/Text", typeof(Text));
        }
        Build.Get<Text>(panel, "PressPromptGamePad").text = "press to start";
        Build.Get<Text>(panel, "PressPromptTouch").text = "tap to start";
        // Both prompts get their text first and then start hidden.
        Build.Inactive(Build.At(panel, "PressPromptGamePad"));
        Build.Inactive(Build.At(panel, "PressPromptTouch"));
        // The whole panel starts inactive, so the overlay shows nothing until a script turns it
        // on.
        Build.Inactive(panel);
    }

    /// <summary>The rate popup, hidden until a scene shows it.</summary>
    static RatePopup RatePopupAt(GameObject parent)
    {
        var popup = Build.At(parent, "RatePopup", typeof(RectTransform), typeof(RatePopup));
        Build.At(popup, "RateMessage", typeof(Animator));
        Build.At(popup, "RateMessage/Yes", typeof(Image), typeof(Button));
        Build.At(popup, "RateMessage/No", typeof(Image), typeof(Button));
        // The popup is made inactive; its component is returned so the Map and Story builders can
        // hand it to their managers.
        Build.Inactive(popup);
        return popup.GetComponent<RatePopup>();
    }

    static SkeletonAnimation Skeleton(GameObject root, string path, params Type[] more)
    {
        // Adds the child at the path with any extra component types and returns its
        // SkeletonAnimation, the usual shape of an icon here.
        var go = Build.At(root, path, more);
        return Build.Get<SkeletonAnimation>(go);
    }

    /// <summary>A row of digit texts n0.. (ones first) for Points.</summary>
    static void Digits(GameObject points, int count)
    {
        Build.Get<Points>(points);
        // Digit texts are named n0 up to n(count − 1): ten for the points total, six for each
        // price.
        for (int n = 0; n < count; n++) Build.At(points, "n" + n, typeof(Text));
    }

    public static void BuildMap()
    {
        Singletons();
        // Kept for the shop, which gets it at the inspector step.
        var eventSystem = Build.Get<EventSystem>(Build.Root("EventSystem"));

        // The map: one icon per level (named by its id) and the shop's Lichtgod.
        var map = Build.Root("MapManager", typeof(MapManager));
        for (int i = 0; i < Levels.Length; i++)
        {
            // Each level icon carries an Icon and a BoxCollider2D beside its skeleton.
            Skeleton(map, Levels[i], typeof(Icon), typeof(BoxCollider2D));
            // For example, "2.1" (index 2) gets local x 300.
            Build.At(map, Levels[i]).transform.localPosition = new Vector3(150f * i, 0f, 0f);
        }
        Build.At(map, "ShopIcon", typeof(BoxCollider2D), typeof(ShopIcon));
        Skeleton(map, "ShopIcon/LichtGodHandel");
        // The shop's close and open colliders both start disabled.
        Build.Get<BoxCollider2D>(map, "ShopIcon/CloseCollider").enabled = false;
        Build.Get<BoxCollider2D>(map, "ShopIcon/OpenCollider").enabled = false;
        Skeleton(map, "ShopIcon/NewPowersExclamation", typeof(MeshRenderer), typeof(ExclamationMarkLevel));
        Build.At(map, "ShopIcon/ShopBanner/ShopNewPower", typeof(RectTransform), typeof(Animator), typeof(TextMeshPro));
        Build.At(map, "ShopIcon/ShopBanner/ShopHeader", typeof(Animator), typeof(TextMeshPro));

        // The shop's world objects: the power icons and the level exclamation marks.
        var shopManager = Build.Root("ShopManager");
        var shop = Build.Get<LichtShop>(shopManager);
        // One world icon per power, each with a collider, a canvas-following position and a
        // PowerIcon.
        foreach (var power in Powers)
            Skeleton(shopManager, "PowerIcons/" + power, typeof(BoxCollider2D), typeof(PositionWithCanvas), typeof(PowerIcon));
        for (int i = 1; i <= 3; i++)
            Skeleton(shopManager, "NewPowersExclamations/Exclamation" + i, typeof(MeshRenderer), typeof(ExclamationMarkLevel));

        // The preview video's screen: a tap shows how to use the power.
        var videoManager = Build.Root("VideoManager", typeof(BoxCollider2D));
        // The video screen holds the shop, so a tap on its collider reaches the shop.
        Build.Get<VideoCollider>(videoManager).lichtShop = shop;
        // The prefab is handed to the shop as its VideoManagerPrefab below.
        var videoPrefab = Build.Prefab("VideoManager", typeof(MediaPlayerCtrl));

        // The canvas.
        var menu = Build.Root("Main Menu", typeof(RectTransform), typeof(Canvas));
        // The overlay goes under the map's canvas; the Story scene puts the same overlay under its
        // own canvas.
        LoadingOverlay(menu);
        Build.All(menu, new[] { "RecordsPanel/Objectives/1", "RecordsPanel/Objectives/2", "RecordsPanel/Objectives/3", "RecordsPanel/Highscore" }, typeof(Text));
        Build.At(menu, "Options/Records", typeof(Image), typeof(Button));
        Build.At(menu, "PromptBack/Back", typeof(Image), typeof(Button));
        Build.At(menu, "PromptBack/BackGamePad");
        // Ten digits for the points total.
        Digits(Build.At(menu, "Points"), 10);

        var lichtShop = Build.At(menu, "LichtShop", typeof(RectTransform), typeof(Animator));
        Build.At(lichtShop, "Icon", typeof(Image));
        foreach (var power in Powers) Build.At(lichtShop, "LeftSide/Powers/" + power, typeof(RectTransform), typeof(Image));
        Build.All(lichtShop, new[] { "RightSide/PowerInfo/Level/0", "RightSide/PowerInfo/Level/1", "RightSide/PowerInfo/Level/2", "RightSide/PowerInfo/Level/3" });
        Build.At(lichtShop, "RightSide/PowerInfo/Description", typeof(TextMeshProUGUI));
        Build.At(lichtShop, "RightSide/PowerInfo/Activation", typeof(TextMeshProUGUI), typeof(Animator));
        Build.At(lichtShop, "RightSide/PowerInfo/Activation/GamePadImage", typeof(Image));
        Build.All(lichtShop, new[] { "RightSide/PowerInfo/Cooldown", "RightSide/PowerInfo/Duration" }, typeof(TextMeshProUGUI), typeof(Animator));
        Build.All(lichtShop, new[] { "RightSide/PowerInfo/ActivationBackground", "RightSide/PowerInfo/CooldownBackground", "RightSide/PowerInfo/DurationBackground" }, typeof(Image), typeof(Animator));
        var powerName = Build.At(lichtShop, "RightSide/PowerInfo/PowerNameMobile", typeof(TextMeshProUGUI), typeof(LocalizedText));
        // localsKey is non-public, so it is written by reflection; it starts on the first power's
        // name key, "txt_MultiplikationName".
        typeof(LocalizedText).GetField("localsKey", Private).SetValue(powerName.GetComponent<LocalizedText>(), "txt_MultiplikationName");
        Build.All(lichtShop, new[] { "RightSide/Status/Equipped", "RightSide/Status/Unequipped" }, typeof(Image));
        Build.At(lichtShop, "RightSide/PowerInfoButton", typeof(Image), typeof(Button));
        // The desktop buy row (one buy button per level): nothing in the code refreshes it any more
        // (its refresher has no caller), so the layout in use is the mobile one below and this row is hidden.
        for (int i = 1; i <= 3; i++)
        {
            string level = "RightSide/Buy/Level " + i;
            Build.At(lichtShop, level, typeof(Text));
            Build.At(lichtShop, level + "/Buy", typeof(Image), typeof(Button));
            Build.At(lichtShop, level + "/Buy/Text", typeof(Text));
            Build.At(lichtShop, level + "/Triangle", typeof(Image));
            // Six price digits per level, as in the mobile cost menu.
            Digits(Build.At(lichtShop, level + "/CostMono"), 6);
        }
        Build.Inactive(Build.At(lichtShop, "RightSide/Buy"));
        // The mobile layout: level buttons 1..3 and the buy/equip button with its price.
        for (int i = 1; i <= 3; i++)
        {
            // Level buttons 1 to 3, each with an Animator and a Text child for its label.
            Build.At(lichtShop, "RightSide/BuyMobile/Level " + i, typeof(Image), typeof(Button), typeof(Animator));
            Build.At(lichtShop, "RightSide/BuyMobile/Level " + i + "/Text", typeof(Text));
        }
        var costMenu = Build.At(lichtShop, "RightSide/BuyMobile/BuyCostMenu", typeof(Animator));
        // Both notes inside the cost menu start hidden.
        Build.Inactive(Build.At(costMenu, "NeedUpgrade"));
        Build.Inactive(Build.At(costMenu, "LichtReinInfo"));
        Build.At(costMenu, "Buy", typeof(Image), typeof(Button));
        Build.At(costMenu, "Buy/Text", typeof(Text));
        // The price shown on the mobile buy button.
        Digits(Build.At(costMenu, "CostMono"), 6);
        Build.At(lichtShop, "NoMoney", typeof(Image), typeof(Animator));
        Build.At(lichtShop, "NoMoney/Text", typeof(Text));
        var infoSide = Build.At(lichtShop, "InfoSide", typeof(Animator));
        Build.At(infoSide, "DescriptionNew", typeof(TextMeshProUGUI));
        Build.At(infoSide, "LevelName", typeof(Text));
        // The info side starts hidden.
        Build.Inactive(infoSide);
        var ratePopup = RatePopupAt(menu);

        // Inspector values.
        var mapManager = map.GetComponent<MapManager>();
        // MapManager gets the canvas and the rate popup made above.
        mapManager.mainMenu = menu;
        mapManager.ratePopup = ratePopup;
        shop.powerupShopJSON = Build.Text("PowerupShop");
        // Resources.Load returns null when no asset is at that path, and the cast then leaves
        // savedData null; an asset of another type makes the cast throw.
        shop.savedData = (SavedData)Resources.Load("SavedData/NewSavedData");
        shop.eventSystem = eventSystem;
        shop.VideoManagerPrefab = videoPrefab.GetComponent<MediaPlayerCtrl>();
        shop.buySprite = Art("button_buy");
        shop.equipSprite = Art("button_equip");
        shop.disabledSprite = Art("button_disabled");
        shop.powerButton1 = Art("pad_power1");
        shop.powerButton2 = Art("pad_power2");
        shop.powerButton3 = Art("pad_power3");
        shop.buyTextColor = Color.white;
        shop.equipTextColor = Color.black;
        shop.disabledTextColor = Color.grey;
        // The value is set as given here; its use lies in LichtShop.
        shop.fadeOutStartTime = 3f;
        // PowerSprite is a non-public nested type, so it must be looked up by reflection.
        var spriteType = typeof(LichtShop).GetNestedType("PowerSprite", BindingFlags.NonPublic);
        // The list must already exist on the new component; entries are added to it, not set in
        // its place.
        var sprites = (IList)typeof(LichtShop).GetField("powerSprites", Private).GetValue(shop);
        foreach (var power in Powers)
        {
            // Passing true lets Activator use a non-public constructor.
            var entry = Activator.CreateInstance(spriteType, true);
            spriteType.GetField("name").SetValue(entry, power);
            // For example, "LichtGun" gets sprites named "LichtGun" and "LichtGun_Eq".
            spriteType.GetField("unequipped").SetValue(entry, Art(power));
            spriteType.GetField("equipped").SetValue(entry, Art(power + "_Eq"));
            // Entries are appended in Powers order, matching the icons built above.
            sprites.Add(entry);
        }
    }

    public static void BuildStory()
    {
        // The Story scene holds only the singletons, a canvas with the loading overlay and rate
        // popup, and the cutscene manager.
        Singletons();
        var canvas = Build.Root("Canvas", typeof(RectTransform), typeof(Canvas));
        LoadingOverlay(canvas);
        var ratePopup = RatePopupAt(canvas);
        // The cutscene manager gets the same kind of popup that MapManager gets.
        Build.Get<CutsceneManager>(Build.Root("CutsceneManager")).ratePopup = ratePopup;
    }
}
