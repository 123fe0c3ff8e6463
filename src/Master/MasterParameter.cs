/*
 * Reads typed values from the string-keyed parameter table, with a fallback value chosen by the
 * caller.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterParameter : MasterWrapperBase<Parameter, Parameter.Element, string>
	{
		public static T GetValue<T>(string id, T defaultValue = default(T))
		{
			Parameter.Element element = Get(id);
			if (element == null)
			{
				Debug.LogWarning("MasterParameter not found: id={0}", id);
				// A missing id logs a warning, not an error, and returns defaultValue.
				return defaultValue;
			}
			return element.GetValue<T>();
		}
	}
}
