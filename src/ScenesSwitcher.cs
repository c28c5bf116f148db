using UnityEngine;
using UnityEngine.SceneManagement;
public class ScenesSwitcher : MonoBehaviour, IListener
{
   // UIBlack_Fade_In carries the scene index to load as a PassInt.
   void Start() { EventManager.Instance.AddListener(EVENT_TYPE.UIBlack_Fade_In, this); }
   public void OnEvent(EVENT_TYPE eventType, Component sender, Object param = null) { SwitchScene(((PassInt)param).value); }
   /// <summary>
   /// index is the build-settings scene index; loading replaces the current scene.
   /// </summary>
   public void SwitchScene(int index)
    {
        SceneManager.LoadScene(index);
    }
}
