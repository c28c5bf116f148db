using UnityEngine;
using Fungus;

public class BladeMasterName : MonoBehaviour
{
    Character character;
    Flowchart flowchart;

    private void OnEnable()
    {
        // GetComponentInChildren on the parent also checks the parent itself. Missing keys read as
        // 0, so every style needs at least one stored win.
        flowchart = transform.parent.GetComponentInChildren<Flowchart>();
        character = gameObject.GetComponent<Character>();
        if (PlayerPrefs.GetInt("WonTime_LongSaber") >= 1
            && PlayerPrefs.GetInt("WonTime_SingleSaber") >= 1
            && PlayerPrefs.GetInt("WonTime_WarSaber") >= 1)
        {
            flowchart.SetBooleanVariable("BladeMaster", true);
            character.NameText = "刀痴";
        }
    }
}
