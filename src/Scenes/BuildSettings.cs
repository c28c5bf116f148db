using FMODUnity;
using UnityEngine;

/// <summary>
/// The build settings: 0 main menu, 1 setup screen, 2 battle (SceneList.Battle_0), 3 the TMP
/// dropdown sample. Registering also drops the assets of an earlier engine run.
/// </summary>
public static class BuildSettings
{
    public static void Register()
    {
        GameData.Drop();
        EngineHost.RegisterBuildSettings(MainMenuScene.Build, SetupScene.Build, BattleScene.Build, DropdownSampleScene.Build);
    }

    /// <summary>
    /// The singletons every game scene holds, so that it also starts when loaded on its own; a copy
    /// in a later scene removes itself in Awake.
    /// </summary>
    public static void Singletons(string music)
    {
        Ui.Add<EventManager>(null, "EventManager");
        var sound = Ui.Go(null, "FMOD_Instance");
        sound.AddComponent<StudioEventEmitter>().Event = music;
        var f = sound.AddComponent<FMOD_Instance>();
        f.blade = "event:/effects/blade";
        f.blade_Wave = "event:/effects/bladeWave";
        f.cloth = "event:/effects/cloth";
        f.dam = "event:/effects/dam";
        f.hit = "event:/effects/hit";
        f.scratch = "event:/effects/scratch";
        f.step = "event:/effects/step";
        f.wood_Wave = "event:/effects/woodWave";
        f.dead = "event:/effects/dead";
        f.eUnique = "event:/effects/special/eUnique";
        Ui.Add<ScenesSwitcher>(null, "ScenesSwitcher");
        Ui.Add<GameSaveManager>(null, "GameSaveManager").textureConfigure = GameData.Config;
    }
}
