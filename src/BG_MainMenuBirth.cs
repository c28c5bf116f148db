using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using Spine.Unity.Examples;
public class BG_MainMenuBirth : MonoBehaviour {
    public Object mainMenuBG;

    SkeletonGraphic skeletonAnimation;

    private void OnEnable() {
     // Each enable adds a fresh copy, positioned relative to this transform; disabling removes it.
     skeletonAnimation=((GameObject)Instantiate(mainMenuBG, transform, false)).GetComponent<SkeletonGraphic>();
    } 

    private void OnDisable() {
     Destroy(skeletonAnimation.gameObject);
    }
}
