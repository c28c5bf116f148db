/*
 * Keeps one background under its own transform, spawned from a prefab chosen by BackGroundsType.
 * SetBackGround clears the old children, spawns the new prefab, points both of its canvases at the
 * main camera and posts SCENE_LOADED. A short coroutine then refreshes both sides' unit points and
 * BattleManager's centre and player spots from the new scene objects. The named setters and the
 * random picker all route through SetBackGround.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity.Examples;
using Sirenix.OdinInspector;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class BackGroundsManager : SerializedMonoBehaviour
{
    /// <summary>
    /// Every type passed to SetBackGround must be a key here or the lookup throws, and each value
    /// must be a GameObject prefab carrying OneBackGround.
    /// </summary>
    public Dictionary<BackGroundsType, Object> backGroundsObject;
    private static BackGroundsManager instance;
    public static BackGroundsManager Instance { get => instance; set => value = instance; }
    private void Awake()
    {
        // The first instance survives scene loads. Later copies are removed here with their
        // GameObject and its children.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
            return;
        }
    }

    public void SetBackGround(BackGroundsType backGroundsType)
    {

        if (transform.childCount > 0)
        {
            foreach (Transform item in transform)
            {
                // Destroy is deferred to the end of the frame, so the old background still exists
                // while the new one is created.
                Destroy(item.gameObject);
            }
        }


        OneBackGround desiredPrefab = ((GameObject)Instantiate(backGroundsObject[backGroundsType], transform, false)).GetComponent<OneBackGround>();
        desiredPrefab.backCanvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        desiredPrefab.ForeCanvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        EventManager.Instance.PostNotification(EVENT_TYPE.SCENE_LOADED, this, null);
        StartCoroutine(SetUnits());
    }

    public void SetRandomBackGround()
    {
        List<BackGroundsType> backGroundsTypes = new List<BackGroundsType>();
        foreach (var item in backGroundsObject.Keys)
        {
            backGroundsTypes.Add(item);
        }
        // Random.Range with ints excludes its maximum, so four keys give an index from 0 to 3; an
        // empty dictionary leaves nothing to index.
        SetBackGround(backGroundsTypes[Random.Range(0, backGroundsTypes.Count)]);
    }
    public void SetRoof()
    {
        SetBackGround(BackGroundsType.Roof);
    }
    public void SetAnHui()
    {
        SetBackGround(BackGroundsType.AnHui);
    }
    public void SetGemUnderKindom()
    {
        SetBackGround(BackGroundsType.Gem_UnderKindom);
    }
    public void SetSnowBamboo()
    {
        SetBackGround(BackGroundsType.Snow_Bamboo);
    }

    IEnumerator SetUnits()
    {
        // Waiting a moment lets the deferred destruction finish, so the Find for "Centre" reaches
        // the new background's object rather than the old one.
        yield return new WaitForSeconds(0.01f);
        FightingTimer.Instance.e_SpineController.SetUnitsPoint();
        FightingTimer.Instance.p_SpineController.SetUnitsPoint();
        BattleManager.Instance.centre = GameObject.Find("Centre");
        BattleManager.Instance.playerSpot = FightingTimer.Instance.p_SpineController.playerSpot;
        BattleManager.Instance.enemySpot = FightingTimer.Instance.e_SpineController.playerSpot;
        StopCoroutine(SetUnits());
    }
}
