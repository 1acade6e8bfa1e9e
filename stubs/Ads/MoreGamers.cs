// Stands in for the MoreGamers cross-promotion SDK: a banner request serves nothing.
using System;
using MG.Enums;
using MG.Events;
using UnityEngine;

namespace MG.Enums
{
	public enum Platform { GooglePlay, AppleAppStore, Amazon, WP8, WindowsDesktop }

	public enum BannerSize { STANDARD, L }
}

namespace MG.Events
{
	public class EventBannerArgs : EventArgs
	{
		public string ClickURL;
		public Texture2D Image;
	}
}

namespace MG.Utils
{
	public static class Singleton<T> where T : MonoBehaviour
	{
		// Finds the one in the scene or makes it.
		public static T Instance
		{
			get
			{
				T instance = UnityEngine.Object.FindObjectOfType<T>();
				if (instance)
					return instance;
				return new GameObject(typeof(T).Name).AddComponent<T>();
			}
		}
	}
}

namespace MG
{
	public class MoreGamers : MonoBehaviour
	{
		private string m_moreGamersGameID;
		private Platform m_store;
		private static bool instanceCreated;

		public static event EventHandler<EventBannerArgs> OnBannerReceived;

		void Awake()
		{
			instanceCreated = true;
		}

		public void banner(BannerSize size)
		{
			Debug.Log("MoreGamers: no " + size + " banner for game " + m_moreGamersGameID + " on " + m_store);
		}
	}
}
