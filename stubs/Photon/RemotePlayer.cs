// Stands in for the other player of a Photon room: the calls a test uses to act as that player.
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
	public static class RemotePlayer
	{
		// RPCs the local player sent to others: method name and arguments.
		public static List<KeyValuePair<string, object[]>> Outbox = new List<KeyValuePair<string, object[]>>();
		static PhotonPlayer player;

		public static void Arrive(string name)
		{
			player = new PhotonPlayer(2, name);
			PhotonNetwork.room.players.Add(player);
			PhotonNetwork.Send("OnPhotonPlayerConnected", player);
		}

		public static void Leave()
		{
			PhotonNetwork.room.players.Remove(player);
			PhotonNetwork.Send("OnPhotonPlayerDisconnected", player);
		}

		public static void SendRPC(string method, params object[] args)
		{
			foreach (PhotonView view in Object.FindObjectsOfType<PhotonView>())
			{
				if (view.viewID == 1)
					view.Receive(method, args);
			}
		}

		public static void Reset()
		{
			Outbox.Clear();
			player = null;
			PhotonNetwork.Reset();
		}
	}
}
