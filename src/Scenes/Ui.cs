using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What the views use to lay out a scene or a prefab: each helper makes one named object under a
/// parent (null for a scene root) and returns its main component.
/// </summary>
public static class Ui
{
    public static GameObject Go(Transform parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        if (!active)
            go.SetActive(false);
        return go;
    }

    public static T Add<T>(Transform parent, string name, bool active = true) where T : Component
    {
        return Go(parent, name, active).AddComponent<T>();
    }

    public static Text Text(Transform parent, string name, string text = "", bool active = true)
    {
        var t = Add<Text>(parent, name, active);
        t.text = text;
        return t;
    }

    public static Image Image(Transform parent, string name, Sprite sprite = null, bool active = true)
    {
        var i = Add<Image>(parent, name, active);
        i.sprite = sprite;
        return i;
    }

    /// <summary>
    /// A button with its label in a child Text; onClick is the inspector's persistent call, which
    /// Instantiate copies onto the clone's own component.
    /// </summary>
    public static Button Button(Transform parent, string name, string label, UnityAction onClick = null, bool active = true)
    {
        var go = Go(parent, name, active);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        Text(go.transform, "Text", label);
        if (onClick != null)
            b.onClick.AddPersistentListener(onClick);
        return b;
    }

    public static Slider Slider(Transform parent, string name, float max, float value, bool active = true)
    {
        var s = Add<Slider>(parent, name, active);
        s.minValue = 0;
        s.maxValue = max;
        s.value = value;
        return s;
    }

    /// <summary>
    /// Six numbered children made by make(i) for i = 1..6, e.g. Image_pHit1..6.
    /// </summary>
    public static T[] Six<T>(System.Func<int, T> make)
    {
        var a = new T[6];
        for (int i = 0; i < 6; i++)
            a[i] = make(i + 1);
        return a;
    }
}
