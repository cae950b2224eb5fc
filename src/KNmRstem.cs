/*
 * Exposes a COM-visible object that forwards each call from a COM client to a WCF service channel
 * held in the com field, and turns WCF errors into COMException. Set_Appserver must run first: it
 * saves the server and service names and builds the channel, and until then each forwarding call
 * fails on a null channel. ProgramLogin keeps its input in g_data_in so that InicializaServer can
 * rebuild the channel and log in again with the same data. Some methods call InicializaServer and
 * retry once after a communication error or timeout, while the rest only rethrow. Dispose closes
 * or aborts the channel.
 */
using System;
using System.Reflection;
using System.Security.Policy;
using System.Xml.Serialization;


[assembly: AssemblyVersion("1.0.0.0")]
namespace KNmRstemBD
{
    /// <summary>
    /// COM-visible contract with a fixed GUID, so COM clients keep binding to the same interface
    /// identity; early-bound clients also depend on the member order, so reordering or renaming
    /// members breaks them.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("9C5A1066-AE04-430C-9631-939900A97581")]
    public interface IKNmRstem
    {
        /// <summary>
        /// Must be called before any other member, because it creates the channel that all of them
        /// use.
        /// </summary>
        void Set_Appserver(String valueA, String valueB);
        /// <summary>
        /// Returns the service's status code; InicializaServer treats 1 as a failed login.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);

    }

    /// <summary>
    /// AutoDual also publishes the class's public members through a generated dual class interface,
    /// and the ProgId lets late-bound clients create the object by name.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.ProgId("KNmRstemBD.KNmRstem")]
    [System.Runtime.InteropServices.Guid("F5FD509A-FD23-4E13-8156-0AC5D3BCF3DB")]
    public class KNmRstem : IKNmRstem, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Inactivity text, meaning the session timed out and the user must log in again; it is
        /// appended to the exception type name when a call fails with a timeout or, in some
        /// methods, a communication error.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation needs this public parameterless constructor; com stays null until
        /// Set_Appserver runs.
        /// </summary>
        public KNmRstem()
        {
        }

        /// <summary>
        /// Channel used by every forwarding method. It is replaced whenever Set_Appserver runs,
        /// including during InicializaServer.
        /// </summary>
        private ServiceReference.IAppServerWcf com = null;

        /// <summary>
        /// Last payload given to ProgramLogin, replayed by InicializaServer when it reconnects.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Output slot for the replayed login; nothing else reads it.
        /// </summary>
        private Object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Arguments from the last Set_Appserver call, saved so InicializaServer can rebuild the
        /// channel with the same names.
        /// </summary>
        private String g_servidor;
        private String g_servicio;

        /// <summary>
        /// Rebuilds the channel and logs in again with the saved payload. Set_Appserver and
        /// ProgramLogin must both have run before, or it rebuilds from null values.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(this.g_servidor, this.g_servicio);
            // ProgramLogin returns 0 when the login call itself hits a communication error or
            // timeout, so in that case nothing is thrown here and the caller's retry goes ahead on
            // the new channel.
            if (this.ProgramLogin(this.g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Forwards the update delta, reconnecting and retrying once after a communication error or
        /// timeout.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, 
            ref object OwnerData)
        {
            try
            {
                object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // COM callers get DBNull.Value rather than a null reference when the service
                // returns nothing.
                if (retorno == null) return System.DBNull.Value;
                return retorno;
            }
            catch (System.ServiceModel.FaultException objError)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // ahead of the CommunicationException one; otherwise a fault reported by the
                // service would trigger a reconnect and a resend.
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                // Any exception from this second attempt leaves the method as it is, not wrapped
                // in COMException.
                this.InicializaServer();
                object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retorno == null) return System.DBNull.Value;
                return retorno;
            }
            catch (System.TimeoutException objError)
            {
                this.InicializaServer();
                object retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retorno == null) return System.DBNull.Value;
                return retorno;
            }
            catch (System.Exception objError)
            {
                // The type name is joined to the message with no separator.
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + objError.Message);
            }
        }

        /// <summary>
        /// Reshapes the COM arguments into the array the service contract needs, then forwards them
        /// with one retry after a communication error or timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, 
            ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            // DBNull cannot be sent as a parameter, so it becomes an empty string, which the next
            // step wraps.
            if (Params is System.DBNull) Params = "";
            object[] parametros;
            // An array passes through unchanged; any other value is wrapped as a one-element
            // array, so DBNull ends up as {""} and 5 as {5}.
            if (Params is object[] && (!(Params is System.DBNull))) parametros = (object[])Params;
            else
            {
                parametros = new object[1];
                parametros[0] = Params;
            }
            try
            {
                object valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, 
                    ref parametros, ref OwnerData);
                // The caller's Params always comes back as an empty string; the parameters the
                // service hands back in parametros are not copied to it.
                Params = "";
                return valor;
            }
            catch (System.ServiceModel.FaultException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                this.InicializaServer();
                object valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, 
                    ref parametros, ref OwnerData);
                Params = "";
                return valor;
            }
            catch (System.TimeoutException objError)
            {
                this.InicializaServer();
                object valor = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, 
                    ref parametros, ref OwnerData);
                Params = "";
                return valor;
            }
            catch (System.Exception objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + objError.Message);
            }
        }

        /// <summary>
        /// Forwards a provider data request, reconnecting and retrying once only after a
        /// communication error; a timeout is reported with the inactivity text.
        /// </summary>
        public object AS_DataRequest(string ProviderName, Object Data)
        {
            if (!(Data is System.DBNull))
            {
                // This cast runs before the try, so non-array Data raises InvalidCastException
                // directly instead of a COMException.
                object[] parametros = (object[])Data;
                try
                { return com.AS_DataRequest(ProviderName, parametros); }
                catch (System.ServiceModel.FaultException objError)
                {
                    throw new System.Runtime.InteropServices.COMException(objError.Message);
                }
                catch (System.ServiceModel.CommunicationException objError)
                {
                    this.InicializaServer();
                    return com.AS_DataRequest(ProviderName, parametros);
                }
                catch (System.TimeoutException objError)
                {
                    // The type name is joined straight to the inactivity text, with no separator.
                    throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + Message);
                }
                catch (System.Exception objError)
                {
                    throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + objError.Message);
                }
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                object[] parametros = new object[1];
                parametros[0] = "";
                try
                { return com.AS_DataRequest(ProviderName, parametros); }
                catch (System.ServiceModel.FaultException objError)
                {
                    throw new System.Runtime.InteropServices.COMException(objError.Message);
                }
                catch (System.ServiceModel.CommunicationException objError)
                {
                    this.InicializaServer();
                    return com.AS_DataRequest(ProviderName, parametros);
                }
                catch (System.TimeoutException objError)
                {
                    throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + Message);
                }
                catch (System.Exception objError)
                {
                    throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + objError.Message);
                }
            }
        }
        /// <summary>
        /// Same error handling as AS_DataRequest: one reconnect and retry after a communication
        /// error, inactivity text after a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            { return com.AS_GetProviderNames(); }
            catch (System.ServiceModel.FaultException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                this.InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + Message);
            }
            catch (System.Exception objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + objError.Message);
            }
        }
        /// <summary>
        /// Forwards the parameter request with OwnerData passed by reference, using the same
        /// one-retry rule after communication errors only.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            { return com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (System.ServiceModel.FaultException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                this.InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + Message);
            }
            catch (System.Exception objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + objError.Message);
            }
        }
        /// <summary>
        /// Forwards a row request, using the same one-retry rule after communication errors only.
        /// </summary>
        public object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref object OwnerData)
        {
            try
            { return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (System.ServiceModel.FaultException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                this.InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + Message);
            }
            catch (System.Exception objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + objError.Message);
            }
        }

        /// <summary>
        /// Forwards a command without any retry; a communication error becomes a COMException
        /// carrying only its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            { com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
            catch (System.ServiceModel.FaultException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.TimeoutException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + Message);
            }
            catch (System.Exception objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + objError.Message);
            }
        }

        /// <summary>
        /// Logs in through the service and returns its status code. Communication errors and
        /// timeouts are reported through the out values instead of being thrown.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast, so the payload is kept even if the cast then fails.
                g_data_in = p_data_in;
                Object[] parameters = (Object[])p_data_in;
                Object[] retorno;
                int val = com.ProgramLogin(parameters, out retorno, out p_txtError);
                p_data_out = retorno;
                return val;
            }
            catch (System.ServiceModel.FaultException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                // On a lost connection or timeout the caller gets a boxed 0 as data, the error
                // text, and status 0.
                p_data_out = 0;
                p_txtError = objError.Message;
                return 0;
            }
            catch (System.TimeoutException objError)
            {
                p_data_out = 0;
                p_txtError = objError.Message;
                return 0;
            }
            catch (System.Exception objError)
            {
                // Unlike most other methods, only the message is passed on, without the exception
                // type name.
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
        }
        /// <summary>
        /// Forwards a general request with no retry. DBNull becomes {""}; any other input must be
        /// an object array, and since that cast runs before the try, a bad type surfaces as
        /// InvalidCastException.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] arreglo;
            if (pDataIN is System.DBNull)
            {
                arreglo = new Object[1];
                arreglo[0] = "";
            }
            else arreglo = (Object[])pDataIN;
            try
            {
                Object[] retorno;
                int val = com.Generic(arreglo, out retorno);
                pDataOUT = retorno;
                return val;
            }
            catch (System.ServiceModel.FaultException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                // No reconnect here; both communication errors and timeouts report the type name
                // followed by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + Message);
            }
            catch (System.TimeoutException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + Message);
            }
            catch (System.Exception objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + objError.Message);
            }
        }

        /// <summary>
        /// Returns the service's date and time with no retry; in this method and the ones below,
        /// the error text joins the type name and message with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + Message);
            }
            catch (System.Exception objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + objError.Message);
            }
        }

        /// <summary>
        /// Forwards the program code with no retry and returns nothing.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            { com.ActualizarSalidas(pStCodProg); }
            catch (System.ServiceModel.FaultException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + Message);
            }
            catch (System.Exception objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + objError.Message);
            }
        }

        /// <summary>
        /// Forwards the program array and user details and hands back the result array, with no
        /// retry.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument is reported as a
                // COMException whose text starts with System.InvalidCastException.
                object[] arPrograma = (object[])pArrPrograma;
                object[] retorno;
                com.BuscarPathProgramaArreglo(arPrograma, pStParams, pStTipUsua, pStCodUsua, out retorno);
                pDataOUT = retorno;
            }
            catch (System.ServiceModel.FaultException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + Message);
            }
            catch (System.Exception objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + objError.Message);
            }
        }

        /// <summary>
        /// Sends the array and returns the service's integer result, with no retry.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] arreglo = (object[])pDataIN;
                return com.GenerarRMT(arreglo);
            }
            catch (System.ServiceModel.FaultException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + Message);
            }
            catch (System.Exception objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + objError.Message);
            }
        }

        /// <summary>
        /// Sends the array with no retry and returns nothing.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arreglo = (object[])pDataIN;
                com.AsignaEmpresa(arreglo);
            }
            catch (System.ServiceModel.FaultException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + Message);
            }
            catch (System.Exception objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + objError.Message);
            }

        }

        /// <summary>
        /// Runs the request through the service, returning its status code plus the output array
        /// and error text. It reconnects and retries once after a communication error or timeout.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] arreglo = (object[])pDataIN;
                object[] arOut;
                int valor = com.EjecutarSQL(arreglo, out arOut, out pStError);
                pDataOUT = arOut;
                return valor;
            }
            catch (System.ServiceModel.FaultException objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.Message);
            }
            catch (System.ServiceModel.CommunicationException objError)
            {
                this.InicializaServer();
                // The array is cast again because the variable from the try block is out of scope
                // in this catch.
                object[] arreglo = (object[])pDataIN;
                object[] arOut;
                int valor = com.EjecutarSQL(arreglo, out arOut, out pStError);
                pDataOUT = arOut;
                return valor;
            }
            catch (System.TimeoutException objError)
            {
                this.InicializaServer();
                object[] arreglo = (object[])pDataIN;
                object[] arOut;
                int valor = com.EjecutarSQL(arreglo, out arOut, out pStError);
                pDataOUT = arOut;
                return valor;
            }
            catch (System.Exception objError)
            {
                throw new System.Runtime.InteropServices.COMException(objError.GetType().FullName + "  " + objError.Message);
            }
        }
       
        #region IDisposable Members

        /// <summary>
        /// Saves both names for later reconnects and replaces the channel with a new one built from
        /// them.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
            g_servidor = valueA;
            g_servicio = valueB;
            this.com = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServerWcf>(valueA, valueB).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Aborts a faulted channel, because closing a faulted WCF channel throws; a channel in any
        /// other state is closed. Nothing happens if Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)this.com).Abort();
                else
                    ((System.ServiceModel.ICommunicationObject)this.com).Close();

        }

        #endregion
    }
}
