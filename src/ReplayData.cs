/*
 * Queues battle events loaded from JSON and, on each Update, applies to the battle engine the
 * events at the head whose frame matches.
 */
using System.Collections.Generic;
using LitJson;

namespace Jalsato.Service.Noraneco
{
    public class ReplayData
    {
        private BattleEngine battleEngine;

        private Queue<BattleEvent.EventBase> eventQueue;

        public ReplayData(BattleEngine battleEngine, JsonData data)
        {
            this.battleEngine = battleEngine;

            this.eventQueue = new Queue<BattleEvent.EventBase>();
            BattleEvent.Load(ref this.eventQueue, data);
        }

        public void Update(int frame)
        {
            // Stops at the first non-matching frame, so events must be queued in frame order.
            while (this.eventQueue.Count > 0 && this.eventQueue.Peek().frame == frame)
            {
                var evt = this.eventQueue.Dequeue();

                evt.DoIt(this.battleEngine);
            }
        }
    }
}
