/*
 * Subscribes in Start to EVENT_TYPE.FUCKTIPS and destroys its own GameObject when that event is
 * delivered.
 */
using UnityEngine;

public class EComboTip : MonoBehaviour,IListener
{
    public Combos combo;
    // Start is called before the first frame update
    void Start()
    {
        EventManager.Instance.AddListener(EVENT_TYPE.FUCKTIPS, this);
    }

    public void OnEvent(EVENT_TYPE eventType, Component sender, Object param = null)
    {
        if (eventType == EVENT_TYPE.FUCKTIPS)
        {
            Destroy(gameObject);
        }
    }
}
