/*
 * Turns hit placeholders in text into rich-text color markup. RefreshConfigString applies every
 * pair in stringConfigDic to a string, while GetConfigString maps a single placeholder to one of
 * the three fixed strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class BladeConfigs
{
    public static string ATTACK_STRING = "<color=#DC143C>攻</color>";
    public static string DEFENSE_STRING = "<color=#41C0FF>守</color>";
    public static string BREAK_STRING = "<color=#FFD700>破</color>";

    public static Dictionary<string, string> stringConfigDic = new Dictionary<string, string>
    {
        { "{攻}", "<color=#DC143C>攻</color>" },
        { "{守}", "<color=#41C0FF>守</color>" },
        { "{破}", "<color=#FFD700>破</color>" },
        { "/c#", "</color>" },
        { "#c/wb", "<color=#00FFFF>" },
        { "#c/r", "<color=#DC143C>" }
    };

    // 将string里包含连击具体写法的变量替换为对应的带标签的效果（如 {攻} 变为红色的 攻）
    public static string RefreshConfigString(string input)
    {
        string output = input;

        // Keys are applied in the dictionary's enumeration order, and each replacement works on
        // the output of the one before it; an input that holds no key comes back unchanged.
        foreach (var item in stringConfigDic.Keys)
        {
            if (output.Contains(item))
            {
                output = output.Replace(item, stringConfigDic[item]);
            }
        }

        return output;
    }

    // 用于通过 "{攻}" 获得 "<color=#DC143C>攻</color>" 这样的值
    public static string GetConfigString(string input)
    {
        switch (input)
        {
            case "{攻}":
                return ATTACK_STRING;
            case "{守}":
                return DEFENSE_STRING;
            case "{破}":
                return BREAK_STRING;
            // Any input other than the three placeholders, null included, falls through to this
            // default.
            default:
                return "????";
        }
    }
}
