using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Noraneco.Map;

namespace Jalsato.Viewer
{
	/// <summary>
	/// The stage under the viewer's characters: shows one stage prefab from the Stages folder and
	/// steps through the stages, time zones (colour filters), weathers and heat-haze patterns that
	/// battles use (MapEngine.CreateStage).
	/// </summary>
	public class ViewerStage : MonoBehaviour
	{
		public int TimeZoneMax = 3;
		public int WeatherMax = 3;
		public int HeatHazeMax = 3;

		private List<GameObject> stagePrefabs = new List<GameObject>();
		private GameObject playStage = null;
		private ViewerObject controlObject = null;

		private int stageNumber = 0;
		private int timeZone = 0;
		private int weather = 0;
		private int heatHaze = 0;

		public void Init(ViewerObject control)
		{
			controlObject = control;
			stagePrefabs.Clear();
			foreach (var asset in ViewerObject.GetAssets(ViewerObject.AssetCategory.Stage))
			{
				stagePrefabs.Add(asset.Item2);
			}
			ShowStage();
			OverallEffect.SharedInstance().ChangeFilter(timeZone);
			OverallEffect.SharedInstance().SetWeather(weather);
			OverallEffect.SharedInstance().SetHeatHaze(heatHaze);
		}

		public void ChangeStage(bool countUp)
		{
			if (stagePrefabs.Count == 0)
			{
				return;
			}
			stageNumber = Step(stageNumber, stagePrefabs.Count - 1, countUp);
			ShowStage();
		}

		public void ChangeTimes(bool countUp)
		{
			timeZone = Step(timeZone, TimeZoneMax, countUp);
			OverallEffect.SharedInstance().ChangeFilter(timeZone);
		}

		public void ChangeWeather(bool countUp)
		{
			weather = Step(weather, WeatherMax, countUp);
			OverallEffect.SharedInstance().SetWeather(weather);
		}

		public void ChangeHeatHaze(bool countUp)
		{
			heatHaze = Step(heatHaze, HeatHazeMax, countUp);
			OverallEffect.SharedInstance().SetHeatHaze(heatHaze);
		}

		/// <summary>
		/// Wraps in both directions between 0 and max.
		/// </summary>
		private static int Step(int value, int max, bool countUp)
		{
			value += countUp ? 1 : -1;
			if (value > max)
			{
				return 0;
			}
			return (value < 0) ? max : value;
		}

		/// <summary>
		/// Replaces the shown stage, then brings the control character back to its normal look on
		/// the new ground.
		/// </summary>
		private void ShowStage()
		{
			if (playStage != null)
			{
				GameObject.Destroy(playStage);
				playStage = null;
			}
			if (stagePrefabs.Count == 0)
			{
				return;
			}
			playStage = GameObject.Instantiate(stagePrefabs[stageNumber]);
			playStage.name = stagePrefabs[stageNumber].name;
			if (controlObject != null)
			{
				controlObject.ResetState();
			}
		}
	}
}
