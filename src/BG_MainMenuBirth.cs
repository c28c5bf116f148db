using UnityEngine;
using UnityEngine.UI;
using Spine;
using Spine.Unity;
using Spine.Unity.Examples;
public class BG_MainMenuBirth : MonoBehaviour {
    public Object mainMenuBG;

    private void OnEnable() {
     // Each enable adds another copy, positioned relative to this transform.
     SkeletonGraphic   skeletonAnimation=((GameObject)Instantiate(mainMenuBG, transform, false)).GetComponent<SkeletonGraphic>();
    } 
}
