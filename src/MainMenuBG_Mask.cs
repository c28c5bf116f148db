/*
 * Fades a CanvasGroup toward a target alpha. When it first arrives, raycast blocking and
 * interaction are turned on or off to match isGoingToShow. After wait seconds, Start sets the
 * target by calling Show or Hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using Spine.Unity.Examples;
using UnityEngine.SceneManagement;
public class MainMenuBG_Mask : MonoBehaviour {
    bool faded;    
    CanvasGroup cg;
    public float alpha = 1f;
    public float alphaSpeed = 0.5f; 
    public bool isGoingToShow;
    public float wait = 1f;
    private void Start() {

        cg = transform.GetComponent<CanvasGroup>();
        StartCoroutine(StartMaskFade());

    }
    private void Update() {

        if (alpha != cg.alpha) {
            // Each frame closes a share of the gap equal to (alphaSpeed × deltaTime)^alphaSpeed: a
            // speed of 0.5 at 0.02 s gives 0.1, so ten percent. Within 0.01 of the target it snaps
            // exactly.
            cg.alpha = Mathf.Lerp(cg.alpha, alpha, Mathf.Pow(alphaSpeed * Time.deltaTime, alphaSpeed));
            if (Mathf.Abs(alpha - cg.alpha) <= 0.01f)
                cg.alpha = alpha;
        }

        if (!faded && cg.alpha == alpha) {
            faded = true;
            if (isGoingToShow) {
                cg.blocksRaycasts = true;
                cg.interactable = true;
            } else {
                cg.blocksRaycasts = false;
                cg.interactable = false;
            }
        } 

    }
    public void Hide() {
        alpha = 0f;      
    }
    public void Show() {
        alpha = 1f;
    }

    IEnumerator StartMaskFade() {
        yield return new WaitForSeconds(wait);
        if (isGoingToShow) {
            Show();
        } else {
            Hide();
        }
        StopCoroutine(StartMaskFade());
    }
}
