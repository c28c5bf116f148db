/*
 * Makes its UI graphic ignore every raycast, so clicks pass through.
 */
using UnityEngine;

public class DUIRayIgnore : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return false;
    }
}
