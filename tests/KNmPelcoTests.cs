using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPelcoBD;
using KNmPelcoServer;
using Xunit;

namespace KNmPelcoBD.Tests
{
    /// <summary>
    /// Each test runs a KNmPelco as a caller does, against the stand-in service hosted here on a
    /// free loopback port.
    /// </summary>
    public class KNmPelcoTests : IDisposable
    {
        /// <summary>
        /// The port is kept so that ReiniciarServidor can host again at the address the client
        /// already targets.
        /// </summary>
        readonly string puerto;
        ServiceHost host;
        readonly KNmPelco pelco = new KNmPelco();

        public KNmPelcoTests()
        {
            // Binding to port 0 makes the OS choose a free port, and the listener is stopped only
            // so the service host can bind that port.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            host = ServicioKNmPelco.Hospedar(puerto);
            pelco.Set_Appserver("localhost", puerto);
        }

        public void Dispose()
        {
            host.Abort();
        }

        object[] Login(string usuario)
        {
            object datos;
            string error;
            Assert.Equal(0, pelco.ProgramLogin(new object[] { usuario }, out datos, out error));
            return (object[])datos;
        }

        /// <summary>
        /// Aborting the host drops every open session, so the client's channel is lost, while the
        /// static packets and database remain.
        /// </summary>
        void ReiniciarServidor()
        {
            host.Abort();
            host = ServicioKNmPelco.Hospedar(puerto);
        }

        [Fact]
        public void CallBeforeSetAppserverIsReportedAsNullReference()
        {
            object datos;
            var ex = Assert.Throws<COMException>(() => new KNmPelco().Generic(new object[] { "a" }, out datos));
            // The exception type name travels inside the COMException message, so it is matched as
            // text.
            Assert.Contains("System.NullReferenceException", ex.Message);
        }

        [Fact]
        public void ProgramLoginReturnsServerDataOrError()
        {
            Assert.Equal(new object[] { "ana" }, Login("ana"));

            object datos;
            string error;
            Assert.Equal(1, pelco.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Falta el usuario", error);
        }

        [Fact]
        public void GenericSendsItemsWithinTheSession()
        {
            Login("ana");
            pelco.AsignaEmpresa(new object[] { "E01" });
            object datos;
            Assert.Equal(2, pelco.Generic(new object[] { "uno", 2 }, out datos));
            Assert.Equal(new object[] { "ana", "E01", "uno", 2 }, datos);

            // Passing DBNull instead of an array still sends one item, which arrives as an empty
            // string and gives a count of 1.
            Assert.Equal(1, pelco.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "ana", "E01", "" }, datos);
        }

        [Fact]
        public void ProviderPacketIsStoredAndReturned()
        {
            Login("ana");
            var paquete = new byte[] { 1, 2, 3 };
            object owner = null;
            int errores;
            Assert.Equal(DBNull.Value, pelco.AS_ApplyUpdates("Clientes", paquete, -1, out errores, ref owner));

            object parametros = DBNull.Value;
            int recs;
            Assert.Equal(paquete, pelco.AS_GetRecords("Clientes", -1, out recs, 0, null, ref parametros, ref owner));
            Assert.Equal(paquete, pelco.AS_RowRequest("Clientes", null, 0, ref owner));
            Assert.Equal(paquete, pelco.AS_GetParams("Clientes", ref owner));
            // Contains rather than Equal, because the static packet table also holds providers
            // that other tests stored.
            Assert.Contains("Clientes", ((string)pelco.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_GetRecordsAdaptsItsInput()
        {
            Login("ana");
            object owner = null;
            int errores, recs;
            pelco.AS_ApplyUpdates("Pedidos", new byte[] { 9 }, -1, out errores, ref owner);

            object parametros = DBNull.Value;
            pelco.AS_GetRecords("Pedidos", -1, out recs, 0, null, ref parametros, ref owner);
            // OwnerData is CommandText + ":" + the joined Params, so ":" shows that a null text
            // and DBNull params both arrived empty.
            Assert.Equal(":", owner);
            // After the call, parametros holds an empty string, whatever was sent.
            Assert.Equal("", parametros);

            parametros = 5;
            pelco.AS_GetRecords("Pedidos", -1, out recs, 0, "select", ref parametros, ref owner);
            // A single value is sent as a one-item array, which gives "select:5".
            Assert.Equal("select:5", owner);

            parametros = new object[] { "a", 7 };
            pelco.AS_GetRecords("Pedidos", -1, out recs, 0, "select", ref parametros, ref owner);
            Assert.Equal("select:a,7", owner);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_DataRequestSendsItsItems()
        {
            Login("ana");
            Assert.Equal("a,b", pelco.AS_DataRequest("Clientes", new object[] { "a", "b" }));
            Assert.Equal("", pelco.AS_DataRequest("Clientes", DBNull.Value));
        }

        [Fact]
        public void SqlRunsOnTheServerDatabase()
        {
            Login("ana");
            object owner = null;
            object parametros = null;
            // Null params run the statement with no parameters; the table lands in the in-memory
            // database shared by every session.
            pelco.AS_Execute("", "CREATE TABLE programas (codigo TEXT)", ref parametros, ref owner);
            parametros = "NM01";
            pelco.AS_Execute("", "INSERT INTO programas VALUES (?)", ref parametros, ref owner);
            // The single value is bound to the one "?", and Params comes back as the affected row
            // count: 1 for one inserted row.
            Assert.Equal(1, parametros);

            object datos;
            string error;
            Assert.Equal(0, pelco.EjecutarSQL(new object[] { "SELECT codigo FROM programas WHERE codigo = ?", "NM01" }, out datos, out error));
            // Each row comes back as an object array of its column values.
            Assert.Equal(new object[] { new object[] { "NM01" } }, datos);

            // Bad SQL raises a SqliteException on the server, which is turned into a result of 1
            // with the exception message.
            Assert.Equal(1, pelco.EjecutarSQL(new object[] { "SELECT FROM" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void ServerCallsReachTheServer()
        {
            Login("ana");
            // Client and server share a clock, so a one-minute window is enough.
            Assert.InRange(pelco.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            pelco.ActualizarSalidas("NM02");
            // Salidas can be read directly because the host runs in this process.
            Assert.Contains("NM02", ServicioKNmPelco.Salidas);

            object datos;
            pelco.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "", "", "ana", out datos);
            Assert.Equal(new object[] { "programas/NM01.exe", "programas/NM02.exe" }, datos);

            Assert.Equal(3, pelco.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void ErrorsAreReportedAsCOMException()
        {
            Login("ana");
            object owner = null;
            var ex = Assert.Throws<COMException>(() => pelco.AS_GetParams("Nadie", ref owner));
            // The server's FaultException text reaches the caller unchanged as the COMException
            // message.
            Assert.Equal("Proveedor sin datos: Nadie", ex.Message);

            ex = Assert.Throws<COMException>(() => pelco.GenerarRMT("uno"));
            // A string where an array is expected gives an InvalidCastException, which is named in
            // the message.
            Assert.Contains("System.InvalidCastException", ex.Message);
        }

        [Fact]
        public void LostSessionIsReconnectedAndLoggedInAgain()
        {
            Login("ana");
            object owner = null;
            int errores, recs;
            pelco.AS_ApplyUpdates("Ventas", new byte[] { 4 }, -1, out errores, ref owner);
            // The packet stored before the restart survives it, because the packet table is
            // static.
            ReiniciarServidor();

            object parametros = DBNull.Value;
            // After the restart this call still succeeds, so the client must have opened a new
            // session.
            Assert.Equal(new byte[] { 4 }, pelco.AS_GetRecords("Ventas", -1, out recs, 0, "", ref parametros, ref owner));
            object datos;
            pelco.Generic(new object[] { "x" }, out datos);
            // The new session reports "ana" as its user, so the client logged in again with the
            // last user.
            Assert.Equal("ana", ((object[])datos)[0]);
        }

        [Fact]
        public void ProgramLoginOnALostSessionFails()
        {
            Login("ana");
            ReiniciarServidor();

            object datos;
            string error;
            // A login on a lost session fails with a message instead of reconnecting.
            Assert.Equal(1, pelco.ProgramLogin(new object[] { "ana" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            Login("ana");
            pelco.Dispose();
            // Once the client is disposed, any later call fails with a COMException.
            Assert.Throws<COMException>(() => pelco.BuscarFechaServidor());
        }
    }
}
