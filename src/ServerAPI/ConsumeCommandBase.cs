/*
 * Adds currency snapshots to commands that change the player's hc, sc and gc amounts. The
 * constructor copies the current amounts into both the before and after fields. UpdateAfter
 * refreshes only the after fields, so it must run after the local amounts change and before the
 * payload is built.
 */
using LitJson;

using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco.ServerAPI
{
  public abstract class ConsumeRequestBase<REQ> : RequestBase<REQ>
    where REQ: ConsumeRequestBase<REQ>, new()
  {
    public int hcBefore;
    public int hcAfter;
    public int scBefore;
    public int scAfter;
    public int gcBefore;
    public int gcAfter;
  }

  public abstract class ConsumeCommandBase<REQ, RES> : CommandBase<REQ, RES>, IConsumeCommand
    where REQ: ConsumeRequestBase<REQ>, new()
    where RES: ResponseBase<RES>, new()
  {
    public ConsumeCommandBase() : base()
    {
      var player = GameDataManager.Instance.player;
      request.hcBefore = player.hc.amount;
      request.hcAfter = player.hc.amount;
      request.scBefore = player.sc.amount;
      request.scAfter = player.sc.amount;
      request.gcBefore = player.gc.amount;
      request.gcAfter = player.gc.amount;
    }

    /// <summary>
    /// Example: with hc at 100 at construction and 30 spent locally, UpdateAfter gives hcBefore 100
    /// and hcAfter 70. Without this call, both values stay 100.
    /// </summary>
    public void UpdateAfter()
    {
      var player = GameDataManager.Instance.player;
      request.hcAfter = player.hc.amount;
      request.scAfter = player.sc.amount;
      request.gcAfter = player.gc.amount;
    }
  }
}
