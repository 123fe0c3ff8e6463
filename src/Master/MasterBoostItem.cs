#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Cached wrapper for the boost item table.
    /// </summary>
    public class MasterBoostItem : Jalsato.Master.MasterWrapperBase<BoostItem, BoostItem.Element, int>
    {
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
