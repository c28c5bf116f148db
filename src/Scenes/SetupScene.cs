/*
 * Builds the setup scene. A Flowchart gets one named block per entry in lines, each setting
 * Text_Say to its text. The three style buttons each hold an inactive Image_Select highlight,
 * beside the accept, all-styles, tutorial and skip buttons and a hand-choice panel. A CombosFinder
 * then receives the default combos, the highlights, the default player and the config.
 * GameData.Config is read first, so the shared data exists before anything uses it.
 */
using System.Collections.Generic;
using Fungus;
using UnityEngine;

/// <summary>
/// Scene 1, the setup screen: CombosFinder and everything it finds (hand choice, the three styles
/// with their highlights, accept, all styles, tutorial on/off, skip), and the Flowchart whose
/// blocks say the lines for each message CombosFinder sends.
/// </summary>
public static class SetupScene
{
    /// <summary>
    /// Each key becomes a block name in the Flowchart.
    /// </summary>
    static readonly Dictionary<string, string> lines = new Dictionary<string, string>
    {
        { "weaponSelectStart", "选一把趁手的刀吧。" },
        { "warSaberReading", "重武：势大力沉，拼刀时以攻压攻。" },
        { "longSaberReading", "长武：一寸长一寸强，专破对手的破招。" },
        { "singleSaberReading", "单刀：身法灵动，闪避与流血并用。" },
        { "skip", "" },
    };

    public static void Build()
    {
        var data = GameData.Config;
        BuildSettings.Singletons("event:/music/setup");
        var flowchart = Ui.Add<Flowchart>(null, "Flowchart");
        var canvas = Ui.Add<Canvas>(null, "Canvas").transform;
        var say = Ui.Text(canvas, "Text_Say");
        foreach (var line in lines)
            flowchart.RegisterBlock(line.Key, () => say.text = line.Value);
        Ui.Button(canvas, "Button_skip", "跳过对话");

        var options = Ui.Image(canvas, "Image_Options_bg").transform;
        string[] styles = { "WarSaber", "LongSaber", "SingleSaber" }, labels = { "重武", "长武", "单刀" };
        var selected = new GameObject[3];
        // selected[i] is the highlight under style button i, in the order of styles: 0 war, 1
        // long, 2 single. CombosFinder receives this array as selectBG.
        for (int i = 0; i < 3; i++)
            selected[i] = Ui.Image(Ui.Button(options, "Button_" + styles[i], labels[i]).transform, "Image_Select", GameData.S("select"), false).gameObject;
        Ui.Button(options, "Button_Accept", "就用它了");
        Ui.Button(canvas, "Button_AllCombos", "随机全流派");
        Ui.Button(canvas, "Button_GuideOn", "开始教学");
        Ui.Button(canvas, "Button_GuideOff", "跳过教学");

        var hand = Ui.Image(Ui.Go(canvas, "LR_Hand").transform, "Image_bg").transform;
        Ui.Text(hand, "Text_Ask", "你惯用哪只手？");
        Ui.Button(hand, "Button_LeftHand", "左手");
        Ui.Button(hand, "Button_RightHand", "右手");

        var finder = Ui.Add<CombosFinder>(null, "CombosFinder");
        // Index 0 of each style list is that style's default combo, as Make builds them.
        finder.warSbDefaultCombo = data.warSaberCombos[0];
        finder.longSbDefaultCombo = data.longSaberCombos[0];
        finder.singleSbDefaultCombo = data.singleSaberCombos[0];
        finder.selectBG = selected;
        finder.defaultPlayer = data.playerDefault;
        finder.textureConfigure = data;
    }
}
