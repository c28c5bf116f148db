using UnityEngine;
using Xunit;

/// <summary>
/// Drives the game as the host does: a fresh engine and profile, scenes loaded through the build
/// settings, buttons clicked, keys pressed and game time run at a fixed step.
/// </summary>
static class Play
{
    public static void Fresh(int scene = 0, int seed = 1)
    {
        EngineHost.Echo = false;
        EngineHost.Reset();
        PlayerPrefs.DeleteAll();
        Random.InitState(seed);
        BuildSettings.Register();
        EngineHost.LoadSceneNow(scene);
        EngineHost.Frame(0.02f);
    }

    // The game closes and starts again: PlayerPrefs stay, the assets are made anew.
    public static void Restart()
    {
        EngineHost.Reset();
        BuildSettings.Register();
        EngineHost.LoadSceneNow(0);
        EngineHost.Frame(0.02f);
    }

    public static void Click(string name)
    {
        Assert.Null(EngineHost.Click(name));
        EngineHost.Frame(0.02f);
    }

    public static void Key(KeyCode key)
    {
        EngineHost.PressKey(key);
        EngineHost.Frame(0.02f);
    }

    public static void Wait(float seconds) => EngineHost.Run(seconds);

    public static bool Logged(string part) => EngineHost.Logged.Exists(l => l.Contains(part));

    public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
}
