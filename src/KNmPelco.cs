/*
 * Exposes a session-based WCF service to COM callers: each public method forwards its arguments to
 * the channel held in com, converts variant-style inputs to the object[] the contract expects, and
 * reports failures as COMException. Set_Appserver must run first to build the channel, and
 * ProgramLogin next, because the login input it stores is what InicializaServer replays to open a
 * new session. AS_ApplyUpdates, AS_GetRecords and EjecutarSQL reconnect on a lost connection or a
 * timeout. AS_DataRequest, AS_GetProviderNames, AS_GetParams and AS_RowRequest reconnect only on a
 * lost connection. After reconnecting, each of them sends the same call once more. Dispose closes
 * the channel, or aborts it if it has faulted.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmPelcoBD.ServiceReference;

namespace KNmPelcoBD
{
    /// <summary>
    /// AutoDual publishes the class's own members to COM as a dual interface alongside IKNmPelco,
    /// and COM clients create the class through the fixed GUID and ProgId, so changing those values
    /// changes its registered identity.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("05027498-6FD5-421C-A758-B39B3B7682C9")]
    [ProgId("KNmPelcoBD.KNmPelco")]
    public class KNmPelco : IKNmPelco, IAppServer, IDisposable
    {
        /// <summary>
        /// Text joined to the exception type name when a timeout or lost connection is not retried;
        /// it tells the user the idle time was exceeded and asks them to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmPelco()
        {
        }
        /// <summary>
        /// Channel for the session-required service contract; it is null until Set_Appserver runs,
        /// so a call made before then fails on a null reference and reaches the caller as a
        /// COMException from the final catch.
        /// </summary>
        private ServiceReference.IKNmPelcoWCF com;

        /// <summary>
        /// Login input from the most recent ProgramLogin call, kept so InicializaServer can log in
        /// again on a new channel with the same data.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror receive the results of the login that InicializaServer
        /// replays; an error text left in g_Txterror becomes that method's COMException.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

       
        /// <summary>
        /// Sends the delta to the service; on CommunicationException or TimeoutException it
        /// rebuilds the channel, replays the login and sends the same call once more, and
        /// ErrorCount and OwnerData then come from that second call.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object _result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // DBNull.Value reaches the COM caller as a null variant, whereas a plain null
                // would arrive as an empty one.
                if (_result == null)
                    return DBNull.Value;
                else
                    return _result; 
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // above the reconnect one; otherwise a fault raised by the service would trigger a
                // reconnect instead of being reported with its own message.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The retry runs inside the catch, so if it fails too, its exception leaves the
                // method as it is rather than through the COMException catches below.
                InicializaServer();
                object _result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                
                if (_result == null)
                    return DBNull.Value;
                else
                    return _result;
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer();
                object _result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (_result == null)
                    return DBNull.Value;
                else
                    return _result;
            }
            catch (Exception ex)
            {
                // Any other exception, such as an InvalidCastException or a null channel, is
                // reported as its full type name followed directly by its message, with no
                // separator between them.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the COM-side arguments before the call, so the reconnect catches can resend
        /// exactly what the first attempt sent.
        /// </summary>
        public object AS_GetRecords(string ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, string CommandText, ref object Params, ref object OwnerData)
        {

            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            // DBNull is replaced with "" first, so the wrapping below sends {""} rather than an
            // array holding DBNull.
            if (Params is DBNull)
                Params = "";

            // The contract takes object[] by ref: an array from the caller is passed as it is, and
            // any other value is wrapped in a one-element array, for example Params = 5 becomes
            // {5}.
            object[] _Params;
            if (Params is object[])
            {
                _Params = (object[])Params;
            }
            else
            {
                _Params = new object[1];
                _Params[0] = Params;
            }

            try
            {
                object _result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                // After every successful call the caller gets "" back in Params; values the
                // service writes into _Params are not copied out.
                Params = "";
                return _result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // _Params was built before the try, so the retry on the new channel resends the
                // same array.
                InicializaServer();
                object _result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";
                return _result;
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer();
                object _result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref _Params, ref OwnerData);
                Params = "";
                return _result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Declared outside the try so that the reconnect catch can resend the converted array.
            object[] _Data = null;
            try
            {
                // DBNull becomes {""}; any other value that is not an array fails the cast below
                // and is reported as an InvalidCastException COMException.
                if (Data is DBNull)
                {
                    _Data = new object[1];
                    _Data[0] = "";
                }
                else
                    _Data = (object[])Data;

                return com.AS_DataRequest(ProviderName, _Data);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, _Data);
            }
            catch (System.TimeoutException ex)
            { 
                // A timeout is not retried here; the caller gets the type name followed directly
                // by Message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once only after a lost connection; a timeout is reported with
        /// Message. AS_GetParams and AS_RowRequest below follow the same pattern.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }
        
        public object AS_RowRequest(string ProviderName, object Row, Int32 RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// No reconnect is attempted here: a lost connection is reported with the channel's own
        /// message, and a timeout with Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            Object[] retorno;

            try
            {
                // Stored before the call, so even when this login fails, this input is the one
                // InicializaServer replays next.
                g_data_in = p_data_in;
                // The cast requires an object[] from the caller; any other value ends in the last
                // catch as a COMException that carries only the message.
                int _retorno = com.ProgramLogin((object[])p_data_in, out retorno, out p_txtError);
                p_data_out = retorno; 
                return _retorno; 
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Connection errors during login are returned as a failed login, 1 with the message
                // in p_txtError, not thrown; InicializaServer then throws that message.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (System.TimeoutException ex)
            {
                // A timeout is handled like a lost connection: the result is 1, p_data_out is a
                // boxed 0, and the reason is in p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] _pDataIN;
            try
            {
                // DBNull is sent as the one-element array {""}.
                if (pDataIN is DBNull)
                { 
                    _pDataIN = new object[1];
                    _pDataIN[0] = "";
                }
                else
                    _pDataIN = (object[])pDataIN;

                object[] _retorno;
                int _result = com.Generic(_pDataIN, out _retorno);
                pDataOUT = _retorno;
                return _result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Lost connections and timeouts are not retried here; both report the type name
                // followed directly by Message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method and the ones after it, up to EjecutarSQL, never reconnect; every failure
        /// except a FaultException is reported as the type name, two spaces, and then either
        /// Message or the exception's own text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] _result;
                // pArrPrograma must be an object[]; the array the service returns is handed back
                // through pDataOUT.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _result);
                pDataOUT = _result; 
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer result unchanged; pDataIN must be an object[].
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and resends the same call after either a lost connection or a timeout; as in
        /// AS_ApplyUpdates, an exception from that second call is not wrapped.
        /// </summary>
        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] _retorno;
                Int32 _result = com.EjecutarSQL((object[])pDataIN, out _retorno,out pStError);
                pDataOUT = _retorno; 
                return _result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The locals are declared again here because the try block's are out of scope in
                // the catch.
                InicializaServer();
                object[] _retorno;
                Int32 _result = com.EjecutarSQL((object[])pDataIN, out _retorno,out pStError);
                pDataOUT = _retorno;
                return _result;
            }
            catch (System.TimeoutException ex)
            {
                InicializaServer();
                object[] _retorno;
                Int32 _result = com.EjecutarSQL((object[])pDataIN, out _retorno, out pStError);
                pDataOUT = _retorno;
                return _result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private string g_servidor;
        private string g_puerto;
        
        /// <summary>
        /// Rebuilds the channel from the stored server and port, then replays the last login input,
        /// which is null if ProgramLogin has never run. ProgramLogin reports a connection failure
        /// by returning 1, so a failed replay surfaces here as a COMException carrying that error
        /// text, and the caller's retry never runs.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }


        /// <summary>
        /// Keeps both values for reconnects and replaces the current channel. The previous channel
        /// is aborted, as after a lost session it cannot be closed cleanly.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            // The new wrapper is built before the old channel is aborted; if building it throws,
            // com keeps the old channel while g_servidor and g_puerto already hold the new values.
            var sw = new ServiceWrapper<ServiceReference.IKNmPelcoWCF>(pStServidor, pStPuerto);
            // Skipped on the first call, when no channel exists yet; WCF channel proxies implement
            // IClientChannel, which makes this cast valid.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = sw.Channel;
        }
        private void OnChannelFaulted(Object sender, EventArgs e)
        {
         }

        public void Dispose()
        {
            if (com !=null)
            {
                IClientChannel channel = (IClientChannel)com;
                // A channel in the Faulted state cannot be closed gracefully, so it is aborted;
                // any other channel is closed normally.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
    }
}
