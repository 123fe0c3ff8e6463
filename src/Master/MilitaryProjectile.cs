/*
 * Master row type for projectiles, holding an orbit type and a speed as plain ints, keyed by id
 * through GetKey.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class MilitaryProjectile : MasterBase<MilitaryProjectile.Element> {

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public int orbitType;
            public int speed;

            public int GetKey()
            {
                return id;
            }
        }

    }
}
