using UnityEngine;

/// <summary>
/// Persistent singleton that writes the save to disk; SaveBasicSO.SaveCurrentState calls it after
/// every save point.
/// </summary>
public class GameSaveManager : MonoBehaviour
{
    static GameSaveManager instance;
    public static GameSaveManager Instance
    {
        get { return instance; }
        set { }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    //存档写盘
    public void SaveGame()
    {
        PlayerPrefs.Save();
    }
}
