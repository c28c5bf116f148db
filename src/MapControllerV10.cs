using UnityEngine;

/// <summary>
/// The map shown between battles (BattleManager.mapController is its object). Each of its three
/// choices hides the map and advances stepIdx; the forest and the inn panels end by posting
/// RANDOM_EVENT_ON, on which BattleManager shows the map again.
/// </summary>
public class MapControllerV10 : MonoBehaviour
{
    //地图上走过的步数，随存档保存、读取
    public int stepIdx = 0;
    // view: the forest adventure panel prefab (AdventureForest with its chatBox, BtnPanel, Image_Calendar...)
    public Object forestPrefab;
    // view: the inn's 15-20 drinking game panel prefab (FiftyTwentyMother with its CanvasGroup, sliders, hands...)
    public Object innPrefab;

    //下一个敌人
    public void NextEnemy()
    {
        Leave();
        BattleManager.Instance.LoadBattle(true);
    }

    //森林奇遇
    public void Forest()
    {
        Leave();
        Instantiate(forestPrefab, GameObject.Find("Canvas").transform, false);
    }

    //客栈 十五二十
    public void Inn()
    {
        Leave();
        Instantiate(innPrefab, GameObject.Find("Canvas").transform, false);
    }

    void Leave()
    {
        stepIdx++;
        gameObject.SetActive(false);
    }
}
