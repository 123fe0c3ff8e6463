/*
 * Reads one key/value string pair from a LitJson object. The private fields carry SerializeField
 * so Unity can serialize them, while the public properties stay read-only outside the class.
 */
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.GameData
{
	[Serializable()]
	public class Debugparam
	{
		[SerializeField]
		private string
			key_;

		[SerializeField]
		private string
			value_;

		public string key
		{
			get{ return this.key_; }
			private set{ this.key_ = value; }
		}

		public string value
		{
			get{ return this.value_; }
			private set{ this.value_ = value; }
		}

		[SerializeField]
		public static Debugparam LoadData( LitJson.JsonData data )
		{
			var debug = new Debugparam();
			debug.Load( data );
			return debug;
		}

		private void Load( LitJson.JsonData data )
		{
			this.key = Utils.TryGetString( data, "key" );
			this.value = Utils.TryGetString( data, "value" );
		}
	}
}
