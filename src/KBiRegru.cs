/*
 * Exposes a WCF service to COM clients. Each member takes COM variant arguments, turns DBNull or
 * single values into the object arrays the service contract needs, and forwards the call over one
 * shared channel. WCF exceptions come back to the caller as COMException. Set_Appserver creates
 * the channel and ProgramLogin logs in; both keep their arguments so InicializaServer can rebuild
 * the channel and log in again. Several members reconnect after a communication error and retry
 * once, while the rest only report the error.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBiRegruBD.ServiceReference;
using KactusDiscovery;


namespace KBiRegruBD
{
    [ProgId("KBiRegruBD.KBiRegru"), ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("FF8DA6B4-B01E-4EA9-8B77-C6457EF3F8EE")]
    public class KBiRegru : IKBiRegru, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel that every forwarded call goes through. It stays null until Set_Appserver runs,
        /// so an earlier call throws NullReferenceException inside the try, and a catch turns that
        /// into a COMException.
        /// </summary>
        IKBiRegruWCF com;

        //Variables globales para poder reconectar al server
        /// <summary>
        /// Holds the last login input so InicializaServer can log in again with the same parameters
        /// after a dropped connection.
        /// </summary>
        private object g_data_in;  
        /// <summary>
        /// Receives the login output during InicializaServer; nothing else reads it.
        /// </summary>
        private object g_data_out; 
        /// <summary>
        /// Error text from the reconnect login, thrown as the COMException message when that login
        /// returns 1.
        /// </summary>
        private String g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, replayed by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private String g_host;
        private String g_port;
        /// <summary>
        /// Fixed text that timeouts, and communication errors in some members, report instead of
        /// the WCF message, appended to the exception type name. It tells the user the idle time
        /// ran out and to log in again.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM creates the object through this parameterless constructor, and no channel exists
        /// until Set_Appserver is called.
        /// </summary>
        public KBiRegru() 
        {            
        }
        /// <summary>
        /// Rebuilds the channel first and then replays the stored login, because the login has to
        /// travel over the new channel. It relies on Set_Appserver and ProgramLogin having run
        /// before. A login result of 1 throws, which ends the caller's retry before the service is
        /// called again.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);      
            }
        }

       
        #region IAppServer members

        /// <summary>
        /// Communication errors get one reconnect and one retry. A timeout gets the reconnect but no
        /// retry, since the updates may already have been applied. An exception raised by the retry
        /// leaves the method without being wrapped as a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // DBNull.Value marshals to COM as a null variant, whereas returning null would
                // give the caller an empty one.
                if (res == null)
                {
                    return System.DBNull.Value;
                }
                return res;
            }

	        catch(FaultException ex)
          {
                // FaultException derives from CommunicationException, so this catch has to come
                // first. A fault reported by the service then passes on with its own text and
                // without a reconnect.
                throw new COMException(ex.Message);
          }
          catch (CommunicationException)
          {
              // If the reconnect login fails, its COMException leaves from here and the update is
              // never sent a second time.
              InicializaServer();
              object res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
              if (res == null)
              {
                  return System.DBNull.Value;
              }
              return res;
          }
          catch (TimeoutException ex)
          {
            InicializaServer();
            // The type name and the text have no separator between them, e.g.
            // System.TimeoutException followed directly by the inactivity message.
            throw new COMException(ex.GetType().FullName + Message);
          }
          catch(Exception ex)
          {
            throw new COMException(ex.GetType().FullName + ex.Message);
          }
        }

        /// <summary>
        /// Unlike AS_ApplyUpdates, both a communication error and a timeout lead to a reconnect and
        /// one retry with the same normalised arguments.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull becomes an empty string, and any value that is not an array is then wrapped.
            // DBNull gives p = {""}, a single value 5 gives p = {5}, and an object[] is sent as
            // is.
            if (Params is System.DBNull)
            {
                Params = "";
            }  
            object[] p;
            if (Params is object[])
            {
                p = (object[])Params;
            }
            else
            { 
                p = new object[1];
                p[0] = Params;
            }

            try
            {
                object g;
                g = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                // Whatever the service writes back into p is dropped, so the caller's Params
                // always returns as an empty string, while OwnerData carries the service's value.
                Params = "";
                return g;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                object g;
                InicializaServer();
                g = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return g;
            }
            catch (TimeoutException)
            {
                // An exception thrown by this retry reaches the caller unwrapped, not as a
                // COMException.
                object g;
                InicializaServer();
                g = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
                Params = "";
                return g;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            
            object[] p;

            // Data must be DBNull or an object[]. The cast runs before the try, so any other value
            // throws InvalidCastException directly to the caller.
            if (!(Data is System.DBNull))
            {
                p = (object[])Data;
            }
            else
            {
                p = new object[1];
                p[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, p);
            }
	        catch(FaultException ex)
          {
                throw new COMException(ex.Message);
          }
          catch (CommunicationException)
          {
              InicializaServer();
              return com.AS_DataRequest(ProviderName, p);
          }
          catch(TimeoutException ex)
          {
            // A timeout reports the inactivity text without reconnecting, so the next call still
            // uses the same channel.
            throw new COMException(ex.GetType().FullName + Message);
          }
          catch(Exception ex)
          {
            throw new COMException(ex.GetType().FullName + ex.Message);
          }
        }
        /// <summary>
        /// Error handling matches AS_DataRequest: a communication error gets a reconnect and one
        /// retry, while a timeout only reports the inactivity text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            // Return a list of available provider objects for this object.
            try
            {
                return com.AS_GetProviderNames();
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message);
            }
	        catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
              throw new COMException(ex.GetType().FullName + Message);
            }
            catch(Exception ex)
            {
              throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once on a communication error; a timeout only reports the
        /// inactivity text.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message);
            }
	       catch (CommunicationException)
            {
                   InicializaServer();
                   return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
               throw new COMException(ex.GetType().FullName + Message);
            }
            catch(Exception ex)
            {
              throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row goes to the service as it came, without the DBNull or array conversion that other
        /// members apply.
        /// </summary>
        public object AS_RowRequest( string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message);
            }
	        catch (CommunicationException)
            {
                 InicializaServer();
                 return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
               throw new COMException(ex.GetType().FullName + Message);
            }
            catch(Exception ex)
            {
              throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer members, a communication error here is neither retried nor
        /// followed by a reconnect, and its WCF message passes on without the type name.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            //Execute a data manipulation language operation against the server, such as running a DELETE query.
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch(FaultException ex)
            {
                throw new COMException(ex.Message);
            }
	        catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);            
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch(Exception ex)
            {
              throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region IKBiRegru members

        /// <summary>
        /// Returns the service's result code, and InicializaServer treats 1 as a failed login.
        /// Communication errors and timeouts do not throw: they return 0 with p_data_out set to the
        /// boxed integer 0 and p_txtError holding the exception message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                // The input is stored before the cast, so it is kept for reconnecting even when
                // the cast or the login fails.
                g_data_in = p_data_in;
                // p_data_in must be an object[].
                object[] p_Parametros = (object[])p_data_in;
                object[] pDataOUT;
                int res = com.ProgramLogin(p_Parametros, out pDataOUT, out p_txtError);
                p_data_out= pDataOUT;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                // Faults and unexpected exceptions are thrown with the bare message, without the
                // type name that other members prepend.
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] p_Parametros;
            // DBNull becomes the one-element array {""}. Any other value must be an object[], and
            // because this cast is outside the try, an InvalidCastException reaches the caller
            // unwrapped.
            if (pDataIN is System.DBNull)
            {
                p_Parametros = new object[1];
                p_Parametros[0] = "";
            }
            else
            {
                p_Parametros = (object[])pDataIN;
            }
            try
            {
                object[] DataOUT;
                int res = com.Generic(p_Parametros, out DataOUT);
                pDataOUT = DataOUT;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication errors and timeouts both report the inactivity text, because
                // Generic never reconnects or retries.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// This member and the next four neither reconnect nor retry. They separate the type name
        /// from the text with two spaces, e.g. System.TimeoutException, two spaces, then the
        /// inactivity message.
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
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
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// The cast is inside the try, so a pArrPrograma that is not an object[] reaches the caller
        /// as a COMException beginning with System.InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] p_Parametros = (object[])pArrPrograma;
                object[] res;
                com.BuscarPathProgramaArreglo(p_Parametros, pStParams, pStTipUsua, pStCodUsua, out res);
                // pDataOUT is set only on success, because every error path throws.
                pDataOUT = res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// DBNull input fails the object[] cast here and becomes a COMException; it is not replaced
        /// by {""} as Generic does.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] Param = (object[])pDataIN;
                return com.GenerarRMT(Param);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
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
                object[] Param = (object[])pDataIN;
                com.AsignaEmpresa(Param);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// One reconnect and one retry after a communication error. A timeout gets the reconnect but
        /// no retry, since the statement may already have run on the server.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {

                object[] Param = (object[])pDataIN;
                object[] DataOUT;
                int res = com.EjecutarSQL(Param, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return res;
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because the first variable is scoped to the try block.
                // This cast cannot fail, since a bad cast on the first attempt is caught by the
                // final catch and never reaches this point.
                object[] Param = (object[])pDataIN;
                object[] DataOUT;
                int res = com.EjecutarSQL(Param, out DataOUT, out pStError);
                pDataOUT = DataOUT;
                return res;

            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                // The reconnect happens before the throw, so the caller's next call uses a fresh,
                // logged-in channel.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Must be called before any other member. Each call replaces the channel and aborts the
        /// previous one, and the values are kept for reconnecting.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // The values are stored first, so even if building the wrapper throws, a later
            // reconnect uses these new values.
            g_host = valueA;
            g_port = valueB;

            // The new wrapper is built before the old channel is aborted, so a failure while
            // building it leaves the current channel in place.
            ServiceWrapper<IKBiRegruWCF> serviceWrapper = new ServiceWrapper<IKBiRegruWCF>(valueA, valueB);
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = serviceWrapper.Channel;   
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Close on a faulted WCF channel throws, so a faulted channel is aborted instead and any
        /// other state is closed normally.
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
