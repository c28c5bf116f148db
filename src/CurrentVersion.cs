using UnityEngine;
using UnityEngine.UI;

public class CurrentVersion : MonoBehaviour
{
    private Text versionText;
    // Start is called before the first frame update
    void Start()
    {
        // Requires a Text component on the same GameObject.
        versionText = gameObject.GetComponent<Text>();
        versionText.text = string.Format("当前版本：" + Application.version);
    }

}
