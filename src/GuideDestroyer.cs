/*
 * Removes its object once a guide step is done or the guide ends, so the UI it marks lasts a
 * single step.
 */
using UnityEngine;
using UnityEngine.UI;
public class GuideDestroyer : MonoBehaviour, IListener
{
    void Start()
    {
        // Both events are needed because a guide can end without its current step being marked
        // done.
        EventManager.Instance.AddListener(EVENT_TYPE.GUIDE_STEP_DONE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.GUIDE_OVER, this);
    }
    public void OnEvent(EVENT_TYPE eventType, Component sender, Object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.GUIDE_STEP_DONE:
                Destroy(gameObject);
                break;
            case EVENT_TYPE.GUIDE_OVER:
                Destroy(gameObject);
                break;

        }
    }
}
