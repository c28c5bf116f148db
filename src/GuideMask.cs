using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lives until either GUIDE_STEP_DONE or GUIDE_OVER arrives, at which point OnEvent destroys it;
/// Start builds the overlay, the info panel and the skip button under the object named Canvas.
/// </summary>
public class GuideMask : MonoBehaviour, IListener
{
	private RectTransform rectTransform;
	public Object maskButtonPrefab;
	public Object infoTextPrefab;
	public Object infoTextPicPrefab;
	public Object skipBtnPrefab;
	public string info = "";
	public Sprite picture;
	public GuideInfoSpot infoSpot = GuideInfoSpot.centre;
	public GuideInfoType infoType = GuideInfoType.text;
	public bool isClickInside;

	private void Start()
	{
		rectTransform = gameObject.GetComponent<RectTransform>();
		EventManager.Instance.AddListener(EVENT_TYPE.GUIDE_STEP_DONE, this);
		EventManager.Instance.AddListener(EVENT_TYPE.GUIDE_OVER, this);
		
		// When the parent is a Button and isClickInside is set, only a tap on that element
		// advances; otherwise a full-screen button catches taps anywhere. The button outlives
		// this mask, so its listener posts only while the mask is alive.
		if (transform.parent.GetComponent<Button>() && isClickInside)
		{
			transform.parent.GetComponent<Button>().onClick.AddListener(delegate
			{
				if (this != null)
					EventManager.Instance.PostNotification(EVENT_TYPE.GUIDE_STEP_DONE, this);
			});
			SetMask();
		}
		else
		{
			SetMask();
			// Zeroing both offsets makes the new button match its anchor rectangle inside the
			// Canvas.
			var maskButton = Instantiate(maskButtonPrefab, GameObject.Find("Canvas").transform, false) as GameObject;
			maskButton.GetComponent<Button>().onClick.AddListener( delegate
			{
				EventManager.Instance.PostNotification(EVENT_TYPE.GUIDE_STEP_DONE, this);
			});
			maskButton.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
			maskButton.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
		}

		SetInfo();
		var skipButton = Instantiate(skipBtnPrefab, GameObject.Find("Canvas").transform, false) as GameObject;
		skipButton.GetComponent<Button>().onClick.AddListener(delegate
		{
			// The skip button removes the object named GuideManager and then posts GUIDE_OVER, so
			// every mask registered for that event destroys itself.
			Destroy(GameObject.Find("GuideManager"));
			EventManager.Instance.PostNotification(EVENT_TYPE.GUIDE_OVER, this);
		});
	}

	public void SetMask()
	{
		// Offsets are zeroed while the mask is still under its original parent, so it first takes
		// on the rectangle that parent defines.
		rectTransform.offsetMax = new Vector2(0, 0);
		rectTransform.offsetMin = new Vector2(0, 0);
		// worldPositionStays is true, so after moving under the Canvas the mask keeps covering the
		// same screen area as the former parent.
		transform.SetParent(GameObject.Find("Canvas").transform, true);
		// Keeps the anchored x and y from the reparenting and only resets z to 0.
		rectTransform.anchoredPosition3D = new Vector3(rectTransform.anchoredPosition.x,rectTransform.anchoredPosition.y,0);
	}

	public void SetInfo()
	{
		switch (infoType)
		{
			case GuideInfoType.text : 
				// Text and text-plus-picture panels differ only in their prefab and whether a
				// sprite is set; both are placed at the vertical offset from GetInfoSpot.
				var textInfo = Instantiate(infoTextPrefab, GameObject.Find("Canvas").transform, false) as GameObject;
				textInfo.GetComponent<Text>().text = info;
				textInfo.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, GetInfoSpot(), 0);
				break;
			case GuideInfoType.text_picture:
				var textPicInfo = Instantiate(infoTextPicPrefab, GameObject.Find("Canvas").transform, false) as GameObject;
				textPicInfo.GetComponent<Image>().sprite = picture;
				textPicInfo.GetComponentInChildren<Text>().text = info;
				textPicInfo.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, GetInfoSpot(), 0);
				break;
		}
	}
	
	public float GetInfoSpot()
	{
		// For example, up gives y = 650 and bottom gives y = -650; any other value falls back to
		// 0, like centre.
		switch (infoSpot)
		{
			case GuideInfoSpot.up:
				return 650;
			case GuideInfoSpot.centre:
				return 0;
			case GuideInfoSpot.bottom:
				return -650;
			default:
				return 0;
		}
	}

	public void OnEvent(EVENT_TYPE eventType, Component sender, Object param = null)
	{
		switch (eventType)
		{
			case EVENT_TYPE.GUIDE_STEP_DONE :
				Destroy(gameObject);
				break;
			case EVENT_TYPE.GUIDE_OVER:
				Destroy(gameObject);
				break;
		}
	}
}
