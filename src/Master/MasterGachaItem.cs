#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Cached wrapper for gacha items.
    /// </summary>
    public class MasterGachaItem : Jalsato.Master.MasterWrapperBase<GachaItem, GachaItem.Element, int>
    {
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
