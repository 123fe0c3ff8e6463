/*
 * Command that fetches friend, request and approval counts plus a helper bonus. It lists no
 * expected errors, so any failure is retried and then thrown.
 */
namespace Jalsato.Service.Noraneco.ServerAPI
{
  public class FriendCount :
    CommandBase<FriendCount.Request, FriendCount.Response>
  {
    public FriendCount()
    {

    }

    public class Request : RequestBase<Request>
    {
    }

    public class Response : ResponseBase<Response>
    {
      public class Count
      {
        public int friends;
        public int requests;
        public int approvals;
        public int helperHcBonus;
      }
      public Count count;
    }
  }
}
