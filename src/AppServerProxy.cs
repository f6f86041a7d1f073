/*
 * Exposes a remote application server to COM clients by forwarding each call over a WCF session
 * channel held in one field. Set_Appserver must run first to create that channel; ProgramLogin
 * then logs in and keeps its input so the login can be replayed. COM variants such as DBNull or a
 * single value are turned into the object[] arrays the contract expects. WCF errors come back to
 * callers as COMException. Some methods rebuild the channel through InicializaServer after a
 * communication error or timeout and retry the call once. Dispose closes the channel, or aborts it
 * if it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace AppServerClient
{
    /// <summary>
    /// COM clients bind to this interface through its fixed Guid, so changing the Guid or the order
    /// of its members changes what those clients see. Arrays cross as plain object parameters
    /// because COM passes them as variants.
    /// </summary>
    [Guid("DBDE4B7B-813D-4F32-9080-B243A17B940E"), ComVisible(true)]
    public interface IAppServerProxy
    {
        void Set_Appserver(string server, string service);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual makes COM generate a class interface that supports both late-bound and early-bound
    /// calls. The ProgId lets late-bound clients create the object by name.
    /// </summary>
    [Guid("025DA447-3209-49E9-AC05-D47AFC86ED5D"), ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KBpMzsalBD.KBpMzsal")]
    public class AppServerProxy : IAppServerProxy, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// This is the only channel to the server. It stays null until Set_Appserver runs, so any
        /// other call made before then fails with a NullReferenceException, which the general catch
        /// turns into a COMException.
        /// </summary>
        ServiceReference.IAppServerWcf com;
        /// <summary>
        /// This fixed text is appended to the exception type name when a communication error or
        /// timeout is reported without a retry.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// This is the input of the most recent ProgramLogin. InicializaServer passes it again when
        /// it reconnects.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Together with g_Txterror, this field receives the outputs of the replayed login.
        /// g_Txterror becomes the message of the COMException when that login fails.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// These fields keep the last endpoint arguments, so a reconnect goes to the same server
        /// and service.
        /// </summary>
        string g_server;
        string g_service;

        /// <summary>
        /// COM creates the object through this parameterless constructor. No channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public AppServerProxy()
        { }

        /// <summary>
        /// This method reconnects and logs in again. The contract requires a session, and a fresh
        /// channel starts a fresh session, so the login is repeated on it before the failed call is
        /// retried.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_service);
            // A result of 1 is a failed login: refused by the server, or a communication error or
            // timeout on the login call itself.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public void Set_Appserver(string server, string service)
        {
            g_server = server;
            g_service = service;
            // Each call makes a new channel and aborts the old one, which may be faulted. The
            // arguments are kept so InicializaServer can reconnect with the same values.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<ServiceReference.IAppServerWcf>(server, service).Channel;
        }

        #region IAppServer
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so it has to be caught first.
            // Server faults are then reported as a COMException and never retried.
            // TimeoutException is not a CommunicationException, so it needs its own catch.
            try
            { 
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result marshals to COM as an empty variant. DBNull.Value marshals as a
                // null variant instead.
                return result == null ? DBNull.Value : result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // If InicializaServer or the retried call throws, the exception leaves the method
                // as thrown. Sibling catch blocks do not handle exceptions raised inside a catch,
                // so it is not turned into a COMException here.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? DBNull.Value : result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result == null ? DBNull.Value : result;
            }
            catch (Exception ex)
            {
                // The type name and the message are joined with no separator, for example
                // "System.InvalidCastException" followed directly by the message text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract receives an empty string in place of a missing command text.
            if (CommandText == null)
                CommandText = "";

            // A DBNull Params becomes "" and is then wrapped in a one-element array, giving { ""
            // }. Any other non-array value is wrapped the same way, and an object[] passes through
            // unchanged.
            if (Params is DBNull)
                Params = "";

            object[] parametro;
            if (Params is object[])
                parametro = (object[])Params;
            else
                parametro = new object[] { Params };


            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametro, ref OwnerData);
                // The caller's ref argument is reset to an empty string. Values the server wrote
                // back into parametro are not copied to it.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametro, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametro, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parametro;
            // Any non-DBNull Data must already be an object[]. The cast runs before the try, so a
            // wrong type surfaces as an InvalidCastException, not a COMException.
            if (!(Data is DBNull))
                parametro = (object[])Data;
            else
                parametro = new object[] { "" };

            try
            {
                return com.AS_DataRequest(ProviderName, parametro);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parametro);
            }
            catch (TimeoutException te)
            {
                // In this method a timeout is not retried. Only a communication error leads to a
                // reconnect.
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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
            catch (CommunicationException)
            {
                // Only one retry is made. A second communication error from this call escapes
                // unconverted.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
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
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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
            catch (CommunicationException ex)
            {
                // AS_Execute never reconnects. A communication error becomes a COMException with
                // the WCF message, and the fixed inactivity text is not added.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region FuncionGenericaMetodos

        private void OnChannelFaulted(object sender, EventArgs e)
        { }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so it is kept for replay even when this
                // login fails.
                g_data_in = p_data_in;
                object[] dataOUT;
                // A non-array p_data_in throws InvalidCastException inside the try. The last catch
                // reports it as a COMException that carries only the message.
                int result = com.ProgramLogin((object[])p_data_in, out dataOUT, out p_txtError);
                p_data_out = dataOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication errors and timeouts do not throw. The method returns 1, sets
                // p_data_out to the boxed integer 0, and puts the exception message in p_txtError.
                // InicializaServer depends on this return value of 1.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIN;
            // A DBNull input becomes the one-element array { "" }. Any other value must be an
            // object[], and the cast runs outside the try.
            if (pDataIN is DBNull)
                dataIN = new object[] { "" };
            else
                dataIN = (object[])pDataIN;

            try
            {
                object[] dataOUT;
                int result = com.Generic(dataIN, out dataOUT);
                pDataOUT = dataOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic never reconnects. Both a communication error and a timeout become a
                // COMException with the fixed inactivity text.
                throw new COMException(ex.GetType().FullName + this.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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
            catch (CommunicationException ex)
            {
                // From here on, the methods put two spaces between the type name and the message,
                // unlike the AS_ methods.
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + this.Message);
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + this.Message);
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
                object[] pOutput;
                // The program array is cast inside the try, so a wrong type is reported as a
                // COMException through the last catch.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pOutput);
                pDataOUT = pOutput;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + this.Message);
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {            
            try
            {
                object[] respuesta;
                // The input is cast inside the try, so an InvalidCastException goes to the general
                // catch and is not retried.
                int result = com.EjecutarSQL((object[])pDataIN, out respuesta, out pStError);
                pDataOUT = respuesta;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // After a reconnect the same pDataIN is sent again. Like the other retries, this
                // call is not wrapped, so its exceptions reach the caller unchanged.
                InicializaServer();
                object[] respuesta;
                int result = com.EjecutarSQL((object[])pDataIN, out respuesta, out pStError);
                pDataOUT = respuesta;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] respuesta;
                int result = com.EjecutarSQL((object[])pDataIN, out respuesta, out pStError);
                pDataOUT = respuesta;
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead. The
                // field is not cleared, so the old channel stays referenced after Dispose.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((System.ServiceModel.ICommunicationObject)com).Close();
            }
        }
        #endregion
    }
}
