/*
 * Pairs a field-less Request with a field-less Response and lists no expected errors, so anything
 * returned comes through the base types.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {


    public class HomeGet :
        CommandBase<HomeGet.Request, HomeGet.Response> {

        public HomeGet() {

        }

        public class Request :
            RequestBase<Request> {

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            public Response() {

            }
        }
    }
}
