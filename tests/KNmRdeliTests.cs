using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmRdeliBD.Tests
{
    /// <summary>
    /// Each test drives KNmRdeli as a client uses it, against one stand-in server.
    /// </summary>
    public class KNmRdeliTests : IClassFixture<AppServerProcess>
    {
        /// <summary>
        /// xUnit builds this fixture once for the class and hands the same instance to every test's
        /// constructor.
        /// </summary>
        readonly AppServerProcess server;

        public KNmRdeliTests(AppServerProcess server)
        {
            this.server = server;
        }

        [Fact]
        public void ConnectAndLogIn()
        {
            using var client = new KNmRdeli();
            client.Set_Appserver("localhost", server.Port);

            Assert.Equal(0, client.ProgramLogin(new object[] { AppServerProcess.User, AppServerProcess.Password }, out object data, out string error));
            Assert.Equal(new object[] { AppServerProcess.User }, data);
            Assert.Equal("", error);

            // Connecting again releases the channel before it: the stand-in takes ten sessions at most.
            for (int i = 0; i < 10; i++)
            {
                // The first connection plus these ten make eleven sessions, one past the limit, so
                // the loop fails only if earlier channels stay open.
                client.Set_Appserver("localhost", server.Port);
                Assert.Equal(0, client.ProgramLogin(new object[] { AppServerProcess.User, AppServerProcess.Password }, out _, out error));
                Assert.Equal("", error);
            }
        }

        [Fact]
        public void RunSql()
        {
            using var client = server.Login();

            client.EjecutarSQL(new object[] { "CREATE TABLE sql_test (id, name)" }, out _, out _);
            // A statement with no result columns returns its changed-row count, here one inserted
            // row.
            Assert.Equal(1, client.EjecutarSQL(new object[] { "INSERT INTO sql_test VALUES (?, ?)", 1, "uno" }, out _, out _));
            // A query returns its row count, and rows holds every cell flattened row after row.
            Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT name FROM sql_test WHERE id = ?", 1 }, out object rows, out string error));
            Assert.Equal(new object[] { "uno" }, rows);
            Assert.Equal("", error);
        }

        [Fact]
        public void ReadProviderData()
        {
            using var client = server.Login();
            client.EjecutarSQL(new object[] { "CREATE TABLE read_test (id, name)" }, out _, out _);
            client.EjecutarSQL(new object[] { "INSERT INTO read_test VALUES (1, 'uno'), (2, 'dos')" }, out _, out _);
            object owner = null, parameters = DBNull.Value;

            Assert.Contains("read_test", ((string)client.AS_GetProviderNames()).Split(','));
            Assert.Equal("id,name", client.AS_GetParams("read_test", ref owner));
            Assert.Equal("1\tuno\n2\tdos", client.AS_GetRecords("read_test", 0, out int recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal(2, recsOut);
            parameters = 1;
            // Both rows match id >= 1, but Count 1 keeps only the first, so RecsOut is 1.
            Assert.Equal("uno", client.AS_GetRecords("read_test", 1, out recsOut, 0, "SELECT name FROM read_test WHERE id >= ?", ref parameters, ref owner));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            // Row 2 is the second row inserted into the new table.
            Assert.Equal("2\tdos", client.AS_RowRequest("read_test", 2, 0, ref owner));
            Assert.Equal("a,1", client.AS_DataRequest("read_test", new object[] { "a", 1 }));
        }

        [Fact]
        public void WriteProviderData()
        {
            using var client = server.Login();
            client.EjecutarSQL(new object[] { "CREATE TABLE write_test (id, name)" }, out _, out _);
            object owner = null, id = "1";

            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("write_test", "1\tuno\n2\tdos", 0, out int errors, ref owner));
            Assert.Equal(0, errors);
            // The delta values were stored as text, so id is passed as text to match them.
            client.AS_Execute("write_test", "DELETE FROM write_test WHERE id = ?", ref id, ref owner);
            client.EjecutarSQL(new object[] { "SELECT name FROM write_test" }, out object rows, out _);
            Assert.Equal(new object[] { "dos" }, rows);
        }

        [Fact]
        public void GenericRequest()
        {
            using var client = server.Login();

            Assert.Equal(1, client.Generic(DBNull.Value, out object data));
            Assert.Equal(new object[] { "" }, data);
        }

        [Fact]
        public void ServerDate()
        {
            using var client = server.Login();

            // The server reads the same machine's clock, so a minute either way covers the call
            // time.
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramPaths()
        {
            using var client = server.Login();

            client.BuscarPathProgramaArreglo(new object[] { "NOMINA", "CONTAB" }, "-p", "A", "1", out object paths);
            Assert.Equal(new object[] { "NOMINA.exe -p", "CONTAB.exe -p" }, paths);
        }

        [Fact]
        public void GenerateRmt()
        {
            using var client = server.Login();

            // GenerarRMT returns the number of input values.
            Assert.Equal(3, client.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AssignCompany()
        {
            using var client = server.Login();
            client.AsignaEmpresa(new object[] { "EMPRESA7" });

            // The call returns nothing, so the test waits for the line the server prints for it;
            // that output arrives asynchronously.
            Assert.True(server.WaitForLine("AsignaEmpresa EMPRESA7"));
        }

        [Fact]
        public void RecordProgramExit()
        {
            using var client = server.Login();
            client.ActualizarSalidas("NOMINA");

            Assert.True(server.WaitForLine("ActualizarSalidas NOMINA"));
        }

        [Fact]
        public void CloseDisposesTheChannel()
        {
            using var client = server.Login();

            client.Dispose();
            // A call after Dispose fails with a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void ServerFaultReachesTheCallerWithItsReason()
        {
            using var client = new KNmRdeli();
            client.Set_Appserver("localhost", server.Port);

            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => client.AS_GetProviderNames()).Message);
        }

        [Fact]
        public void LoginErrorsAreReturned()
        {
            using var client = new KNmRdeli();
            client.Set_Appserver("localhost", server.Port);
            Assert.Equal(1, client.ProgramLogin(new object[] { AppServerProcess.User, "mala" }, out _, out string error));
            Assert.Equal("Usuario o clave incorrectos", error);

            // Nothing listens on port 1; the failed connection is expected to come back as code 0
            // with data 0 and the address in the error text, not as an exception.
            client.Set_Appserver("localhost", "1");
            Assert.Equal(0, client.ProgramLogin(new object[] { AppServerProcess.User, AppServerProcess.Password }, out object data, out error));
            Assert.Equal(0, data);
            Assert.Contains("net.tcp://localhost:1/", error);
        }

        [Fact]
        public void BadSqlReturnsTheError()
        {
            using var client = server.Login();

            Assert.Equal(-1, client.EjecutarSQL(new object[] { "SELEC 1" }, out _, out string error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void NonArrayInputFailsTheCast()
        {
            using var client = server.Login();

            // Each method casts its input to an array, so a non-array value fails with
            // InvalidCastException.
            Assert.Contains("System.InvalidCastException", Assert.Throws<COMException>(() => client.GenerarRMT(DBNull.Value)).Message);
            Assert.Contains("System.InvalidCastException", Assert.Throws<COMException>(() => client.BuscarPathProgramaArreglo("NOMINA", "", "", "", out _)).Message);
        }
    }

    /// <summary>
    /// A lost session: the server is killed and started again on the same port.
    /// </summary>
    public class ReconnectTests
    {
        [Fact]
        public void RetryingCallsLogInAgainAndSucceed()
        {
            using var server = new AppServerProcess();
            using var client = server.Login();

            // The restart drops the session and the in-memory database; the empty provider list
            // shows the call logged in again to the new server.
            server.Start(AppServerProcess.Password);
            Assert.Equal("", client.AS_GetProviderNames());
            server.Start(AppServerProcess.Password);
            // CREATE TABLE changes no rows, so the count is 0.
            Assert.Equal(0, client.EjecutarSQL(new object[] { "CREATE TABLE again (id)" }, out _, out _));
        }

        [Fact]
        public void RefusedLoginReachesTheCaller()
        {
            using var server = new AppServerProcess();
            using var client = server.Login();

            // The new server rejects the stored password, so the login retried on the next call is
            // refused and its message surfaces.
            server.Start("otra");
            Assert.Equal("Usuario o clave incorrectos", Assert.Throws<COMException>(() => client.AS_GetProviderNames()).Message);
        }
    }
}
