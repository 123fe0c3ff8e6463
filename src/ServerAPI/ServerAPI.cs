/*
 * Defines a server command: its endpoint and server, request payload, receive and failure
 * handlers, retry settings, a server error and a hook that can rewrite the pending command queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public interface ICommand
	{
		string endPoint { get; }
		string server { get; }

		bool shouldModifyCommandsInQueue { get; }

		int retryCount { get; set; }
		bool shouldRetry { get; }
		int maxRetry { get; }
		float retryInterval { get; }

		Error error { get; }

		event Action<String, String> onDataMismatch;

		string RequestPayload ();
		void OnReceive (string payload, string request);
		void OnReceiveFailed (string payload, Exception e);

		void ModifyQueue (Queue<ICommand> queue);

		void SetMessageId (int id);
	}

	public interface IConsumeCommand : ICommand
	{
		void UpdateAfter ();
	}

	/// <summary>
	/// Not an ICommand itself; it sends, then raises onReceiveRts with the command and its
	/// RtsClient response.
	/// </summary>
	public interface IRtsCommand
	{
		void Send ();

		event Action<ICommand, RtsClient.RtsResponse> onReceiveRts;
	}
}
