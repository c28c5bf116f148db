using System.Reflection;
using TMPro;
using UnityEngine;

/// <summary>
/// Scene 3, TextMeshPro's dropdown sample: its text, a dropdown without a placeholder (first option
/// chosen), one with a placeholder (nothing chosen) and the button to OnButtonClick.
/// </summary>
public static class DropdownSampleScene
{
    public static void Build()
    {
        var canvas = Ui.Add<Canvas>(null, "Canvas").transform;
        var sample = Ui.Add<DropdownSample>(canvas, "DropdownSample");
        Set(sample, "text", Ui.Add<TextMeshProUGUI>(canvas, "Text_Result"));
        Set(sample, "dropdownWithoutPlaceholder", Dropdown(canvas, "Dropdown", 0));
        Set(sample, "dropdownWithPlaceholder", Dropdown(canvas, "Dropdown_Placeholder", -1));
        Ui.Button(canvas, "Button_Submit", "Submit", sample.OnButtonClick);
    }

    static TMP_Dropdown Dropdown(Transform parent, string name, int value)
    {
        var d = Ui.Add<TMP_Dropdown>(parent, name);
        foreach (var option in new[] { "Option A", "Option B", "Option C" })
            d.options.Add(new TMP_Dropdown.OptionData(option));
        d.value = value;
        return d;
    }

    // The inspector sets the sample's private [SerializeField] fields.
    static void Set(Object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
