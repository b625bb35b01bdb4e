/*
 * Exposes a remote application service to COM clients: each method forwards its call over a WCF
 * channel and turns service failures into COMException. Set_Appserver must run first, because it
 * creates the channel that every other method uses. ProgramLogin stores its input so that a lost
 * connection can be rebuilt later. On CommunicationException or TimeoutException, some methods
 * call InicializaServer, which reopens the channel with the saved endpoint, replays the saved
 * login and retries the call once; the other methods report the failure straight away. Object
 * parameters arrive from COM as variants and are cast to object[] to match the service contract.
 */
using Midas;
using System;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using KactusDiscovery;
using KNmRnenoBD.ServiceReference;
using System.Runtime.InteropServices;


namespace KNmRnenoBD
{
    /// <summary>
    /// The COM-visible contract of the wrapper; the fixed Guid keeps the interface identity stable
    /// for registered COM clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("58FEAC90-A9FA-49AC-B53D-01B49619A3D4")]
    public interface IKNmRneno
    {
        /// <summary>
        /// Must be called before any other member, since it creates the channel they all use.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);


        /// <summary>
        /// p_data_in must hold an object[]; the implementation returns 0 with the exception text in
        /// p_txtError when the connection fails, rather than throwing.
        /// </summary>
        int ProgramLogin(
              Object p_data_in,
          out Object p_data_out,
          out System.String p_txtError);

        /// <summary>
        /// A DBNull input is sent as a one-element array holding an empty string; any other input
        /// must be an object[].
        /// </summary>
        int Generic(
               Object pDataIN,
           out Object pDataOUT);

        System.DateTime BuscarFechaServidor();

        /// <summary>
        /// The code string is passed to the service unchanged.
        /// </summary>
        void ActualizarSalidas(
               String pStCodProg);

        /// <summary>
        /// pArrPrograma must be an object[]; pDataOUT receives the service's output array.
        /// </summary>
        void BuscarPathProgramaArreglo(
               Object pArrPrograma,
               String pStParams,
               String pStTipUsua,
               String pStCodUsua,
           out Object pDataOUT);

        /// <summary>
        /// pDataIN must be an object[]; the integer result is the service's reply, passed through
        /// as is.
        /// </summary>
        int GenerarRMT(
               Object pDataIN);

        void AsignaEmpresa(
               Object pDataIN);

        /// <summary>
        /// After a connection or timeout failure, the implementation reconnects and retries once
        /// before giving up.
        /// </summary>
        int EjecutarSQL(
               Object pDataIN,
            out Object pDataOUT,
            out String pStError);


    }


    /// <summary>
    /// AutoDual generates a dual class interface, so COM clients can bind early or late through the
    /// ProgId.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("000DFABD-5013-431D-82B2-C23AEE25FD0C"), ProgId("KNmRnenoBD.KNmRneno")]
    public class KNmRneno : IAppServer, IKNmRneno, IDisposable
    {
        /// <summary>
        /// The channel to the service; it stays null until Set_Appserver runs, and Set_Appserver
        /// replaces it on each reconnect.
        /// </summary>
        private IAppServerService com = null;
        /// <summary>
        /// The last login payload, kept so that InicializaServer can log in again after
        /// reconnecting.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// This field and g_Txterror receive the outputs of the replayed login in InicializaServer.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// The inactivity notice appended to the exception type name when a method reports a
        /// connection or timeout failure instead of retrying.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// This field and g_port keep the endpoint values from the last Set_Appserver call.
        /// </summary>
        private string g_host;
        private string g_port;
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so it must be caught first;
            // otherwise a service-side fault would trigger a reconnect instead of being reported.
            try
            {
                object rT_ApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so COM receives a null variant rather than
                // an empty one.
                return rT_ApplyUpdates == null ? DBNull.Value : rT_ApplyUpdates;
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once; this retry is outside the try, so a second failure
                // leaves the method as the raw exception.
                InicializaServer();
                object rT_ApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return rT_ApplyUpdates == null ? DBNull.Value : rT_ApplyUpdates;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object rT_ApplyUpdates = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return rT_ApplyUpdates == null ? DBNull.Value : rT_ApplyUpdates;
            }
            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + e2.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments into the shapes the contract expects: a string CommandText
        /// and an object[] of parameters.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // For example, a DBNull Params becomes "" here and is then wrapped below as { "" }.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] rsParams;
            if (Params is object[] && !(Params is DBNull))
            {
                rsParams = (object[])Params;
            }
            else
            {
                // A single non-array value, such as 5, is sent as the one-element array { 5 }.
                rsParams = new object[1];
                rsParams[0] = Params;
            }

            try
            {
                object rT_GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref rsParams, ref OwnerData);
                // Whatever the service writes back into rsParams, the caller's Params returns as
                // an empty string.
                Params = "";
                return rT_GetRecords;
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry reuses the same rsParams, which the failed call may already have
                // changed through the ref parameter.
                object rT_GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref rsParams, ref OwnerData);
                Params = "";
                return rT_GetRecords;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object rT_GetRecords = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref rsParams, ref OwnerData);
                Params = "";
                return rT_GetRecords;
            }
            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + e2.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] rsData;
            // The cast to object[] sits before the try, so a value that is not an array escapes as
            // InvalidCastException rather than COMException.
            if (!(Data is DBNull))
            {
                rsData = (object[])Data;
            }
            else
            {
                rsData = new object[1];
                rsData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, rsData);
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, rsData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + e2.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + e2.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + e2.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + e2.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, this one never reconnects; each failure is reported at
        /// once.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + e2.Message);
            }
        }

        public int ProgramLogin(Object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast so that InicializaServer can replay the login with exactly
                // what the caller passed.
                g_data_in = p_data_in;
                object[] rs_data_in = (object[])p_data_in;
                object[] rs_data_out;
                int rint = com.ProgramLogin(rs_data_in, out rs_data_out, out p_txtError);
                p_data_out = rs_data_out;
                return rint;
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException e)
            {
                // A failed connection yields 0, a non-array output and the error text.
                // InicializaServer only throws on a result of 1, so this case lets its retry go
                // ahead.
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
            catch (Exception e2)
            {
                throw new COMException(e2.Message);
            }
        }

        public int Generic(Object pDataIN, out object pDataOUT)
        {
            object[] rs_data_in;
            // DBNull becomes { "" }; any other value must already be an object[], or the cast
            // throws before the try.
            if (pDataIN is DBNull)
            {
                rs_data_in = new object[1];
                rs_data_in[0] = "";
            }
            else
            {
                rs_data_in = (object[])pDataIN;
            }

            try
            {
                object[] rs_data_out;
                int rint = com.Generic(rs_data_in, out rs_data_out);
                pDataOUT = rs_data_out;
                return rint;
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException e)
            {
                // No reconnect here: both connection and timeout failures surface as the type name
                // plus the inactivity notice.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + e2.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException e)
            {
                // This method and the ones below join the type name and the message with two
                // spaces.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + "  " + e2.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + "  " + e2.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] rs_ArrPrograma = (object[])pArrPrograma;
                object[] rs_DataOUT;
                com.BuscarPathProgramaArreglo(rs_ArrPrograma, pStParams, pStTipUsua, pStCodUsua, out rs_DataOUT);
                pDataOUT = rs_DataOUT;
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + "  " + e2.Message);
            }
        }

        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] rs_data_in = (object[])pDataIN;
                return com.GenerarRMT(rs_data_in);
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + "  " + e2.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] rs_data_in = (object[])pDataIN;
                com.AsignaEmpresa(rs_data_in);
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + "  " + e2.Message);
            }
        }

        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            try
            {
                object[] rs_data_in = (object[])pDataIN;
                object[] rs_data_out;
                int rint = com.EjecutarSQL(rs_data_in, out rs_data_out, out pStError);
                pDataOUT = rs_data_out;
                return rint;
            }
            catch (FaultException e1)
            {
                throw new COMException(e1.Message);
            }

            catch (CommunicationException)
            {

                // The input is cast again because the first attempt's locals are out of scope in
                // this handler.
                InicializaServer();
                object[] rs_data_in = (object[])pDataIN;
                object[] rs_data_out;
                int rint = com.EjecutarSQL(rs_data_in, out rs_data_out, out pStError);
                pDataOUT = rs_data_out;
                return rint;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] rs_data_in = (object[])pDataIN;
                object[] rs_data_out;
                int rint = com.EjecutarSQL(rs_data_in, out rs_data_out, out pStError);
                pDataOUT = rs_data_out;
                return rint;
            }

            catch (Exception e2)
            {
                throw new COMException(e2.GetType().FullName + "  " + e2.Message);
            }
        }

        /// <summary>
        /// Depends on an earlier Set_Appserver and ProgramLogin having stored the endpoint and
        /// login data; it rebuilds the channel and then replays the login on it.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // Only a result of 1 counts as a failed login; any other value lets the caller go on
            // to its retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Releases the previous channel, as Dispose does, and replaces it. The endpoint values are
        /// kept so InicializaServer can rebuild the same connection.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;
            // Must come before the assignment, because Dispose acts on whatever channel com holds
            // at the time.
            Dispose();
            // Builds a new channel from the two stored values; calls made before this line have no
            // channel to use.
            com = new ServiceWrapper<IAppServerService>(valueA, valueB).Channel;
        }

        public void Dispose()
        {
            // Before the first Set_Appserver, com is null and nothing happens.
            if (com != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead.
                // This relies on the channel also implementing ICommunicationObject.
                if ((com as ICommunicationObject).State == CommunicationState.Faulted)
                {
                    (com as ICommunicationObject).Abort();


                }
                else
                {
                    (com as ICommunicationObject).Close();
                }
            }
        }
    }
}
