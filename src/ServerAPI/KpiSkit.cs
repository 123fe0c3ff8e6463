/*
 * Reports four ints, firstTime, percent, skitId and dialogueType, with an empty Response and no
 * expected errors.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {


    public class KpiSkit :
        CommandBase<KpiSkit.Request, KpiSkit.Response> {

        public KpiSkit() {

        }

        public class Request :
            RequestBase<Request> {

            public int firstTime;
            public int percent;
            public int skitId;
            public int dialogueType;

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
