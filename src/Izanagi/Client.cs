/*
 * Declares the network client's connection events and the callback delegates for events, received
 * data, sent data and a generic item dispatcher.
 */
using System.Net.Sockets;
using UnityEngine;
using Ionic.Zlib;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.ServerAPI;

namespace Izanagi
{
	public enum ClientEvent : int {
		ConnectSuccess = 0,
		ConnectFailure = 1,
		Disconnect = 2,
		NetworkError = 3,
	}

	public delegate void internalDispatcher<T>(T item);
	public delegate void OnEvent(EventInfo info);
	public delegate void OnReceive(RecvInfo info);
	public delegate void OnSend(SendInfo info);
}
