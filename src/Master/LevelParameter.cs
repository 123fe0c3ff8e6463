#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Parameter table keyed by a string id rather than an int.
    /// </summary>
    public class LevelParameter : Jalsato.Master.MasterBase<LevelParameter.Element>
    {
        [System.Serializable]
        public class Element : Jalsato.Master.IMasterElement<string>
        {
            public string id;
            public int value;
            /// <summary>
            /// String keys are compared exactly, so a difference in case or spacing gives a
            /// different key.
            /// </summary>
            public string GetKey()
            {
                return this.id;
            }
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
