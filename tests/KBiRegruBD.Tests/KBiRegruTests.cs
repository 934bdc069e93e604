/*
 * Each test runs KBiRegru over net.tcp against an AppServer hosted in the test process. xUnit
 * builds a new class instance for every test, so the constructor opens a fresh host and Dispose
 * aborts it. Connect points a client at that host and logs it in. RestartServer drops every server
 * session, which lets later tests check how the client reacts when its session is lost: the
 * inactivity message, logging in again, and which calls are retried. The static stores in
 * AppServer (Salidas, Records, Params) live for the whole process, so data written before a
 * restart can still be read after it, and tests can see each other's entries.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBiRegruBD;
using StandIn;
using Xunit;

namespace KBiRegruBD.Tests
{
    public class KBiRegruTests : IDisposable
    {
        readonly int port;
        ServiceHost host;

        public KBiRegruTests()
        {
            // Port 0 makes the OS pick a free loopback port. The listener is stopped right away so
            // that AppServer.Start can bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Start(port);
        }

        public void Dispose()
        {
            // Abort closes the host at once instead of waiting for open client sessions to end, as
            // Close would.
            host.Abort();
        }

        /// <summary>
        /// The login result is ignored. With an empty password the server refuses with code 1, and
        /// the client is left connected but not logged in, which
        /// RefusedLoginAfterRestartRaisesTheServersText relies on.
        /// </summary>
        KBiRegru Connect(string password = "secret")
        {
            KBiRegru kbi = new KBiRegru();
            kbi.Set_Appserver("localhost", port.ToString());
            object dataOut;
            string error;
            kbi.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
            return kbi;
        }

        void RestartServer()
        {
            // The new host starts with no sessions, so every existing client channel loses its
            // logged-in user. The static Records and Params dictionaries keep their contents.
            host.Abort();
            host = AppServer.Start(port);
        }

        [Fact]
        public void ConnectAndLogIn()
        {
            KBiRegru kbi = new KBiRegru();
            kbi.Set_Appserver("localhost", port.ToString());
            object dataOut;
            string error;
            Assert.Equal(0, kbi.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
            Assert.Equal("", error);
            // The stub's login output is { user, DateTime.Now }, so element 0 is the name that was
            // sent.
            Assert.Equal("ana", ((object[])dataOut)[0]);
        }

        [Fact]
        public void SystemCalls()
        {
            KBiRegru kbi = Connect();
            // Duration makes the difference positive. Client and server share one clock, so one
            // minute leaves ample room.
            Assert.True((DateTime.Now - kbi.BuscarFechaServidor()).Duration() < TimeSpan.FromMinutes(1));

            kbi.ActualizarSalidas("PRG01");
            // Salidas is static and shared by all tests, so this checks that the entry is present
            // rather than comparing the whole list.
            Assert.Contains("ana PRG01", AppServer.Salidas);

            object paths;
            kbi.BuscarPathProgramaArreglo(new object[] { "A", "B" }, "-x", "U", "ana", out paths);
            // The stub builds "code params user" for each code. The user type "U" does not appear
            // in the result.
            Assert.Equal(new object[] { "A -x ana", "B -x ana" }, (object[])paths);

            Assert.Equal(3, kbi.GenerarRMT(new object[] { 1, 2, 3 }));

            kbi.AsignaEmpresa(new object[] { "EMP1" });
            object rows;
            string error;
            Assert.Equal(0, kbi.EjecutarSQL(new object[] { "select 1" }, out rows, out error));
            // The company set by AsignaEmpresa is kept on the session and returned ahead of the
            // statement.
            Assert.Equal(new object[] { "EMP1", "select 1" }, (object[])rows);

            object echo;
            Assert.Equal(2, kbi.Generic(new object[] { "a", 5 }, out echo));
            Assert.Equal(new object[] { "a", 5 }, (object[])echo);
        }

        [Fact]
        public void DataCallsThroughIAppServer()
        {
            // The client is used through Midas.IAppServer, whose AS_GetRecords takes Params as ref
            // object, not ref object[].
            Midas.IAppServer app = Connect();
            int count;
            object owner = null, prms = new object[] { "p" };
            app.AS_ApplyUpdates("clients", "1;Ana", 0, out count, ref owner);
            Assert.Equal("1;Ana", app.AS_GetRecords("clients", -1, out count, 0, "select", ref prms, ref owner));
            Assert.Equal(1, count);
            // After the call, prms is expected to hold an empty string rather than the array that
            // was passed in.
            Assert.Equal("", prms);
            // Other tests also add providers to the static store, so this only checks that the
            // name is present.
            Assert.Contains("clients", ((string)app.AS_GetProviderNames()).Split(','));

            object execParams = "42";
            app.AS_Execute("orders", "delete", ref execParams, ref owner);
            Assert.Equal("42", app.AS_GetParams("orders", ref owner));

            Assert.Equal("row", app.AS_RowRequest("orders", "row", 0, ref owner));
            Assert.Equal("a,b", app.AS_DataRequest("orders", new object[] { "a", "b" }));
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KBiRegru kbi = Connect();
            kbi.Dispose();
            // After Dispose the channel is closed, and the next call is expected to fail as a
            // COMException.
            Assert.Throws<COMException>(() => kbi.BuscarFechaServidor());
        }

        [Fact]
        public void ErrorsReachTheHostAsComException()
        {
            // Calling before Set_Appserver must also surface as a COMException.
            Assert.Throws<COMException>(() => new KBiRegru().BuscarFechaServidor());

            KBiRegru kbi = new KBiRegru();
            kbi.Set_Appserver("localhost", port.ToString());
            // The server's FaultException text is expected to appear inside the COMException
            // message.
            Assert.Contains("Not logged in", Assert.Throws<COMException>(() => kbi.GenerarRMT(new object[0])).Message);

            object dataOut;
            string error;
            // A refused login is not thrown. It comes back as code 1 with the reason in error.
            Assert.Equal(1, kbi.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("User and password are required", error);
        }

        [Fact]
        public void ArgumentsAreTurnedIntoWhatTheServiceExpects()
        {
            KBiRegru kbi = Connect();
            int count;
            object owner = null, prms = DBNull.Value;
            // The stub returns null here, and the host is expected to receive DBNull.Value
            // instead.
            Assert.Equal(DBNull.Value, kbi.AS_ApplyUpdates("conv", "x", 0, out count, ref owner));
            Assert.Equal("x", kbi.AS_GetRecords("conv", -1, out count, 0, null, ref prms, ref owner));

            object echo;
            // DBNull.Value is expected to reach the service as a one-element array { "" }, so
            // Generic echoes it with a count of 1.
            Assert.Equal(1, kbi.Generic(DBNull.Value, out echo));
            Assert.Equal(new object[] { "" }, (object[])echo);
            Assert.Equal("", kbi.AS_DataRequest("conv", DBNull.Value));
        }

        [Fact]
        public void TimeoutAfterRestartGivesTheInactivityMessage()
        {
            KBiRegru kbi = Connect();
            RestartServer();
            // The first call after the session is lost is expected to fail with the inactivity
            // message.
            Assert.Contains("inactividad", Assert.Throws<COMException>(() => kbi.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void RetryingCallsLogInAgainAfterRestart()
        {
            KBiRegru kbi = Connect();
            int count;
            object owner = null, prms = DBNull.Value;
            kbi.AS_ApplyUpdates("again", "y", 0, out count, ref owner);
            RestartServer();
            // A read is expected to log in again and be retried transparently. "y" is still there
            // because Records is static.
            Assert.Equal("y", kbi.AS_GetRecords("again", -1, out count, 0, null, ref prms, ref owner));

            // A statement or an update may have run before the timeout: the session comes back,
            // but neither is sent again.
            RestartServer();
            object rows;
            string error;
            Assert.Contains("inactividad", Assert.Throws<COMException>(() => kbi.EjecutarSQL(new object[] { "select 2" }, out rows, out error)).Message);
            Assert.Equal(0, kbi.EjecutarSQL(new object[] { "select 2" }, out rows, out error));
            Assert.Equal("select 2", ((object[])rows)[1]);

            RestartServer();
            Assert.Contains("inactividad", Assert.Throws<COMException>(() => kbi.AS_ApplyUpdates("again", "z", 0, out count, ref owner)).Message);
            // The update carrying "z" was not resent, so the stored value is still "y".
            Assert.Equal("y", kbi.AS_GetRecords("again", -1, out count, 0, null, ref prms, ref owner));
        }

        [Fact]
        public void RefusedLoginAfterRestartRaisesTheServersText()
        {
            // This login is refused. After the restart, the exception message is expected to equal
            // the server's refusal text exactly, not the inactivity message.
            KBiRegru kbi = Connect("");
            RestartServer();
            object owner = null, prms = DBNull.Value;
            int count;
            COMException ex = Assert.Throws<COMException>(() => kbi.AS_GetRecords("again", -1, out count, 0, null, ref prms, ref owner));
            Assert.Equal("User and password are required", ex.Message);
        }
    }
}
