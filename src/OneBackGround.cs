/*
 * Holds the back and fore canvases whose world camera BackGroundsManager assigns after spawning.
 */
using UnityEngine;
using UnityEngine.UI;

public class OneBackGround : MonoBehaviour
{
    public Canvas backCanvas;
    public Canvas ForeCanvas;

    private void Awake()
    {
        
    }

    private void Start()
    {
    }
}
