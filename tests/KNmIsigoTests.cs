using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmIsigoBD;
using Xunit;

namespace KNmIsigoBD.Tests
{
    /// <summary>
    /// Drives KNmIsigo as a COM client does, against the stand-in server opened in this process on a
    /// free loopback port. The server's console lines show what each call delivered to it.
    /// </summary>
    public class KNmIsigoTests : IDisposable
    {
        const string Host = "127.0.0.1";
        readonly string port;
        /// <summary>
        /// Console.SetOut is process-wide, so this writer collects the lines of every server call
        /// made in this process.
        /// </summary>
        readonly ServerConsole serverLog = new ServerConsole();
        ServiceHost server;
        readonly KNmIsigo knmIsigo = new KNmIsigo();

        public KNmIsigoTests()
        {
            // Port 0 lets the system pick a free port. The listener is stopped at once so the
            // server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            // The server writes from WCF worker threads while the test thread reads the log, so
            // the writer is wrapped to serialize those uses.
            Console.SetOut(TextWriter.Synchronized(serverLog));
            server = AppServer.KNmIsigoWCF.Open(Host, port);
        }

        public void Dispose()
        {
            server.Abort();
        }

        /// <summary>
        /// Calling Set_Appserver on each use lets the tests log in again after a drop has ended the
        /// previous session.
        /// </summary>
        KNmIsigo LoggedIn()
        {
            knmIsigo.Set_Appserver(Host, port);
            object p_data_out;
            string p_txtError;
            Assert.Equal(0, knmIsigo.ProgramLogin(new object[] { "demo", "secreto" }, out p_data_out, out p_txtError));
            return knmIsigo;
        }

        /// <summary>
        /// Closing the host ends every open session. The reopened host starts with sessions that
        /// have no login, but the static provider table in the same process keeps its packets.
        /// </summary>
        void DropSessions()
        {
            server.Close();
            server = AppServer.KNmIsigoWCF.Open(Host, port);
        }

        /// <summary>
        /// Drops the sessions once the server prints that it received operation, before it answers.
        /// </summary>
        void DropSessionsOnReceiving(string operation)
        {
            // The handler runs inside the server's own call, because Receive prints before it
            // answers. OperationContext.Current is therefore that call's context, and aborting its
            // channel drops the session before a reply is sent.
            serverLog.Received = line =>
            {
                // The trailing space stops one operation name from matching another that begins
                // with it.
                if (!line.StartsWith(operation + " ")) return;
                // The handler is cleared first, so only the first matching line drops the session
                // and later calls such as a new login get through.
                serverLog.Received = null;
                OperationContext.Current.Channel.Abort();
            };
        }

        int TimesReceived(string line)
        {
            // n occurrences split the log into n+1 pieces: "aXbXc" split on "X" gives 3 pieces, so
            // X was received 2 times.
            return serverLog.ToString().Split(new[] { line }, StringSplitOptions.None).Length - 1;
        }

        /// <summary>
        /// The server's console; Received, when set, sees each line the server prints.
        /// </summary>
        class ServerConsole : StringWriter
        {
            public Action<string> Received;

            public override void WriteLine(string value)
            {
                base.WriteLine(value);
                if (Received != null) Received(value);
            }
        }

        [Fact]
        public void ProgramLogin_AcceptsAUserAndRefusesAnEmptyOne()
        {
            knmIsigo.Set_Appserver(Host, port);
            object p_data_out;
            string p_txtError;
            Assert.Equal(0, knmIsigo.ProgramLogin(new object[] { "demo", "secreto" }, out p_data_out, out p_txtError));
            Assert.Equal(new object[] { "demo" }, (object[])p_data_out);
            // The server refuses a null or empty user with result 1 and this message.
            Assert.Equal(1, knmIsigo.ProgramLogin(new object[] { "", "secreto" }, out p_data_out, out p_txtError));
            Assert.Equal("El usuario no puede estar vacío", p_txtError);
        }

        [Fact]
        public void MidasReads_GiveBackWhatTheProviderHolds()
        {
            KNmIsigo client = LoggedIn();
            int errorCount;
            object ownerData = null;
            client.AS_ApplyUpdates("Lecturas", "paquete", -1, out errorCount, ref ownerData);

            int recsOut;
            object parameters = DBNull.Value;
            Assert.Equal("paquete", client.AS_GetRecords("Lecturas", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            // The logged line shows that a null CommandText reaches the server as "" and DBNull
            // parameters as [""]. The test also expects "" back in parameters.
            Assert.Contains("AS_GetRecords usuario=\"demo\" empresa=null: [\"Lecturas\", -1, 0, \"\", [\"\"], null]", serverLog.ToString());
            Assert.Equal("paquete", client.AS_RowRequest("Lecturas", "fila", 0, ref ownerData));
            ownerData = "dueño";
            Assert.Equal("[\"Lecturas\", \"dueño\"]", client.AS_GetParams("Lecturas", ref ownerData));
            Assert.Contains("\"Lecturas\"", (string)client.AS_GetProviderNames());
            // The server answers with its description of Data, so [""] shows DBNull was sent as
            // one empty string.
            Assert.Equal("[\"\"]", client.AS_DataRequest("Lecturas", DBNull.Value));
        }

        [Fact]
        public void MidasWrites_ApplyTheDeltaAndExecuteTheCommand()
        {
            KNmIsigo client = LoggedIn();
            int errorCount;
            object ownerData = null;
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Escrituras", "delta", -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            object executeParams = null;
            client.AS_Execute("Escrituras", "delete from clientes", ref executeParams, ref ownerData);
            Assert.Equal("delete from clientes", executeParams);
        }

        [Fact]
        public void Generic_SendsDBNullAsOneEmptyString()
        {
            object pDataOUT;
            Assert.Equal(1, LoggedIn().Generic(DBNull.Value, out pDataOUT));
            Assert.Equal(new object[] { "" }, (object[])pDataOUT);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersClock()
        {
            DateTime before = DateTime.Now;
            DateTime fecha = LoggedIn().BuscarFechaServidor();
            // Both clocks are on this machine; the one-second margin on each side covers the round
            // trip and clock granularity.
            Assert.InRange(fecha, before.AddSeconds(-1), DateTime.Now.AddSeconds(1));
        }

        [Fact]
        public void ActualizarSalidas_ReachesTheServer()
        {
            LoggedIn().ActualizarSalidas("PRG01");
            Assert.Contains("ActualizarSalidas usuario=\"demo\" empresa=null: [\"PRG01\"]", serverLog.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsTheServersArray()
        {
            object pDataOUT;
            LoggedIn().BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "", "A", "demo", out pDataOUT);
            Assert.Equal(new object[] { "PRG01", "PRG02" }, (object[])pDataOUT);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServersCount()
        {
            Assert.Equal(2, LoggedIn().GenerarRMT(new object[] { "2026", "12" }));
        }

        [Fact]
        public void AsignaEmpresa_SetsTheSessionsCompany()
        {
            KNmIsigo client = LoggedIn();
            client.AsignaEmpresa(new object[] { "01" });
            // The company is kept per session, so this later call's log line shows it.
            client.ActualizarSalidas("PRG01");
            Assert.Contains("ActualizarSalidas usuario=\"demo\" empresa=[\"01\"]", serverLog.ToString());
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheServersAnswer()
        {
            object pDataOUT;
            string pStError;
            Assert.Equal(1, LoggedIn().EjecutarSQL(new object[] { "select 1" }, out pDataOUT, out pStError));
            Assert.Equal(new object[] { "select 1" }, (object[])pDataOUT);
            Assert.Equal("", pStError);
        }

        [Fact]
        public void Writes_ThatTimeOutAfterReachingTheServer_AreNotSentAgain()
        {
            KNmIsigo client = LoggedIn();
            object pDataOUT;
            string pStError;
            DropSessionsOnReceiving("EjecutarSQL");
            // The session is dropped after the server has printed the call. The caller gets the
            // idle-time message, and the count of 1 shows the write was not sent again.
            COMException sql = Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "insert into clientes values (1)" }, out pDataOUT, out pStError));
            Assert.Contains("El tiempo de inactividad ha sido superado", sql.Message);
            Assert.Equal(1, TimesReceived("EjecutarSQL usuario=\"demo\" empresa=null: [\"insert into clientes values (1)\"]"));

            // The drop ended the session, so a new login is needed before the next write.
            LoggedIn();
            int errorCount;
            object ownerData = null;
            DropSessionsOnReceiving("AS_ApplyUpdates");
            COMException apply = Assert.Throws<COMException>(() => client.AS_ApplyUpdates("Escrituras", "delta", -1, out errorCount, ref ownerData));
            Assert.Contains("El tiempo de inactividad ha sido superado", apply.Message);
            Assert.Equal(1, TimesReceived("AS_ApplyUpdates usuario=\"demo\" empresa=null: [\"Escrituras\", \"delta\", -1, null]"));
        }

        [Fact]
        public void Procedures_ReturnTheServersAnswer()
        {
            KNmIsigo client = LoggedIn();
            object pDataOut;
            string pStError;
            Assert.Equal(1, client.ProcClientes(new object[] { "cliente" }, out pDataOut, out pStError));
            Assert.Equal(new object[] { "cliente" }, (object[])pDataOut);
            Assert.Equal(1, client.ProcProveedores(new object[] { "proveedor" }, out pDataOut, out pStError));
            Assert.Equal(new object[] { "proveedor" }, (object[])pDataOut);
            Assert.Equal(1, client.ProcTerceros(new object[] { "tercero" }, out pDataOut, out pStError));
            Assert.Equal(new object[] { "tercero" }, (object[])pDataOut);
            Assert.Equal(2, client.ProcMovContable(new object[] { "debito", "credito" }, out pDataOut, out pStError));
            Assert.Equal(new object[] { "debito", "credito" }, (object[])pDataOut);
        }

        [Fact]
        public void Progreso_ReturnsTheServersAnswer()
        {
            object pDataOut;
            string pStError = "sin errores";
            Assert.Equal(1, LoggedIn().Progreso(new object[] { 50 }, out pDataOut, ref pStError));
            Assert.Equal(new object[] { 50 }, (object[])pDataOut);
            Assert.Equal("sin errores", pStError);
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            KNmIsigo client = LoggedIn();
            client.Dispose();
            COMException e = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
            // After Dispose, the next call is expected to fail with a message naming
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", e.Message);
        }

        [Fact]
        public void AfterTheServerDropsTheSession_RetryingMembersLogInAgainAndTheOthersFail()
        {
            KNmIsigo client = LoggedIn();
            object pDataOut;
            string pStError = "";
            object ownerData = null;
            int count;

            // The packet stored here survives each DropSessions because the server's provider
            // table is static.
            client.AS_ApplyUpdates("Reconexion", "delta", -1, out count, ref ownerData);
            DropSessions();
            // After the first drop, Progreso is expected to succeed without an explicit login in
            // between.
            Assert.Equal(1, client.Progreso(new object[] { 75 }, out pDataOut, ref pStError));
            DropSessions();
            object parameters = DBNull.Value;
            // After the second drop, the read still returns the packet applied before both drops.
            Assert.Equal("delta", client.AS_GetRecords("Reconexion", -1, out count, 0, "", ref parameters, ref ownerData));

            // Mono reports a dropped net.tcp session as a TimeoutException, which AS_GetProviderNames
            // answers with the idle-time message, as Generic does for any failure.
            DropSessions();
            COMException names = Assert.Throws<COMException>(() => client.AS_GetProviderNames());
            Assert.Contains("El tiempo de inactividad ha sido superado", names.Message);
            // The failed call left no session, so the test logs in again before dropping once more
            // for Generic.
            LoggedIn();
            DropSessions();
            COMException generic = Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out pDataOut));
            Assert.Contains("El tiempo de inactividad ha sido superado", generic.Message);
        }

        [Fact]
        public void Failures_ReachTheCallerAsCOMException()
        {
            object pDataOUT;
            string pStError;
            COMException beforeSetAppserver = Assert.Throws<COMException>(() => knmIsigo.EjecutarSQL(new object[] { "select 1" }, out pDataOUT, out pStError));
            // With no Set_Appserver call there is no server to reach, and the message is expected
            // to name NullReferenceException.
            Assert.Contains("NullReferenceException", beforeSetAppserver.Message);

            knmIsigo.Set_Appserver(Host, port);
            COMException beforeLogin = Assert.Throws<COMException>(() => knmIsigo.EjecutarSQL(new object[] { "select 1" }, out pDataOUT, out pStError));
            // Once a server is set but no login has been made, the server's fault text reaches the
            // caller word for word.
            Assert.Equal("No hay una sesión iniciada: llame primero a ProgramLogin", beforeLogin.Message);

            // A string where an array is expected is expected to fail with a message naming
            // InvalidCastException.
            COMException notAnArray = Assert.Throws<COMException>(() => LoggedIn().EjecutarSQL("select 1", out pDataOUT, out pStError));
            Assert.Contains("InvalidCastException", notAnArray.Message);
        }
    }
}
