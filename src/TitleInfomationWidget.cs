/*
 * Holds version and user id text references with no logic of its own.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco {
public class TitleInfomationWidget : Widget {
	public UIText version;

	public UIText userId;
}
}
