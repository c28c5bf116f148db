/*
 * A slider sets Time.timeScale, shows it to two decimals and records it in solidTimeScale; the
 * child button resets the slider to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsUI_TimeScale : MonoBehaviour
{
    [HideInInspector] public float solidTimeScale = 1.0f;

    private Slider timeScaleSlider;
    private Text explain;
    void Start()
    {
        timeScaleSlider = this.gameObject.GetComponent<Slider>();
        explain = timeScaleSlider.GetComponentInChildren<Text>();

        timeScaleSlider.GetComponentInChildren<Button>().onClick.AddListener(RestoreTimmerScale);
        timeScaleSlider.onValueChanged.AddListener((scale) =>
        {
            Time.timeScale = scale;
            explain.text = string.Format("时间缩放：{0:f2}", Time.timeScale);
            solidTimeScale = scale;
        });
    }


    void Update()
    {

    }

    private void RestoreTimmerScale()
    {
        // Setting the value fires onValueChanged, which resets the time scale, label and
        // solidTimeScale.
        timeScaleSlider.value = 1f;
    }
}
