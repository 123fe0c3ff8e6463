/*
 * Holds whether an announcement should be shown: Load sets the flag from the JSON "isShow" field,
 * and Published clears it once the announcement is shown.
 */
using System;
using LitJson;

namespace Jalsato.Service.Noraneco.GameData
{
	[System.Serializable]
	public class Announcement
	{
		#region field

		/// <summary>
		/// Stays false until Load reads an "isShow" value.
		/// </summary>
		private bool shouldShow_ = false;

		#endregion

		#region property

		/// <summary>
		// アナウンスを表示するべきかどうか
		/// </summary>
		public bool shouldShow
		{
			get  { return this.shouldShow_;  }
			private set { this.shouldShow_ = value; }
		}
		#endregion

		#region public method

		public void Published()
		{
			this.shouldShow = false;
		}

		public void Load(JsonData data)
		{
			if (data != null)
			{
				if(data["isShow"] != null)
				{
					this.shouldShow_ = Utils.TryGetBool(data, "isShow");
				}
			}
		}

		#endregion
    }
}
