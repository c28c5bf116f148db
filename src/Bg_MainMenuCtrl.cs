/*
 * Drives the main-menu blade animation and the move onward. On MainMenu_Start it plays
 * "start_blade", and that animation's Spine events steer the rest. The event named by up plays the
 * blade sounds in build index 0, then asks for a black fade-in after fadeWait seconds. The event
 * named by off spawns a jump effect at the jumpPoint object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using UnityEngine.SceneManagement;
using Spine.Unity.Examples;
using FMODUnity;

public class Bg_MainMenuCtrl : MonoBehaviour, IListener {
    SkeletonGraphic skeletonGraphic;
    [SpineEvent] public string up;
    [SpineEvent] public string off;
    public float fadeWait = 0.5f;

    bool gameStarted;
    [EventRef]
    public List<string> bladeUp;
    public Object jumpEffect;
    public GameObject body;
    private void OnEnable() {
        // OnEnable runs before Start, so the SkeletonGraphic is already set when Start subscribes
        // to its animation events.
        skeletonGraphic = gameObject.GetComponent<SkeletonGraphic>();
    }
    private void Start() {
        body = GameObject.Find("jumpPoint").gameObject;
        EventManager.Instance.AddListener(EVENT_TYPE.MainMenu_Start, this);
        skeletonGraphic.AnimationState.Event += HandleEvent;
    }

    void HandleEvent(TrackEntry trackIndex, Spine.Event e) {
        if (e.Data.Name == up) {
            if(SceneManager.GetActiveScene().buildIndex == 0){
                for (int i = 0; i < bladeUp.Count; i++)
                    {
                        if (bladeUp[i] != null && bladeUp[i] != "")
                        {
                            FMOD_Instance.Instance.CommonOneShot(bladeUp[i], false);
                        }
                    }
            }
        
            
            StartCoroutine(FadeToNext());

            }
        else if (e.Data.Name == off)
            {
                if (body != null)
                {
                    var effect = (GameObject)Instantiate(jumpEffect, body.transform, false);
                    // The effect is parented with local placement, so its world position is then
                    // moved onto the body's origin, whatever offset the prefab has.
                    effect.transform.position = body.transform.position;
                }
           
        }
    }
    public void OnEvent(EVENT_TYPE eventType, Component sender, Object param = null) {
        if (eventType == EVENT_TYPE.MainMenu_Start) {
            skeletonGraphic.AnimationState.SetAnimation(0, "start_blade", false);


        }
    }

    IEnumerator FadeToNext() {
        yield return new WaitForSeconds(fadeWait);
        // GetInt returns 0 for a missing key, so with no saved ContinueMode the fade carries 1;
        // only a stored 1 gives 2.
        if (PlayerPrefs.GetInt("ContinueMode") == 1) {
            EventManager.Instance.PostNotification(EVENT_TYPE.UIBlack_Fade_In, this, new PassInt(2));
        } else {
            EventManager.Instance.PostNotification(EVENT_TYPE.UIBlack_Fade_In, this, new PassInt(1));
        }
            FMOD_Instance.Instance.CommonOneShot("event:/effects/MainMenu/reverseCrash", false);
        StopCoroutine(FadeToNext());
    }
}
