/*
 * Exposes a WCF service to COM clients by forwarding the IAppServer provider calls and the
 * IKNmProvs operations to a channel held in com. Variant-style arguments such as DBNull or plain
 * objects are turned into the object arrays the contract expects, and most failures are rethrown
 * as COMException. Set_Appserver must run first, because it builds the channel and keeps the two
 * values used to rebuild it. ProgramLogin keeps its input in g_data_in. After a communication
 * failure, several methods call InicializaServer, which replays Set_Appserver and that login, and
 * then repeat their call once on the new channel. Dispose closes the channel, or aborts it if it
 * is faulted.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;

namespace KNmProvsBD
{   [Guid("2F9B74C4-2AD7-468B-A700-50D37504D4B6")]
    [ComVisible(true)]
    public interface IKNmProvs
    {  
        /// <summary>
        /// Every other member uses the channel this creates, so it must be called before them; the
        /// two values are also kept so the channel can be rebuilt later.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// The returned status is checked by InicializaServer, which treats 1 as a failed login and
        /// throws with the error text from the third argument.
        /// </summary>
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }


    [Guid("73CE5B68-B504-4A46-A694-5AA3C8702A2F"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), ProgId("KNmProvsBD.KNmProvs")]
    public class KNmProvs : IKNmProvs, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The WCF channel proxy; it is null until Set_Appserver runs and is replaced on each
        /// reconnect, so later calls always use the newest channel.
        /// </summary>
        ServiceReference.IProviderContract com;
        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can log in again on a
        /// rebuilt channel; the two fields below receive that replayed login's outputs.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror; 
        /// <summary>
        /// Values last passed to Set_Appserver, reused by InicializaServer to rebuild the channel.
        /// </summary>
        string g_valueA;
        string g_valueB;
        
        /// <summary>
        /// Appended after the exception type name when a timeout, or in several methods a
        /// communication failure, is reported to the COM caller.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";     

         /// <summary>
         /// Rebuilds the channel from the stored values, then logs in again with the stored input,
         /// because the new channel does not carry the earlier login.
         /// </summary>
         private void InicializaServer()
        {
             Set_Appserver(g_valueA, g_valueB);
             // A communication failure or timeout during this login makes ProgramLogin return 0
             // and put the message in g_Txterror, so nothing is thrown here and the caller's retry
             // still goes ahead.
             if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) throw new COMException(g_Txterror);
        }

        /// <summary>
        /// A null result from the service is replaced with DBNull.Value, so a COM client receives a
        /// null variant instead of an empty reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object pDataOUT;

            try
            {
                pDataOUT = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (pDataOUT == null) return DBNull.Value;
                else return pDataOUT;

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // The channel is rebuilt and the login replayed before the delta is sent a second
                // time.
                InicializaServer();
                pDataOUT = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (pDataOUT == null) return DBNull.Value; 
                else return pDataOUT;
            }
            catch (System.TimeoutException ex)
            {
                // The server may already have applied the delta, so it is not sent again.
                InicializaServer();
                // The type name and Message are joined with no separator, so the text reads as
                // "System.TimeoutException" followed directly by the inactivity message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText becomes an empty string. A DBNull Params becomes "", so the code
            // below wraps it in a one-element array.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            object[] Data;
            // An object array is passed through as it is; any other value is wrapped, so Params =
            // 5 becomes Data = {5}, and a DBNull input becomes {""}.
            if (Params is object[] && (Params is DBNull == false)) Data = (object[])Params;
            else
            {
                Data = new object[1];
                Data[0] = Params;
            }
            object pDataOUT;

            try
            {
                pDataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Data, ref OwnerData);
                // Whatever the server writes back into Data is not copied to the caller; on
                // success the caller's Params always comes back as an empty string.
                Params = "";
                return pDataOUT;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                pDataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Data, ref OwnerData);
                Params = "";
                return pDataOUT;
            }
            catch (System.TimeoutException ex)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and repeats the read instead
                // of reporting the inactivity message.
                InicializaServer();
                pDataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Data, ref OwnerData);
                Params = "";
                return pDataOUT;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] O;
            // Any non-DBNull Data must be an object array. The cast is outside the try block, so
            // an InvalidCastException reaches the caller without being converted to COMException.
            if ((Data is DBNull == false)) O = (object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding an empty string.
                O = new object[1];
                O[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, O);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, O);
            }
            catch (System.TimeoutException ex)
            {
                // On timeout only the exception type name and the fixed inactivity message are
                // reported, with no retry. This differs from AS_GetRecords, which retries.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
     
        /// <summary>
        /// A communication failure triggers one reconnect and one repeat of the call; a timeout is
        /// reported without a retry.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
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

        /// <summary>
        /// Same handling as AS_GetProviderNames: one retry after reconnecting on a communication
        /// failure, and no retry on a timeout.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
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

        /// <summary>
        /// Row and RequestType are passed unchanged. Only a communication failure leads to a
        /// reconnect and a second call.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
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
        /// Unlike the other IAppServer methods here, a communication failure is not retried; only
        /// its message is passed on.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                 com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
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

        /// <summary>
        /// The input is stored in g_data_in before the cast and the call, so it is kept even if
        /// this login fails. It must be an object array for the cast to succeed.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            object[] pDataOUT;
            Int32 I;
            try
            {
                g_data_in = p_data_in;

 
                object[] O = (object[])p_data_in;
                I = com.ProgramLogin(O, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return I;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // On a communication failure or timeout, the out parameters must still be
                // assigned: p_data_out gets a boxed 0, the error text is returned, and the status
                // is 0 instead of an exception.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull is sent as {""}; any other input must be an object array, and that cast is
        /// outside the try block. Communication failures and timeouts are both reported as the type
        /// name plus Message, with no retry.
        /// </summary>
        public Int32 Generic(object pDataIN, out object pDataOUT)
        {
            object[] O;
            if ((pDataIN is DBNull)) 
            { 
                O = new object[1];
                O[0] = "";
            }
            else O = (object[])pDataIN;

           
            try
            {
                object[] pDataOUTLoc;
                 Int32 I = com.Generic(O, out pDataOUTLoc);
                 pDataOUT = pDataOUTLoc;
                return I;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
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
        /// Returns the server's date and time. From here on, the type name and the text are
        /// separated by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
               return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName +  "  " + Message);
            }
            catch (System.TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName +  "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Forwards the program code to the server. Failures are never retried.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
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
        /// The cast is inside the try block, so a non-array pArrPrograma is reported as
        /// "System.InvalidCastException", two spaces and the cast's message.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] PDataIn = (object[])pArrPrograma;
                object[] PDataOut;
                com.BuscarPathProgramaArreglo(PDataIn, pStParams, pStTipUsua, pStCodUsua, out PDataOut);
                pDataOUT = PDataOut;
            }
            catch (System.ServiceModel.FaultException ex)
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
        /// The server's integer result is returned unchanged, and a non-array input is reported
        /// through the general catch.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] PDataIn = (object[])pDataIN;
                return com.GenerarRMT(PDataIn);
            }
            catch (System.ServiceModel.FaultException ex)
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
        /// Forwards the array to the server with no result. Failures are never retried.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
       {
            try
            {
                object[] PDataIn = (object[])pDataIN;
                com.AsignaEmpresa(PDataIn);
            }

            catch (System.ServiceModel.FaultException ex)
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
        /// The server's status and error text are passed straight back. A communication failure
        /// leads to a reconnect and one more run.
        /// </summary>
        public Int32 EjecutarSQL(object pDataIN, out object pDataOUT,  out string pStError)
        {
            object[] pDataOUTLoc;
            Int32 I;
            try
            {
                object[] PDataIn = (object[])pDataIN;
                I = com.EjecutarSQL(PDataIn, out pDataOUTLoc, out pStError);
                pDataOUT = pDataOUTLoc;
                return I;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                // The array is cast again because the local declared in the try block is not in
                // scope in this catch block.
                object[] PDataIn = (object[])pDataIN;
                I = com.EjecutarSQL(PDataIn, out pDataOUTLoc, out pStError);
                pDataOUT = pDataOUTLoc;
                return I;
            }
            catch (System.TimeoutException ex)
            {
                // The statement may still be running on the server, so it is not sent again.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }



        /// <summary>
        /// Each call aborts the previous channel and replaces it with a new one from the discovery
        /// wrapper. Any login made on the previous channel does not carry over.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // These values are stored before the channel is replaced, so a later InicializaServer
            // rebuilds it with the same values.
            g_valueA = valueA;
            g_valueB = valueB;
            // Abort drops the old channel at once, without the closing exchange that Close would
            // attempt.
            if (com != null) ((IClientChannel)com).Abort();

            // The two values are passed unchanged to the wrapper. Their meaning depends on
            // ValreviaDiscovery.ServiceWrapper.
            com = new ValreviaDiscovery.ServiceWrapper<ServiceReference.IProviderContract>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// In WCF, Close on a faulted channel throws, so a faulted channel is aborted and any other
        /// channel is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
    }
}
