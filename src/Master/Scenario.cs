/*
 * Master row for one scenario line, holding its text, position, icon name and balloon type. Rows
 * are grouped under scenarioId and keyed by their own id.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class Scenario : MasterBase<Scenario.Element> {

        public enum BalloonType {
            Normal = 0,
        }

        public enum Position {
            /// <summary>
            /// 左
            /// </summary>
            Left = 1,
            /// <summary>
            /// 右
            /// </summary>
            Right = 2,
        }

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public int scenarioId;
            public string text;
            ///
            ///Scenario.Position
            ///<summary>
            ///1:左
            ///</summary>
            ///<summary>
            ///2:右
            ///</summary>
            public int position;
            public string icon;
            /// <summary>
            /// Stored as an int. The BalloonType enum names only 0, as Normal, so any other value
            /// has no named meaning here.
            /// </summary>
            public int balloonType;

            public int GetKey()
            {
                return id;
            }
        }

    }
}
