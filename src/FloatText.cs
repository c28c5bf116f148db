/*
 * Tweens upward to world y 6 over three seconds; destroyed once offscreen.
 */
using UnityEngine;
using DG.Tweening;

public class FloatText : MonoBehaviour
{

    void Start()
    {
        transform.DOMoveY(6f, 3f);
    }

    private void OnBecameInvisible()
    {
        Destroy(gameObject);
    }
}
