/*
 * Keeps one global observer hub that maps each EVENT_TYPE to the IListener objects registered for
 * it. AddListener appends to a type's list, PostNotification calls OnEvent on each listener in
 * registration order while skipping destroyed ones, and RemoveEvent drops a whole type. The first
 * instance to wake becomes Instance and survives scene loads, and each level load prunes destroyed
 * listeners and empty lists.
 */
using System.Collections.Generic;
using UnityEngine;

// 全局通信中心 子主题

// 观察者
public class EventManager : MonoBehaviour
{
	// 列表或许会有问题所以这时候用字典
	private Dictionary<EVENT_TYPE, List<IListener>> listenersDic =
		new Dictionary<EVENT_TYPE, List<IListener>>();



	//另一种获取方式，在代码中调用static方法，而不是作为实例
	private static EventManager instance;

	public static EventManager Instance
	{
		get
		{
			return instance;
		}

		// Assignments are ignored; only Awake sets the backing field.
		set
		{
			// 不可以为空值，什么都不做吧
		}
	}

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			// A later duplicate destroys only this component, not its GameObject, so the first
			// instance stays registered.
			DestroyImmediate(this);
		}


	}
	// ========================================添加========================================
	//添加监听器 没监听过就添加 监听过可以只添加监听器
	public void AddListener(EVENT_TYPE eventType, IListener listener)
	{


		List<IListener> listeners = null;

		// There is no duplicate check: registering the same listener twice makes it receive each
		// event twice.
		if (listenersDic.TryGetValue(eventType, out listeners))
		{

			listeners.Add(listener);
		}
		else
		{

			listeners = new List<IListener>();

			listeners.Add(listener);

			listenersDic.Add(eventType, listeners);
		}
	}


	// ========================================广播========================================
	public void PostNotification(EVENT_TYPE eventType, Component sender,
	   Object param = null)
	{
		List<IListener> listeners = null;

		// Posting a type that has no listeners does nothing.
		if (!listenersDic.TryGetValue(eventType, out listeners))
		{
			return;
		}

		for (int i = 0; i < listeners.Count; ++i)
		{

			//判断监听者是否为空 这是Unity自己的一个特性
			if (!listeners[i].Equals(null))
			{
				listeners[i].OnEvent(eventType, sender, param);
			}
		}
	}


	// ========================================移除========================================
	//把链表直接给移除掉
	public void RemoveEvent(EVENT_TYPE eventType)
	{
		listenersDic.Remove(eventType);
	}
	// ========================================移除冗余函数========================================
	public void RemoveRendundancies()
	{
		//创建新的字典存放这些“案底”
		Dictionary<EVENT_TYPE, List<IListener>> newListenersDic = new Dictionary<EVENT_TYPE, List<IListener>>();

		//对每一个广播
		foreach (KeyValuePair<EVENT_TYPE, List<IListener>> item in listenersDic)
		{

			//对每一项事件进行倒序逐一对比是否为空，如果为空移除逐渐变小，正序循环只能移除值
			for (int i = item.Value.Count - 1; i >= 0; i--)
			{
				if (item.Value[i].Equals(null))
				{
					item.Value.RemoveAt(i);
				}
			}

			// Types left with no listeners are dropped from the rebuilt dictionary.
			if (item.Value.Count > 0)
			{
				newListenersDic.Add(item.Key, item.Value);
			}
		}

		listenersDic = newListenersDic;

	}


	// ========================================场景时移除冗余========================================
	//这个函数在据说在Unity2017以后会被废弃
	private void OnLevelWasLoaded()
	{
		RemoveRendundancies();
	}
}
