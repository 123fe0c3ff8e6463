/*
 * Defines the row type for a hit table. Each row carries a motion id, a number, a control effect
 * and a hit-stop value, and is keyed by its integer id through GetKey so MasterBase can look it
 * up.
 */
#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class Hit : Jalsato.Master.MasterBase<Hit.Element>
    {
        [System.Serializable]
        public class Element : Jalsato.Master.IMasterElement<int>
        {
            public int id;
            public int motionId;
            public int no;
            public int controlEffect;
            public int hitStop;
            public int GetKey()
            {
                return this.id;
            }
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
