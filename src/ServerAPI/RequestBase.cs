/*
 * Holds the fields that every request sends, filled in each time a request object is built.
 */
using System.Security.Cryptography;
using Jalsato.Service.Noraneco.Master;
using LitJson;
using UnityEngine;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	/// <summary>
	/// The self-referencing constraint lets each derived Request name itself as REQ and requires it
	/// to have a parameterless constructor.
	/// </summary>
	public abstract class RequestBase<REQ> where REQ : RequestBase<REQ>, new()
	{
		public int msgId;
		public int retryCount;
		public string appVersion;
		public string masterHash;
		public int eventTime;

		/// <summary>
		/// Captures the fixed app version string, the current master hash and the server clock at
		/// construction, so a request built early keeps that earlier eventTime.
		/// </summary>
		public RequestBase()
		{
			appVersion = "1.0.27354";
			masterHash = MasterManager.hash;
			eventTime = ServerTime.now;
		}

	}
}
