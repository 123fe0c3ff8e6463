/*
 * Gathers all rows that share a scenario id, in table order.
 */
using System.Collections.Generic;

using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterScenario :MasterWrapperBase<Scenario, Scenario.Element, int>
	{
		/// <summary>
		/// A scenario can span several rows; an unknown id gives an empty list.
		/// </summary>
		public static List<Scenario.Element> GetScenario(int scenarioId)
		{
			List<Scenario.Element> ret = new List<Scenario.Element> ();

			foreach (var element in instance)
			{
				if(element.scenarioId == scenarioId)
				{
					ret.Add (element);
				}
			}

			return ret;
		}
	}
}
