using KNmRnenoBD;
using Xunit;

namespace KNmRnenoBD.Tests
{
    [Collection("AppServer")]
    public class LoginTests
    {
        private readonly AppServerProcess server;

        public LoginTests(AppServerProcess server)
        {
            this.server = server;
        }

        [Fact]
        public void ProgramLogin_AnswersTheUserOrTheMissingUser()
        {
            using (KNmRneno kn = new KNmRneno())
            {
                IKNmRneno rneno = kn;
                rneno.Set_Appserver("localhost", server.Port);
                object dataOut;
                string error;
                Assert.Equal(0, rneno.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, dataOut);
                Assert.Equal("", error);

                Assert.Equal(1, rneno.ProgramLogin(new object[] { "" }, out dataOut, out error));
                Assert.Equal("User is missing", error);
            }
        }
    }
}
