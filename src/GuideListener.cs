/*
 * Marks a UI element as a guide target. When GUIDE_STEP_NEXT carries a step number equal to
 * guideID, it places the sender's mask prefab over itself with matching position and size, and it
 * removes itself when the guide ends.
 */
using UnityEngine;

public class GuideListener : MonoBehaviour,IListener
{
    public int guideID;
    RectTransform rectTransform;
    void Start()
    {
        EventManager.Instance.AddListener(EVENT_TYPE.GUIDE_STEP_NEXT, this);
        EventManager.Instance.AddListener(EVENT_TYPE.GUIDE_OVER, this);
        rectTransform = gameObject.GetComponent<RectTransform>();
    }

    public void OnEvent(EVENT_TYPE eventType, Component sender, Object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.GUIDE_STEP_NEXT:
                // param is cast to PassInt and sender to GuideManager. Example: GuideManager.Start
                // posts its currentStep, so a listener with guideID 0 matches a fresh manager.
                if (((PassInt)param).value == guideID)
                {
                    GameObject gO = Instantiate(((GuideManager)sender).guideMaskPrefab, transform, false) as GameObject;
                    RectTransform rT = gO.GetComponent<RectTransform>();

                    // Z is forced to 0, and the size is copied with the current anchors so the
                    // mask covers this element's rect.
                    rT.position = new Vector3(rectTransform.position.x, rectTransform.position.y, 0);
                    rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectTransform.rect.width);
                    rT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rectTransform.rect.height);
                }
                break;
            case EVENT_TYPE.GUIDE_OVER:
                Destroy(gameObject);
                break;
        }
    }
}
