using UnityEngine;
using UnityEngine.SceneManagement;
public class ScenesSwitcher : MonoBehaviour
{
   /// <summary>
   /// index is the build-settings scene index; loading replaces the current scene.
   /// </summary>
   public void SwitchScene(int index)
    {
        SceneManager.LoadScene(index);
    }
}
