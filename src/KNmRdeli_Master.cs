/*
 * Forwards the IAppServer provider calls and the Rdeli operations to the session channel held in
 * com, turning DBNull or single values into the object arrays the service contract takes.
 * Set_Appserver and ProgramLogin must run first, since the channel and the saved login input come
 * from them. A FaultException becomes a COMException with the server's message, and other errors
 * become a COMException prefixed by the exception type name. Some methods rebuild the session
 * through InicializaServer after a CommunicationException or TimeoutException and repeat the call
 * once; the others report the inactivity message instead.
 */
using System;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace KNmRdeliBD
{
    public partial class KNmRdeli : IAppServer
    {
        #region Interfaz IAppServer

        /// <summary>
        /// Applies a delta through the service; the CommunicationException and TimeoutException
        /// handlers both reconnect and resend the same delta once.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref Object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must stay before
            // the CommunicationException catch, or server faults would trigger a reconnect instead
            // of being reported.
            try
            {
                object Response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result becomes DBNull.Value, so the COM caller gets a database null
                // rather than a null reference.
                return (Response == null) ? DBNull.Value : Response;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // InicializaServer rebuilds the channel with the saved Set_Appserver values and
                // logs in again with the saved ProgramLogin input, throwing a COMException if the
                // login returns 1. An exception from the repeated call is not caught by the later
                // catch blocks and reaches the caller unchanged.
                InicializaServer();
                object Response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return (Response == null) ? DBNull.Value : Response;

            }
            catch (TimeoutException)
            {
                InicializaServer();
                object Response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return (Response == null) ? DBNull.Value : Response;
            }
            catch (Exception e)
            {
                // Type name and message are joined with no separator, for example
                // System.InvalidCastException followed directly by the cast message.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before calling the service: a null CommandText becomes an
        /// empty string and Params always reaches the service as an object array.
        /// </summary>
        public Object AS_GetRecords(String ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, String CommandText, ref Object Params, ref Object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // DBNull is first replaced by an empty string, which the next step wraps, so DBNull
            // ends up as a one-element array holding an empty string.
            if (Params is DBNull)
                Params = "";

            object[] param;
            // Only a real object array is passed through unchanged.
            if (Params is object[])
                param = (object[])Params;
            else
            {
                // Any other single value, for example the integer 5, is wrapped as the one-element
                // array {5}.
                param = new object[1];
                param[0] = Params;
            }

            try
            {
                object oResponse = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                // The caller's Params is reset to an empty string after a successful call;
                // whatever the service sent back through param is not copied to it.
                Params = "";
                return oResponse;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the call once with the same normalized arguments; the
                // timeout handler below does the same.
                InicializaServer();
                object oResponse = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return oResponse;

            }
            catch (TimeoutException)
            {
                InicializaServer();
                object oResponse = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return oResponse;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public Object AS_DataRequest(String ProviderName, Object Data)
        {
            // Data must be DBNull or an object array: the cast runs before the try, so any other
            // type raises InvalidCastException directly instead of a COMException.
            object[] informacion;
            if (!(Data is DBNull))
                informacion = (object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding an empty string, as AS_GetRecords
                // and Generic also do.
                informacion = new object[1];
                informacion[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, informacion);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // Only a broken connection reconnects and retries; a timeout here is reported to
                // the caller as the inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, informacion);

            }
            catch (TimeoutException TE)
            {
                // The message is the type name followed directly by InactivityMessage, for example
                // System.TimeoutException and then the inactivity text.
                throw new COMException(TE.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();

            }
            catch (TimeoutException TE)
            {
                throw new COMException(TE.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference to the service, and the value the service leaves in it
        /// is handed back to the caller, also on the retried call.
        /// </summary>
        public Object AS_GetParams(String ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (TimeoutException TE)
            {
                throw new COMException(TE.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public Object AS_RowRequest(String ProviderName, Object Row, Int32 RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (TimeoutException TE)
            {
                throw new COMException(TE.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// AS_Execute never reconnects: a CommunicationException is reported with only its message,
        /// without the type name.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException CE)
            {
                throw new COMException(CE.Message);
            }
            catch (TimeoutException TE)
            {
                throw new COMException(TE.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        #endregion
        #region Rdeli public Methods

        /// <summary>
        /// Operacion por medio del cual se envia la autenticación hacia el servidor.
        /// </summary>
        /// <returns>El código de respuesta del servidor, o 0 si no hubo comunicación.</returns>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            // g_data_in is stored before the cast, so InicializaServer replays this input on later
            // reconnects even when the cast then fails.
            try
            {
                g_data_in = p_data_in;
                // p_data_in must be an object array; otherwise the InvalidCastException reaches
                // the last handler and becomes a COMException with only its message.
                object[] _data_in = (object[])p_data_in;
                object[] _data_out;
                int _return = com.ProgramLogin(_data_in, out _data_out, out p_txtError);
                p_data_out = _data_out;
                return _return;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException CE)
            {
                // A communication failure or timeout does not throw: the method returns 0, with
                // p_data_out set to a boxed 0 and the exception message in p_txtError.
                // InicializaServer treats only 1 as an authentication error, so this 0 does not
                // make it throw.
                p_data_out = 0;
                p_txtError = CE.Message;
                return 0;
            }
            catch (TimeoutException TE)
            {
                p_data_out = 0;
                p_txtError = TE.Message;
                return 0;
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes a one-element array holding an empty string; any other input must
        /// already be an object array.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;

            // This conversion sits before the try, so a wrong input type raises
            // InvalidCastException rather than a COMException.
            if (pDataIN is DBNull)
            {
                pData = new object[1];
                pData[0] = "";
            }
            else
                pData = (object[])pDataIN;

            try
            {
                object[] _data_out;
                int _retorno = com.Generic(pData, out _data_out);
                pDataOUT = _data_out;
                return _retorno;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException CE)
            {
                // Generic never reconnects: both a broken connection and a timeout are reported as
                // the type name followed by the inactivity message.
                throw new COMException(CE.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException TE)
            {
                throw new COMException(TE.GetType().FullName + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Failures are reported without reconnecting, with two spaces between the type name and
        /// the message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException CE)
            {
                throw new COMException(CE.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException TE)
            {
                throw new COMException(TE.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Passes pStCodProg to the service unchanged; no reconnect is attempted on failure.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException CE)
            {
                throw new COMException(CE.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException TE)
            {
                throw new COMException(TE.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        /// <summary>
        /// The cast of pArrPrograma sits inside the try, so a non-array value is reported as a
        /// COMException of the form type name, two spaces, message.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] _data_out;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out _data_out);
                pDataOUT = _data_out;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException CE)
            {
                throw new COMException(CE.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException TE)
            {
                throw new COMException(TE.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result as is; pDataIN must be an object array, as in
        /// AsignaEmpresa below.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] _pDataIN = (object[])pDataIN;
                return com.GenerarRMT(_pDataIN);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException CE)
            {
                throw new COMException(CE.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException TE)
            {
                throw new COMException(TE.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] _pDataIN = (object[])pDataIN;
                com.AsignaEmpresa(_pDataIN);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException CE)
            {
                throw new COMException(CE.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException TE)
            {
                throw new COMException(TE.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        #region EjecutarSQL

        /// <summary>
        /// Returns the service's integer result, with pDataOUT and pStError filled by the service.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // A failed cast lands in the last handler and becomes a COMException with the type
                // name, two spaces and the message.
                object[] _pDataIN = (object[])pDataIN;

                object[] _pDataOUT;
                int result = com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return result;
            }
            catch (FaultException fe)
            {

                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects through InicializaServer and sends the request once more; the input
                // is cast again because the variables declared in the try are out of scope here.
                InicializaServer();
                object[] _pDataIN = (object[])pDataIN;

                object[] _pDataOUT;
                int result = com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return result;
            }
            catch (TimeoutException)
            {
                // A timeout is handled exactly like a broken connection, reconnecting and
                // repeating the call once.
                InicializaServer();
                object[] _pDataIN = (object[])pDataIN;

                object[] _pDataOUT;
                int result = com.EjecutarSQL(_pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion
    }
}
