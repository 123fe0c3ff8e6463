/*
 * Declares the game event master: each id carries a text and a maximum number of additions, with
 * no logic beyond GetKey.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class GameEvent : MasterBase<GameEvent, GameEvent.Element, int>
    {
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** テキスト */
            public String text;
            /** 追加可能回数 */
            public Int32 additionalNumMax;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
