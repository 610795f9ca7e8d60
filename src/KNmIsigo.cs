/*
 * Exposes a COM client proxy that forwards each call to a sessionful WCF channel held in com. It
 * turns COM-style arguments (DBNull, single values, object-typed arrays) into the object[] shapes
 * the contract takes. It turns every WCF or .NET exception into a COMException. Set_Appserver
 * creates the channel and keeps host and port, and ProgramLogin keeps its input. A few methods
 * replay both through InicializaServer to reconnect and resend once: the IAppServer methods other
 * than AS_Execute, EjecutarSQL and Progreso. The expected order is Set_Appserver, then
 * ProgramLogin, then any other call, and Dispose at the end to close or abort the channel.
 */
using System;
using Microsoft.Win32;
using Midas;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmIsigoBD.ServiceReference;
using System.ServiceModel.Channels;

namespace KNmIsigoBD
{
    /// <summary>
    /// AutoDual publishes a dual class interface built from every public member, including the
    /// IAppServer methods and Dispose. The ProgId is the name that COM clients use to create the
    /// object.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("C348A345-2C34-49AC-9FF8-375886DF0088")]
    [ProgId("KNmIsigoBD.KNmIsigo")]
    public class KNmIsigo : IKNmIsigo, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The channel that every call goes through. It is null until Set_Appserver runs, and only
        /// Dispose checks for null, so Set_Appserver has to come first.
        /// </summary>
        IKNmIsigoWCF com = null;

        /// <summary>
        /// Idle-time text used for timeouts, and for dropped connections in the methods that don't
        /// reconnect. It is appended after the exception's full type name.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Creates no channel. COM activation needs a public parameterless constructor, and the
        /// channel comes later from Set_Appserver.
        /// </summary>
        public KNmIsigo()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the last Set_Appserver arguments and replays the last
        /// ProgramLogin input. It must run before any retry, because the new channel has no login
        /// on it. A return of 1 from the login, or a communication failure or timeout in it (0
        /// with an int in g_data_out), becomes a COMException carrying its error text.
        /// </summary>
        private void InicializaServer()
        {

            Set_Appserver(g_host, g_port);
            // The out arguments overwrite g_data_out and g_Txterror, so after a reconnect these
            // fields hold the replayed login's output, not that of the caller's earlier login.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                // On a rejected login the text is the server's error. On the 0 path it is the WCF
                // exception's message that ProgramLogin stored.
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        #region IAppServer Members

        /// <summary>
        /// Retries once after a communication failure; a timeout gives the idle-time message. A
        /// second failure during the retry propagates as a raw .NET exception, not as a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object resultTmp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value, so a COM caller receives a null
                // variant rather than an empty one.
                if (resultTmp == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return resultTmp;
                }
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this catch has to stay
                // before the reconnect catch. Otherwise server faults would trigger a reconnect
                // and a resend. Only the server's message is kept, without a type name.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and logs in again, then sends the same Delta once more on the new
                // channel.
                InicializaServer();
                object resultTmp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultTmp == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return resultTmp;
                }
            }
            catch (TimeoutException e)
            {
                // The server may already have applied the delta, so it is not sent again.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                // Any other exception, such as an InvalidCastException, becomes a COMException.
                // Its text is the type's full name followed directly by the message, with no
                // separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText from COM is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // A DBNull Params becomes an empty string, so it reaches the service as the
            // one-element array { "" }.
            if (Params is System.DBNull) Params = "";
            object[] oParam;
            // An object[] is sent as it is. Any other value is wrapped because the contract takes
            // object[]: Params = 5 becomes { 5 }, and null becomes { null }.
            if ((Params is object[]) && !(Params is System.DBNull))
            {
                oParam = (object[])Params;
            }
            else
            {
                oParam = new object[1];
                oParam[0] = Params;
            }
            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParam, ref OwnerData);
                // Params is reset to an empty string after every call. Any values the service
                // writes back into oParam are therefore not returned to the caller.
                Params = "";
                return result;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParam, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // Here a timeout also reconnects and repeats the request, just like a dropped
                // connection. Each path sends the request once more and no further.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oParam, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] oDataTmp;
            // Anything but DBNull is cast to object[] before the try, so a value of another type
            // raises an unwrapped InvalidCastException. Null passes through as a null array, and
            // DBNull becomes { "" }.
            if (!(Data is System.DBNull))
                oDataTmp = (object[])Data;
            else
            {
                oDataTmp = new object[1];
                oDataTmp[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, oDataTmp);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, oDataTmp);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // AS_GetParams and AS_RowRequest follow the same pattern: one login replay and one
                // repeat after a dropped connection, while a timeout is not repeated.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Unlike the other IAppServer methods, a dropped connection is not retried here.
                // It becomes a COMException carrying only the exception message.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region IKNmIsigoBD Members

        /// <summary>
        /// g_data_in is the input of the last ProgramLogin call and is what a reconnect sends
        /// again. The other two fields receive the outputs of that replay.
        /// </summary>
        object g_data_in = null;
        object g_data_out = null;
        string g_Txterror = null;

        //Argumentos para inicializar el Channel en caso de que se requiera
        string g_host = null;
        string g_port = null;

        /// <summary>
        /// Creates a new channel each time it is called. The old channel in com is aborted once the
        /// new one replaces it. The arguments are kept for reconnects.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            #region subProcedimiento

            IKNmIsigoWCF old = com;
            // ServiceWrapper builds the channel from host and port. The new channel is assigned
            // before the old one is aborted. It carries no login, so ProgramLogin has to follow.
            com = new ServiceWrapper<IKNmIsigoWCF>(host, port).Channel;
            if (old != null)
            {
                ((IClientChannel)old).Abort();
            }

            #endregion
        }

        /*WCF*/
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public int ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so InicializaServer can replay
                // it even if this attempt fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last catch turns into a
                // COMException with only its message.
                Object[] go = (Object[])p_data_in;
                Object[] o;
                // The return code comes from the server unchanged. InicializaServer treats 1 as a
                // rejected login.
                int toReturn = com.ProgramLogin(go, out o, out p_txtError);
                p_data_out = o;
                return toReturn;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // These paths return 0; the caller must check p_txtError. InicializaServer knows
                // them by the int in p_data_out.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                // Unlike most other methods, no type name is prepended here.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }

        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] oTmp;
            // DBNull becomes { "" }. Any other value must be an object[], with null passing as
            // null. The cast runs before the try, so its failure is not wrapped.
            if (pDataIN is System.DBNull)
            {
                oTmp = new object[1];
                oTmp[0] = "";
            }
            else
            {
                oTmp = (object[])pDataIN;
            }

            try
            {
                Object[] o;
                int toReturn = com.Generic(oTmp, out o);
                pDataOUT = o;
                return toReturn;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic does not reconnect: a dropped connection gives the same idle-time
                // message as a timeout.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // From here on the type name and the text are joined by two spaces. For example, a
                // timeout gives "System.TimeoutException", two spaces, then the idle-time message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // This is a void call, so a failure shows only as the COMException from one of the
                // catches.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                Object[] o;
                // pArrPrograma must be an object[]. The cast sits inside the try, so a wrong type
                // becomes a COMException starting with System.InvalidCastException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out o);
                // pDataOUT is assigned only on success. Every catch throws, so no returning path
                // leaves it unset.
                pDataOUT = o;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The server's int result is returned unchanged, and nothing here interprets it.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // No reconnect is attempted. The channel is replaced only by Set_Appserver or, in
                // the retrying methods, by InicializaServer.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retries once after a dropped connection, repeating the object[] cast on the same input.
        /// A timeout is not retried: it gives the idle-time message.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            try
            {
                Object[] o;
                int toReturn = com.EjecutarSQL((object[])pDataIN, out o, out pStError);
                pDataOUT = o;
                return toReturn;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {

                // If the replayed login fails, the COMException from InicializaServer leaves this
                // method and the statement is not sent again.
                InicializaServer();
                Object[] o;
                // pDataOUT and pStError come only from this second call.
                int toReturn = com.EjecutarSQL((object[])pDataIN, out o, out pStError);
                pDataOUT = o;
                return toReturn;
            }
            catch (TimeoutException e)
            {
                // The server may already have run the statement, so it is not sent again.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int ProcClientes(Object pDataIn, out Object pDataOut, out String pStError)
        {
            try
            {
                Object[] o;
                // ProcClientes, ProcProveedores, ProcTerceros and ProcMovContable share this
                // shape. Each casts the input, copies out the server's array and error text, and
                // returns the server's code, and none of them reconnects.
                int toReturn = com.ProcClientes((object[])pDataIn, out o, out pStError);
                pDataOut = o;
                return toReturn;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int ProcProveedores(Object pDataIn, out Object pDataOut, out String pStError)
        {
            try
            {
                Object[] o;
                int toReturn = com.ProcProveedores((object[])pDataIn, out o, out pStError);
                pDataOut = o;
                return toReturn;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int ProcTerceros(Object pDataIn, out Object pDataOut, out String pStError)
        {
            try
            {
                Object[] o;
                int toReturn = com.ProcTerceros((object[])pDataIn, out o, out pStError);
                pDataOut = o;
                return toReturn;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int ProcMovContable(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                Object[] o;
                int toReturn = com.ProcMovContable((object[])pDataIn, out o, out pStError);
                pDataOut = o;
                return toReturn;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int Progreso(object pDataIn, out object pDataOut, ref string pStError)
        {
            try
            {
                Object[] o;
                // pStError is ref, so the caller's text goes to the server and is replaced by the
                // text that comes back.
                int toReturn = com.Progreso((object[])pDataIn, out o, ref pStError);
                pDataOut = o;
                return toReturn;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // A dropped connection and a timeout both reconnect and repeat the call once. The
                // repeat uses the same input and the current value of pStError.
                InicializaServer();
                Object[] o;
                int toReturn = com.Progreso((object[])pDataIn, out o, ref pStError);
                pDataOut = o;
                return toReturn;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object[] o;
                int toReturn = com.Progreso((object[])pDataIn, out o, ref pStError);
                pDataOut = o;
                return toReturn;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion

        #region KNmIsigoWCF Members

        public void Dispose()
        {
            // Before Set_Appserver there is no channel, so Dispose does nothing.
            if (com != null)
            {
                // A faulted WCF channel throws if closed, so it is aborted instead. A channel in
                // any other state is closed normally.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion KNmIsigoWCF Members            
    }
}
