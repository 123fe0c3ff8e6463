#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Cached wrapper for attack motions, keyed by an int.
    /// </summary>
    public class MasterAttackMotion : Jalsato.Master.MasterWrapperBase<AttackMotion, AttackMotion.Element, int>
    {
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
