/*
 * Declares the character dialogue master. For each character id it holds a name and one text per
 * battle situation, such as pinch, death, defeating a boss or stage start. Some situations have
 * main, sub and solo variants. Rows are keyed by id.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class CharacterDialogue : MasterBase<CharacterDialogue.Element>
    {
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** 名前 */
            public String name;
            /** 登場人数main 3 */
            public String pinchMain;
            /** 登場人数sub 3 */
            public String pinchSub;
            /** 登場人数solo 1 */
            public String pinchSolo;
            /** 死亡時 1 */
            public String dead;
            /** 倒された時 1 */
            public String killing;
            /** リーダー側がボスを倒した時main 1 */
            public String killingSubBossMain;
            /** リーダー側がボスを倒した時sub 1 */
            public String killingSubBossSub;
            /** リーダー側がボスを倒した時solo 1 */
            public String killingSubBossSolo;
            /** ステージ最初 1 */
            public String searching;
            /** ピンチに陥ったときのキャラの近さ 1 */
            public String hurry;
            
            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
