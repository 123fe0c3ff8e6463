/*
 * Holds the fields every response shares: an Error code, a message, meta data and the json text.
 * success and UnderMaintenance read only error. Meta exposes snake_case properties that read and
 * write the same storage as its camelCase fields.
 */
using Jalsato.Service.Noraneco.Master;
using LitJson;
using UnityEngine;

namespace Jalsato.Service.Noraneco.ServerAPI
{
	public abstract class ResponseBase<RES> where RES : ResponseBase<RES>, new()
	{
		public Error error;
		public string message;
		public Meta meta;
		public string json;

		/// <summary>
		/// This is true only for Error.NONE, so any other code counts as a failure, whether it is
		/// listed as expected or not.
		/// </summary>
		public bool success { get { return error == Error.NONE; } }
		public bool UnderMaintenance { get { return error == Error.UNDER_MAINTENANCE; } }

		public class MasterInfo
		{
			public int master_category;
			public string version;
		}
		public class Meta
		{
			/// <summary>
			/// This is a snake_case wrapper over iosInspection; setting either name changes the
			/// same value.
			/// </summary>
			public bool ios_inspection
			{
				get
				{
					return iosInspection;
				}
				set
				{
					iosInspection = value;
				}
			}

			/// <summary>
			/// A snake_case wrapper that reads and writes httpPayloadType directly.
			/// </summary>
			public int http_payload_type
			{
				get
				{
					return httpPayloadType;
				}
				set
				{
					httpPayloadType = value;
				}
			}

			/// <summary>
			/// This is the nested MasterInfo type, not the Master.MasterInfo type used by
			/// masterInfo below.
			/// </summary>
			public MasterInfo[] master;

			public bool iosInspection;

			public int httpPayloadType;

			/// <summary>
			/// A snake_case wrapper over masterInfo; setting either name changes the same value.
			/// </summary>
			public Master.MasterInfo master_info
			{
				get
				{
					return masterInfo;
				}
				set
				{
					masterInfo = value;
				}
			}

			public Master.MasterInfo masterInfo;
		}
	}
}
