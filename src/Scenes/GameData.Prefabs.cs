/*
 * Builds the prefab GameObjects and skeleton data that scenes and scripts instantiate. MakePrefabs
 * creates each root through EngineHost.NewPrefab, adds the components and named children its
 * script fields point at, and keeps the result in a public static field. The helpers Fighter,
 * Arena, Icon, ButtonPrefab, Closable and Guide lay out the shapes that recur, and the Ui helpers
 * make the named children. Make calls MakePrefabs before it builds any combo or enemy, because
 * that data reads the skeletons, the fighters and Shine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

/// <summary>
/// The prefabs: assets outside any scene that the scripts instantiate, each laid out with the
/// fields and children its scripts read. Art is blank.
/// </summary>
public static partial class GameData
{
    /// <summary>
    /// Set by MakePrefabs from Skeleton with a hit time of 0.15. It is private, but the units Make
    /// builds for the player read it too, since both halves of the partial class share it.
    /// </summary>
    static SkeletonDataAsset PlayerSkeleton;
    /// <summary>
    /// Its hit time of 0.12 differs from the player's 0.15, so the two skeletons put attack_on and
    /// break_on at different times.
    /// </summary>
    public static SkeletonDataAsset EnemySkeleton;
    /// <summary>
    /// Each field stays null until MakePrefabs runs, which happens on the first read of
    /// GameData.Config.
    /// </summary>
    public static GameObject MenuBackground, PlayerFighter, EnemyFighter, Spark, Shine, DefenseSpark, PreUniqueEffect,
        BuffIcon, EnemyComboElement, PlayerComboElement, ComboTipIcon, EffectTipIcon, TargetTipIcon,
        MainGuide, SpForceGuide, ForestPanel, InnPanel;
    /// <summary>
    /// Holds one entry per BackGroundsType value. The values are typed Object but hold the
    /// GameObjects that Arena returns.
    /// </summary>
    public static Dictionary<BackGroundsType, Object> Backgrounds;

    /// <summary>
    /// Every prefab root in this file comes from here. Children are then added under it with the Ui
    /// helpers.
    /// </summary>
    static GameObject P(string name) => EngineHost.NewPrefab(name);

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    /// <summary>
    /// A fighter: SpineController, SkeletonAnimation starting on idle, MeshRenderer and the spot
    /// (first child) where its sparks appear.
    /// </summary>
    public static SpineController Fighter(GameObject go, bool isPlayer, SkeletonDataAsset data)
    {
        // SkeletonAnimation is added before SpineController so that the controller's
        // skeletonAnimation field can point at it straight away.
        var skeleton = Add<SkeletonAnimation>(go);
        skeleton.skeletonDataAsset = data;
        skeleton.loop = true;
        // Starts looping on idle. Skeleton always defines an idle animation, so this name exists
        // in data made there.
        skeleton.AnimationName = "idle";
        Add<MeshRenderer>(go);
        var spine = Add<SpineController>(go);
        spine.isPlayer = isPlayer;
        spine.skeletonAnimation = skeleton;
        // Ui.Go adds a new empty child named spot. It is the only child Fighter creates.
        spine.playerSpot = Ui.Go(go.transform, "spot");
        // These four strings match the event names Skeleton places in its animations. Renaming one
        // here without renaming it in Skeleton breaks the match.
        spine.attack_on = "attack_on";
        spine.break_on = "break_on";
        spine.charge_on = "charge_on";
        spine.off = "off";
        return spine;
    }

    /// <summary>
    /// An arena: OneBackGround with its back and front canvases (BackGroundsManager gives them the camera).
    /// </summary>
    public static OneBackGround Arena(GameObject go)
    {
        var bg = Add<OneBackGround>(go);
        // BackCanvas gets one image whose sprite name follows the root's name. For example, a root
        // named BG_X asks S for bg_BG_X.
        bg.backCanvas = Ui.Add<Canvas>(go.transform, "BackCanvas");
        Ui.Image(bg.backCanvas.transform, "Image_Back", S("bg_" + go.name));
        // ForeCanvas is left without children here.
        bg.ForeCanvas = Ui.Add<Canvas>(go.transform, "ForeCanvas");
        return bg;
    }

    /// <summary>
    /// Makes a root Image. With withValue set it also adds a Text_Value child; without it the icon
    /// has no text.
    /// </summary>
    static GameObject Icon(string name, bool withValue)
    {
        var p = P(name);
        Add<Image>(p);
        if (withValue)
            Ui.Text(p.transform, "Text_Value");
        return p;
    }

    /// <summary>
    /// The root holds both Image and Button, and the label sits in a child Text named Text.
    /// </summary>
    static GameObject ButtonPrefab(string name, string label)
    {
        var p = P(name);
        Add<Image>(p);
        Add<Button>(p);
        Ui.Text(p.transform, "Text", label);
        return p;
    }

    /// <summary>
    /// The close button's persistent listener is DestroyMe on the DestroyMyself added to this same
    /// root. A clone's button therefore calls its own clone's component and removes that panel.
    /// </summary>
    static GameObject Closable(string name, string text, string close)
    {
        var p = P(name);
        Add<Image>(p);
        Ui.Text(p.transform, "Text_Info", text);
        Ui.Button(p.transform, "Button_Close", close, Add<DestroyMyself>(p).DestroyMe);
        return p;
    }

    /// <summary>
    /// Both guides built in MakePrefabs pass the same mask prefab and black overlay; only the name
    /// and the step list differ.
    /// </summary>
    static GameObject Guide(string name, List<OneGuideInfo> steps, GameObject mask, GameObject black)
    {
        var p = P(name);
        var g = Add<GuideManager>(p);
        g.guideList = steps;
        g.guideMaskPrefab = mask;
        g.blackMask = black;
        return p;
    }

    /// <summary>
    /// Order matters here: the skeletons come first because Fighter reads them, and Spark, Shine,
    /// DefenseSpark and PreUniqueEffect must exist before Make reads Shine.
    /// </summary>
    static void MakePrefabs()
    {
        PlayerSkeleton = Skeleton("fighter_player", 0.15f);
        EnemySkeleton = Skeleton("fighter_enemy", 0.12f);
        Spark = P("Spark");
        Shine = P("Shine");
        DefenseSpark = P("DefenseSpark");
        PreUniqueEffect = P("PreUniqueEffect");

        // The main menu's background: the blade that flies up when a game starts.
        var menuSkeleton = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        menuSkeleton.name = "menu_blade";
        menuSkeleton.AddAnimation("idle", 2f);
        // start_blade lasts 2 seconds, with event up at 0.8 and event off at 1.0. menu.up and
        // menu.off below carry the same two names.
        menuSkeleton.AddAnimation("start_blade", 2f, ("up", 0.8f), ("off", 1f));
        MenuBackground = P("MainMenuBG");
        var graphic = Add<SkeletonGraphic>(MenuBackground);
        graphic.skeletonDataAsset = menuSkeleton;
        graphic.startingAnimation = "idle";
        graphic.startingLoop = true;
        var menu = Add<Bg_MainMenuCtrl>(MenuBackground);
        menu.up = "up";
        menu.off = "off";
        menu.bladeUp = new List<string> { "event:/effects/MainMenu/bladeUp", "event:/effects/MainMenu/bladeWind", "" };
        menu.jumpEffect = P("JumpEffect");

        // Fighter returns the SpineController, and the field keeps its GameObject.
        PlayerFighter = Fighter(P("SpinePlayer"), true, PlayerSkeleton).gameObject;
        EnemyFighter = Fighter(P("SpineEnemy"), false, EnemySkeleton).gameObject;

        Backgrounds = new Dictionary<BackGroundsType, Object>();
        // Makes one arena per enum value, named BG_ plus the value's name. Adding an enum value
        // therefore adds an arena with no other change here.
        foreach (BackGroundsType type in System.Enum.GetValues(typeof(BackGroundsType)))
            Backgrounds[type] = Arena(P("BG_" + type)).gameObject;

        // A buff, debuff or passive icon; passives hide the Round panel.
        BuffIcon = P("BuffIcon");
        // The Image goes on the root itself and becomes buffIcon. Text_Round sits inside a Round
        // child, so that whole child can be hidden.
        var buff = Add<Debuffer>(BuffIcon);
        buff.buffIcon = Add<Image>(BuffIcon);
        buff.layerText = Ui.Text(BuffIcon.transform, "Text_Layer");
        buff.roundText = Ui.Text(Ui.Go(BuffIcon.transform, "Round").transform, "Text_Round");

        // The enemy's combo element (CommboInfoBtn): name over its 局面, effect icon with its value, active mark.
        EnemyComboElement = P("EComboElement");
        Add<Image>(EnemyComboElement);
        var info = Add<CommboInfoBtn>(EnemyComboElement);
        info.isPlayer = false;
        // The button's persistent listener targets SetInfoPopup on this prefab's own
        // CommboInfoBtn.
        Add<Button>(EnemyComboElement).onClick.AddPersistentListener(info.SetInfoPopup);
        // Text_JuMian is nested inside Text_Name, and Text_Value inside Image_Effect. Image_Active
        // starts inactive.
        Ui.Text(Ui.Text(EnemyComboElement.transform, "Text_Name").transform, "Text_JuMian");
        Ui.Text(Ui.Image(EnemyComboElement.transform, "Image_Effect").transform, "Text_Value");
        Ui.Image(EnemyComboElement.transform, "Image_Active", S("combo_active"), false);

        // The player's compact combo element.
        PlayerComboElement = P("PComboElement");
        Add<Image>(PlayerComboElement);
        var mini = Add<ComboMiniInfoBtn>(PlayerComboElement);
        mini.comboText = Ui.Text(PlayerComboElement.transform, "Text_Combo");
        // checkBG starts inactive.
        mini.checkBG = Ui.Image(PlayerComboElement.transform, "Image_Check", S("combo_check"), false);

        // The per-slot hint icons; they clear themselves at the end of the round (FUCKTIPS).
        ComboTipIcon = Icon("ComboTipIcon", true);
        Add<OneComboIcon>(ComboTipIcon);
        EffectTipIcon = Icon("EffectTipIcon", true);
        Add<OneEffectIcon>(EffectTipIcon);
        TargetTipIcon = Icon("TargetTipIcon", false);
        Add<OneTargetIcon>(TargetTipIcon);
        foreach (var tip in new[] { ComboTipIcon, EffectTipIcon, TargetTipIcon })
            Add<EComboTip>(tip);

        // The guide's mask and the pieces it lays over the Canvas, each living for one step.
        var maskButton = ButtonPrefab("GuideMaskButton", "继续");
        var infoText = P("GuideInfoText");
        Add<Text>(infoText);
        var infoPic = P("GuideInfoPic");
        Add<Image>(infoPic);
        Ui.Text(infoPic.transform, "Text");
        var skip = ButtonPrefab("GuideSkip", "跳过教学");
        var black = P("GuideBlack");
        Add<Image>(black);
        foreach (var piece in new[] { maskButton, infoText, infoPic, skip, black })
            Add<GuideDestroyer>(piece);
        var maskPrefab = P("GuideMask");
        Add<Image>(maskPrefab);
        var mask = Add<GuideMask>(maskPrefab);
        mask.maskButtonPrefab = maskButton;
        mask.infoTextPrefab = infoText;
        mask.infoTextPicPrefab = infoPic;
        mask.skipBtnPrefab = skip;
        MainGuide = Guide("GuideManager", MainGuideSteps(), maskPrefab, black);
        SpForceGuide = Guide("SpForceGuide", SpForceGuideSteps(), maskPrefab, black);

        // Between battles: the forest adventure.
        ForestPanel = P("Panel_Forest");
        Add<Image>(ForestPanel);
        // chatBox, BtnPanel and stageImg are children of the panel. The two option buttons are
        // separate prefabs with empty labels. ForestText then fills the panel's dictionaries.
        var forest = Add<AdventureForest>(ForestPanel);
        forest.chatBox = Ui.Text(ForestPanel.transform, "Text_Chat");
        forest.BtnPanel = Ui.Go(ForestPanel.transform, "Panel_Options").transform;
        forest.stageImg = Ui.Image(ForestPanel.transform, "Image_Calendar", S("forest_stele"));
        forest.btnPrefab = ButtonPrefab("Btn_Option", "");
        forest.redBtnPrefab = ButtonPrefab("Btn_OptionRed", "");
        ForestText(forest);

        // Between battles: the inn's 15-20 drinking game.
        InnPanel = P("Panel_Inn");
        Add<Image>(InnPanel);
        Add<CanvasGroup>(InnPanel);
        var inn = Add<FiftyTwentyMother>(InnPanel);
        var t = InnPanel.transform;
        Ui.Text(t, "Text_Title", "十五二十：双方各出两手（零或五），喊中四手之和者胜，输家喝酒");
        // Both drink sliders run from 0 to 3 and start at 3.
        inn.pDrunkSlider = Ui.Slider(t, "Slider_pDrunk", 3, 3);
        inn.eDrunkSlider = Ui.Slider(t, "Slider_eDrunk", 3, 3);
        inn.pSay = Ui.Text(t, "Text_pSay");
        inn.eSay = Ui.Text(t, "Text_eSay");
        inn.pSpeakText = Ui.Text(t, "Text_pSpeak");
        inn.eSpeakText = Ui.Text(t, "Text_eSpeak");
        inn.pTotalText = Ui.Text(t, "Text_pTotal");
        inn.eTotalText = Ui.Text(t, "Text_eTotal");
        inn.pLHandBtn = Ui.Button(t, "Button_pLeftHand", "左手");
        inn.pRHandBtn = Ui.Button(t, "Button_pRightHand", "右手");
        inn.eLHandImg = Ui.Image(t, "Image_eLeftHand");
        inn.eRHandImg = Ui.Image(t, "Image_eRightHand");
        inn.zeroHand = S("hand_zero");
        inn.fiveHand = S("hand_five");
        inn.btns = new List<Button>();
        // Each call button is named by its value, i * 5. For i = 0 to 4 this gives Button_Call0,
        // Button_Call5, Button_Call10, Button_Call15 and Button_Call20, added to btns in that
        // order.
        var calls = new[] { "零", "五", "十", "十五", "二十" };
        for (int i = 0; i < calls.Length; i++)
            inn.btns.Add(Ui.Button(t, "Button_Call" + i * 5, calls[i]));
        // The help button gets no listener here.
        Ui.Button(t, "Button_Help", "规则");
        // guidePrefab and updatePrefab are Closable panels, each removed by its own close button.
        inn.guidePrefab = Closable("Panel_InnHelp", "十五二十规则：\n每手出零或五，喊出零到二十的数。\n只有你喊中四手之和而对手没喊中时，对手喝一杯；反之你喝。\n先喝满三杯者醉倒。", "知道了");
        inn.updatePrefab = Closable("Panel_InnUpdate", "对手醉倒了！你获得了一次升级技能的机会！", "好的");
    }
}
