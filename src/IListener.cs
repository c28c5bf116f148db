/*
 * Declares the callback that a type implements to receive typed events with an optional payload.
 */
using UnityEngine;

    public interface IListener{
		/// <summary>
		/// Because param defaults to null, callers may omit it.
		/// </summary>
		void OnEvent (EVENT_TYPE eventType, Component sender, Object param = null);
	}
