/*
 * Exposes a COM object that forwards each call from a COM client to a remote WCF service through
 * the channel held in com, converting COM-style arguments such as DBNull or single values into the
 * object[] the service contract expects. Set_Appserver must run first, because it records server
 * and port and builds the channel. ProgramLogin then stores its input so that InicializaServer can
 * rebuild the channel and log in again. On a CommunicationException or TimeoutException some
 * methods call InicializaServer and repeat the call once, while others turn the failure into a
 * COMException. Other exceptions reach the client as a COMException, and Dispose closes or aborts
 * the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KNmBasirBD
{
    /// <summary>
    /// AutoDual exposes the class's public members to COM through a dual interface, and the ProgId
    /// lets COM clients create the object by name. COM clients that are bound to this GUID depend
    /// on it staying the same.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("90DBF3AD-205C-48AB-A4C8-AAA177AFDC5D")]
    [ProgId("KNmBasirBD.KNmBasir")]
	public class KNmBasir  : KNmBasirBD.IKNmBasir, Midas.IAppServer, IDisposable
	{
        /// <summary>
        /// Client channel to the service, null until Set_Appserver runs. A service method called
        /// before that fails with a NullReferenceException, which the general handler wraps in a
        /// COMException.
        /// </summary>
        ServiceReference.IKNmBasirWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call, which InicializaServer sends again when it logs in
        /// after a failed call.
        /// </summary>
        object g_data_in = null;
        /// <summary>
        /// Receive the outputs of that repeated login; InicializaServer uses g_Txterror as the
        /// COMException message when the login returns 1.
        /// </summary>
        object g_data_out = null;
        string g_Txterror = null;
        /// <summary>
        /// Server and port are kept so that InicializaServer can build a new channel to the same
        /// endpoint.
        /// </summary>
        string g_Servidor;
        string g_Puerto;
        /// <summary>
        /// Text appended to the exception type name when a timeout or communication failure is
        /// reported instead of retried.
        /// </summary>
        string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmBasir()
        {
        }

        /// <summary>
        /// Rebuilds the channel to the stored endpoint and repeats the last login, so the retry
        /// that follows runs on a fresh session. A return of 1 throws. A communication failure or
        /// timeout during this login makes ProgramLogin return 0, so nothing is thrown here and the
        /// caller goes on to retry on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {

            g_Servidor = pStServidor;
            g_Puerto = pStPuerto;
            
            // Replaces any earlier channel reference with the Channel of a new ServiceWrapper for
            // this server and port.
            com = (new ServiceWrapper<ServiceReference.IKNmBasirWCF>(pStServidor, pStPuerto)).Channel;

        }
        #region IAppServer Members

        /// <summary>
        /// Forwards the update delta to the service. On a CommunicationException or
        /// TimeoutException it reconnects through InicializaServer and sends the same arguments
        /// once more. An exception from that second attempt is not caught by the sibling handlers
        /// and reaches the caller unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object loRetval = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result becomes DBNull.Value, so the COM caller receives a database null
                // instead of an empty reference.
                if(loRetval == null)
                    return DBNull.Value;
                return loRetval;
            }
            catch (FaultException pFault)
            {
                // FaultException derives from CommunicationException, so its handler must stay
                // above that one; a fault raised by the server is reported, never retried.
                throw new COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object loRetval = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (loRetval == null)
                    return DBNull.Value;
                return loRetval;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object loRetval = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (loRetval == null)
                    return DBNull.Value;
                return loRetval;
            }
            catch (Exception ex)
            {
                // The message is the full type name joined directly to the exception text with no
                // separator, for example System.InvalidCastException followed at once by its
                // message.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            //control para que el command text nunca sea null
            if (CommandText == null)
                CommandText = "";
            // A DBNull Params becomes an empty string, which the next step wraps, so the service
            // receives an array holding one empty string.
            if (Params is System.DBNull)
                Params = "";

            object[] parametros;

            // An object[] is passed through unchanged, and any other single value is wrapped, so
            // Params = 5 reaches the service as a one-element array holding 5.
            if (Params is object[] && !(Params is System.DBNull))
                parametros = (object[])Params;
            else
            {
                parametros = new object[1];
                parametros[0] = Params;
            }

            try
            {
                object loRetval = com.AS_GetRecords(ProviderName,Count, out RecsOut, Options, CommandText, ref parametros,ref OwnerData);
                // Params is reset to an empty string after the call, so the caller gets back an
                // empty string rather than the parametros array passed by ref.
                Params = "";

                return loRetval;
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                // Reconnects and retries once with the same parametros and CommandText, as
                // AS_ApplyUpdates does.
                InicializaServer();
                object loRetval = com.AS_GetRecords(ProviderName, Count, out RecsOut, 
                    Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return loRetval;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object loRetval = com.AS_GetRecords(ProviderName, Count, out RecsOut, 
                    Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return loRetval;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the two methods above, only a CommunicationException leads to a reconnect and
        /// retry; a timeout is reported to the client with MensajeInactividad.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parametros;
            // This cast runs outside the try block, so a Data value that is neither DBNull nor
            // object[] raises InvalidCastException unwrapped. DBNull is replaced by an array
            // holding one empty string.
            if (!(Data is System.DBNull))
                parametros = (object[])Data;
            else
            {
                parametros = new object[1];
                parametros[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parametros);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once on a CommunicationException; timeouts are not retried.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same retry rule as AS_GetProviderNames, with OwnerData passed by ref again on the second
        /// attempt.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName,ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Same single retry on a CommunicationException only.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType,ref OwnerData);
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// No failure is retried here. A communication failure becomes a COMException carrying only
        /// its message, and a timeout carries the type name plus MensajeInactividad.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Saves the raw input before the cast so that InicializaServer can repeat this login. A
        /// non-array input makes the cast throw InvalidCastException, which the last handler turns
        /// into a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] parametros = (object[])p_data_in;
                object[] lData_salida;
                int lRetval = com.ProgramLogin( parametros, out lData_salida, out p_txtError);
                p_data_out = lData_salida;
                return lRetval;
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                // A communication failure or timeout is not thrown. The method returns 0, with
                // p_data_out set to 0 and the exception text in p_txtError; InicializaServer
                // treats only a return of 1 as a failed login.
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
            catch (Exception ex)
            {
                // This handler uses only the message, without the type name that most other
                // handlers in the class prepend.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }
        /// <summary>
        /// DBNull input becomes a one-element array holding an empty string, as in AS_DataRequest.
        /// This method never retries: both communication failures and timeouts reach the client as
        /// the type name plus MensajeInactividad.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] parametros;
            if (pDataIN is System.DBNull)
            {
                parametros = new object[1];
                parametros[0] = "";
            }
            else parametros = (object[])pDataIN;

            try
            {
                object[] lData_salida;
                int lRetval = com.Generic( parametros, out lData_salida);
                pDataOUT = lData_salida;
                return lRetval;
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Returns the date and time from the server. Failures are never retried, and here and in
        /// the methods that follow the messages put two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast runs inside the try, so a non-array pArrPrograma surfaces as a COMException;
        /// the service's output array is handed back through pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] parametros = (object[])pArrPrograma;
                object[] lParam_salida;
                com.BuscarPathProgramaArreglo(parametros, pStParams, pStTipUsua, pStCodUsua, out lParam_salida);
                pDataOUT = lParam_salida;
                return;
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result for the given object[] arguments, with no retry on
        /// any failure.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] parametros = (object[])pDataIN;
                return com.GenerarRMT(parametros);
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] parametros = (object[])pDataIN;
                com.AsignaEmpresa(parametros);
                return;
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like AS_ApplyUpdates, this method reconnects and repeats the call once on a
        /// CommunicationException or TimeoutException. The handlers cast pDataIN again because the
        /// locals of the try block are out of scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {
                object[] parametros = (object[])pDataIN;
                object[] lData_salida;
                int lRetval=com.EjecutarSQL(parametros, out lData_salida, out pStError);
                pDataOUT = lData_salida;
                return lRetval;
            }
            catch (FaultException pFault)
            {
                throw new System.Runtime.InteropServices.COMException(pFault.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object[] parametros = (object[])pDataIN;
                object[] lData_salida;
                int lRetval = com.EjecutarSQL(parametros, out lData_salida, out pStError);
                pDataOUT = lData_salida;
                return lRetval;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object[] parametros = (object[])pDataIN;
                object[] lData_salida;
                int lRetval = com.EjecutarSQL(parametros, out lData_salida, out pStError);
                pDataOUT = lData_salida;
                return lRetval;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        #region IDisposable Members

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes the channel if there is one, or aborts it when it is Faulted, because Close on a
        /// faulted WCF channel throws. The casts rely on the channel object also implementing
        /// IClientChannel, as WCF client channels do.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }
        #endregion
    }
}
