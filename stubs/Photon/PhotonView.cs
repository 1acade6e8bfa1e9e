// Stands in for Photon PUN's PhotonView and RPCs: calls to all run this object's [PunRPC] methods, what goes to others is recorded.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All, Others, AllBuffered, OthersBuffered }

public enum ViewSynchronization { Unreliable }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class PhotonStream
{
}

public class PhotonMessageInfo
{
}

public class PhotonView : MonoBehaviour
{
	public int viewID;
	public ViewSynchronization synchronization;

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		// Nothing is buffered for players who join later, as Photon does for the Buffered targets;
		// each call is only recorded here.
		Photon.RemotePlayer.Outbox.Add(new KeyValuePair<string, object[]>(methodName, parameters));
		if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered)
			Receive(methodName, parameters);
	}

	internal void Receive(string methodName, object[] parameters)
	{
		foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
		{
			foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (method.Name == methodName && method.IsDefined(typeof(PunRPC), true))
					PhotonNetwork.Invoke(behaviour, method, parameters);
			}
		}
	}
}
