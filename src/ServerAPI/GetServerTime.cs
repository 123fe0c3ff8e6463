/*
 * Fetches the server time: a field-less Request, with serverTime returned as a 32-bit int and no
 * expected errors listed.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {


    public class GetServerTime :
        CommandBase<GetServerTime.Request, GetServerTime.Response> {

        public GetServerTime() {

        }

        public class Request :
            RequestBase<Request> {

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            public int serverTime;

            public Response() {

            }
        }
    }
}
