using Fungus;
using UnityEngine;

/// <summary>
/// Scene 0, the main menu: the blade background (BG_MainMenuBirth), its jump point, the fading
/// mask, the version, the 刀痴 title's character, and the new game / continue buttons.
/// </summary>
public static class MainMenuScene
{
    public static void Build()
    {
        BuildSettings.Singletons("event:/music/mainMenu");
        var canvas = Ui.Add<Canvas>(null, "Canvas").transform;
        Ui.Go(canvas, "jumpPoint");
        _ = GameData.Config; // the shared assets, made on first use
        Ui.Add<BG_MainMenuBirth>(canvas, "BG_MainMenuBirth").mainMenuBG = GameData.MenuBackground;
        Ui.Text(canvas, "Text_Version").gameObject.AddComponent<CurrentVersion>();
        var flowchart = Ui.Add<Flowchart>(canvas, "Flowchart");
        var master = Ui.Go(flowchart.transform, "Character_BladeMaster");
        master.AddComponent<Character>().NameText = "无名刀客";
        master.AddComponent<BladeMasterName>();
        Ui.Button(canvas, "Button_NewGame", "新的征程", () => StartGame(canvas, 0));
        Ui.Button(canvas, "Button_Continue", "继续征程", () => StartGame(canvas, 1));
        var mask = Ui.Image(canvas, "MainMenuBG_Mask").gameObject;
        mask.AddComponent<CanvasGroup>();
        mask.AddComponent<MainMenuBG_Mask>();
    }

    // The buttons' wiring: new game 0, continue 1, then the blade starts (Bg_MainMenuCtrl).
    static void StartGame(Component sender, int continueMode)
    {
        PlayerPrefs.SetInt("ContinueMode", continueMode);
        EventManager.Instance.PostNotification(EVENT_TYPE.MainMenu_Start, sender);
    }
}
