#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Cached wrapper for the AI table; lookups come from the base class.
    /// </summary>
    public class MasterAI : Jalsato.Master.MasterWrapperBase<AI, AI.Element, int>
    {
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
