/*
 * Checks KNmRneno against AppServerService running as a separate process, comparing results with
 * what the server builds from each call's inputs or finding its printed lines with Printed. Each
 * test makes and disposes its own KNmRneno through Connect or LoggedIn. Tests that need the server
 * to vanish start a private AppServerProcess, while the reconnect test restarts the shared one,
 * which keeps its port.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmRnenoBD;
using Midas;
using Xunit;

namespace KNmRnenoBD.Tests
{
    [Collection("AppServer")]
    public class KNmRnenoTests
    {
        /// <summary>
        /// Supplied by xUnit from the AppServer collection fixture, so every test here talks to the
        /// same server process.
        /// </summary>
        private readonly AppServerProcess server;

        public KNmRnenoTests(AppServerProcess server)
        {
            this.server = server;
        }

        private KNmRneno Connect(string port)
        {
            KNmRneno kn = new KNmRneno();
            kn.Set_Appserver("localhost", port);
            return kn;
        }

        /// <summary>
        /// The server keeps the user per session and faults every call except ProgramLogin until
        /// one is set, so tests of the other calls begin here.
        /// </summary>
        private KNmRneno LoggedIn()
        {
            KNmRneno kn = Connect(server.Port);
            object dataOut;
            string error;
            Assert.Equal(0, ((IKNmRneno)kn).ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            return kn;
        }

        private static CommunicationState State(KNmRneno kn)
        {
            return ((ICommunicationObject)typeof(KNmRneno).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kn)).State;
        }

        [Fact]
        public void ProgramLogin_AnswersTheUserOrTheMissingUser()
        {
            using (KNmRneno kn = Connect(server.Port))
            {
                IKNmRneno rneno = kn;
                object dataOut;
                string error;
                Assert.Equal(0, rneno.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, dataOut);
                Assert.Equal("", error);

                // An empty name makes the server answer 1 with its error text and no user.
                Assert.Equal(1, rneno.ProgramLogin(new object[] { "" }, out dataOut, out error));
                Assert.Equal("User is missing", error);
            }
        }

        [Fact]
        public void ProgramLogin_ServerGone_ReturnsZeroWithTheExceptionText()
        {
            using (AppServerProcess gone = new AppServerProcess())
            {
                IKNmRneno rneno = Connect(gone.Port);
                object dataOut;
                string error;
                // After the server is killed, the test expects 0, a dataOut of 0 and some error
                // text rather than an exception.
                Assert.Equal(0, rneno.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
                gone.Kill();
                Assert.Equal(0, rneno.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
                Assert.Equal(0, dataOut);
                Assert.False(string.IsNullOrEmpty(error));
            }
        }

        [Fact]
        public void AS_GetRecords_WrapsParamsAndGivesBackAnEmptyString()
        {
            using (KNmRneno kn = LoggedIn())
            {
                IAppServer app = kn;
                int recsOut;
                object ownerData = null;
                object parameters = DBNull.Value;
                // The server joins provider, command text and parameters with "|", so the trailing
                // "|" means one parameter with empty text; though the server answers Params with
                // an array holding the count, each case expects "" back.
                Assert.Equal("Clientes|sel|", app.AS_GetRecords("Clientes", 7, out recsOut, 0, "sel", ref parameters, ref ownerData));
                Assert.Equal(7, recsOut);
                Assert.Equal("", parameters);

                parameters = 5;
                // Text prints "null" for a null value, so the empty middle field expects a null
                // command to arrive as an empty string, and 5 as a single parameter.
                Assert.Equal("Clientes||5", app.AS_GetRecords("Clientes", 1, out recsOut, 0, null, ref parameters, ref ownerData));
                Assert.Equal("", parameters);

                parameters = new object[] { "a", 2 };
                Assert.Equal("Clientes|sel|a|2", app.AS_GetRecords("Clientes", 1, out recsOut, 0, "sel", ref parameters, ref ownerData));
                Assert.Equal("", parameters);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_NullAnswerBecomesDBNull()
        {
            using (KNmRneno kn = LoggedIn())
            {
                int errorCount;
                object ownerData = null;
                // The server returns null for this call, so the assertion expects KNmRneno to turn
                // it into DBNull.Value.
                Assert.Equal(DBNull.Value, ((IAppServer)kn).AS_ApplyUpdates("Pedidos", "delta", 10, out errorCount, ref ownerData));
                Assert.Equal(0, errorCount);
            }
        }

        [Fact]
        public void OtherProviderCalls_AnswerAsTheServerBuiltThem()
        {
            using (KNmRneno kn = LoggedIn())
            {
                IAppServer app = kn;
                object ownerData = null;
                Assert.Equal("Clientes,Pedidos", app.AS_GetProviderNames());
                Assert.Equal("Pedidos", app.AS_GetParams("Pedidos", ref ownerData));
                Assert.Equal(1, app.AS_DataRequest("Clientes", DBNull.Value));
                Assert.True(server.Printed("AS_DataRequest Clientes {}"));
                Assert.Equal(3, app.AS_DataRequest("Clientes", new object[] { 1, 2, 3 }));
                Assert.Equal("fila", app.AS_RowRequest("Clientes", "fila", 1, ref ownerData));
                object parameters = "p";
                // The server writes the command text into Params, so "upd" comes back through the
                // ref argument.
                app.AS_Execute("Clientes", "upd", ref parameters, ref ownerData);
                Assert.Equal("upd", parameters);
            }
        }

        [Fact]
        public void GenericAndSqlCalls_AnswerAsTheServerBuiltThem()
        {
            using (KNmRneno kn = LoggedIn())
            {
                IKNmRneno rneno = kn;
                object dataOut;
                string error;
                // The server echoes pDataIN, so {""} shows DBNull.Value expected to travel as a
                // one-element array holding an empty string.
                Assert.Equal(1, rneno.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, dataOut);
                Assert.Equal(2, rneno.EjecutarSQL(new object[] { "select", 1 }, out dataOut, out error));
                Assert.Equal(new object[] { "select", 1 }, dataOut);
                Assert.Equal("", error);
                Assert.Equal(3, rneno.GenerarRMT(new object[] { 1, 2, 3 }));
                rneno.BuscarPathProgramaArreglo(new object[] { "prog" }, "x", "A", "ana", out dataOut);
                Assert.Equal(new object[] { "prog" }, dataOut);
                Assert.InRange(rneno.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidasAndAsignaEmpresa_ReachTheServer()
        {
            using (KNmRneno kn = LoggedIn())
            {
                IKNmRneno rneno = kn;
                rneno.ActualizarSalidas("PRG7");
                rneno.AsignaEmpresa(new object[] { "EMP9" });
                // These calls return nothing, so only the server's printed lines show that they
                // arrived; Text writes an array in braces.
                Assert.True(server.Printed("ActualizarSalidas PRG7"));
                Assert.True(server.Printed("AsignaEmpresa {EMP9}"));
            }
        }

        [Fact]
        public void Faults_BecomeCOMExceptionsWithTheServerText()
        {
            using (KNmRneno kn = LoggedIn())
            {
                object ownerData = null;
                // A FaultException thrown by the server is expected to surface as a COMException
                // whose message holds the fault text.
                Assert.Contains("Unknown provider Nadie", Assert.Throws<COMException>(() => ((IAppServer)kn).AS_GetParams("Nadie", ref ownerData)).Message);
            }
            // A fresh connection has no login on its session, so the server faults with login
            // required.
            using (KNmRneno kn = Connect(server.Port))
            {
                object dataOut;
                string error;
                Assert.Contains("login required", Assert.Throws<COMException>(() => ((IKNmRneno)kn).EjecutarSQL(new object[] { "select" }, out dataOut, out error)).Message);
            }
        }

        [Fact]
        public void Reconnect_RetryingCallsReplayTheLogin_OthersReportInactivity()
        {
            using (KNmRneno kn = LoggedIn())
            {
                IKNmRneno rneno = kn;
                object dataOut;
                string error;
                server.Kill();
                server.Start();
                // Both results are the echoed array length 1, which the restarted server gives
                // only after a login, so these calls are expected to replay the earlier login.
                Assert.Equal(1, rneno.EjecutarSQL(new object[] { "select" }, out dataOut, out error));
                Assert.Equal(1, rneno.Generic(new object[] { "g" }, out dataOut));

                server.Kill();
                server.Start();
                // After a second restart the expected message starts with an exception type name
                // beginning "System." and holds the inactivity text.
                string message = Assert.Throws<COMException>(() => rneno.Generic(new object[] { "g" }, out dataOut)).Message;
                Assert.StartsWith("System.", message);
                Assert.Contains("El tiempo de inactividad ha sido superado", message);
            }
        }

        [Fact]
        public void Dispose_ReleasesOpenAndFaultedChannels()
        {
            KNmRneno open = LoggedIn();
            open.Dispose();
            Assert.Equal(CommunicationState.Closed, State(open));

            using (AppServerProcess gone = new AppServerProcess())
            {
                KNmRneno faulted = Connect(gone.Port);
                object dataOut;
                string error;
                ((IKNmRneno)faulted).ProgramLogin(new object[] { "ana" }, out dataOut, out error);
                gone.Kill();
                // This call, made after the server is killed, is expected to fault the channel;
                // WCF lets a faulted channel only be aborted, which also ends in Closed.
                Assert.Throws<COMException>(() => ((IKNmRneno)faulted).Generic(new object[] { "g" }, out dataOut));
                faulted.Dispose();
                Assert.Equal(CommunicationState.Closed, State(faulted));
            }
        }
    }
}
