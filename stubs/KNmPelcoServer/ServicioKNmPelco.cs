// Stand-in for the application server that KNmPelco calls over WCF. It answers from what it
// receives: provider packets and one in-memory SQLite database are shared by all sessions, the
// user and the company are kept per session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmPelcoBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KNmPelcoServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioKNmPelco : IKNmPelcoWCF
    {
        static readonly Dictionary<string, object> Paquetes = new Dictionary<string, object>();
        static readonly SqliteConnection Base = Abrir();
        public static readonly List<string> Salidas = new List<string>();

        string usuario = "";
        string empresa = "";

        public static ServiceHost Hospedar(string puerto)
        {
            var host = new ServiceHost(typeof(ServicioKNmPelco), new Uri("net.tcp://localhost:" + puerto));
            host.AddServiceEndpoint(typeof(IKNmPelcoWCF), new NetTcpBinding(SecurityMode.None), "IKNmPelcoWCF");
            host.Open();
            return host;
        }

        static SqliteConnection Abrir()
        {
            var conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            return conexion;
        }

        static SqliteCommand Comando(string sql, IEnumerable<object> parametros)
        {
            var comando = new SqliteCommand(sql, Base);
            foreach (var valor in parametros)
                comando.Parameters.Add(new SqliteParameter { Value = valor });
            return comando;
        }

        static object Paquete(string ProviderName)
        {
            lock (Paquetes)
            {
                object paquete;
                if (!Paquetes.TryGetValue(ProviderName, out paquete))
                    throw new FaultException("Proveedor sin datos: " + ProviderName);
                return paquete;
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (Paquetes)
                Paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var paquete = Paquete(ProviderName);
            RecsOut = 1;
            OwnerData = CommandText + ":" + string.Join(",", Params);
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            lock (Paquetes)
                return string.Join(",", Paquetes.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Paquete(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Paquete(ProviderName);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Base)
                Params = Comando(CommandText, Params == null ? new object[0] : new[] { Params }).ExecuteNonQuery();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Falta el usuario";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Falta el código del programa");
            Console.WriteLine("Salida: " + pStCodProg + " (" + usuario + ")");
            lock (Salidas)
                Salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(programa => (object)("programas/" + programa + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var filas = new List<object>();
            pDataOUT = new object[0];
            try
            {
                lock (Base)
                    using (var lector = Comando((string)pDataIN[0], pDataIN.Skip(1)).ExecuteReader())
                        while (lector.Read())
                        {
                            var fila = new object[lector.FieldCount];
                            lector.GetValues(fila);
                            filas.Add(fila.Select(valor => valor is DBNull ? null : valor).ToArray());
                        }
            }
            catch (SqliteException ex)
            {
                pStError = ex.Message;
                return 1;
            }
            pDataOUT = filas.ToArray();
            pStError = "";
            return 0;
        }
    }
}
