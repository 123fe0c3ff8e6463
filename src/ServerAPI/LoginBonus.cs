/*
 * Reads login bonus state: a field-less Request, and a Response with one Data entry per track
 * (beginner, week, total and three special slots), each holding an int progress and a message.
 */
namespace Jalsato.Service.Noraneco.ServerAPI {

    using System.Collections.Generic;


    public class LoginBonus :
        CommandBase<LoginBonus.Request, LoginBonus.Response> {

        public LoginBonus() {
            this.expectedErrors = new List<Error> {
Error.LOGIN_BONUS_TIME_NOT_SYNCED
            };
        }

        public class Request :
            RequestBase<Request> {

            public Request() {

            }
        }

        public class Response :
            ResponseBase<Response> {

            public class Data {
                public int progress;
                public string message;
            }

            public class LoginBonus {
                public Data beginner;
                public Data week;
                public Data total;
                public Data special1;
                public Data special2;
                public Data special3;
            }

            /// <summary>
            /// Inside Response, LoginBonus names the nested Response.LoginBonus class, not the
            /// enclosing command class of the same name.
            /// </summary>
            public LoginBonus loginBonus;

            public Response() {

            }
        }
    }
}
