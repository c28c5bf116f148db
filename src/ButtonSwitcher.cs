/*
 * Activates every object in gameObjects and then destroys its own GameObject, either when its
 * Button is clicked or through TestOn; Start needs a Button on the same object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ButtonSwitcher : MonoBehaviour
{
	public List<GameObject> gameObjects = new List<GameObject>();
	
	private void Start()
	{
		gameObject.GetComponent<Button>().onClick.AddListener(() => {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                gameObjects[i].SetActive(true);
            }
            Destroy(gameObject);
        });
	}

	public void TestOn()
	{
		for (int i = 0; i < gameObjects.Count; i++)
		{
			gameObjects[i].SetActive(true);
		}
		Destroy(gameObject);
	}
}
