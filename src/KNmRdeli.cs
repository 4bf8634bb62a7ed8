using System;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Timers;
using KactusDiscovery;
using KNmRdeliBD.ServiceReference;

namespace KNmRdeliBD
{
    [Guid("BFF5AC33-C0D5-4472-8153-A08ACEFFFB63"),
    ProgId("KNmRdeliBD.KNmRdeli"),
    ClassInterface(ClassInterfaceType.AutoDual),
    ComVisible(true)]
    public partial class KNmRdeli : IKNmRdeli, IDisposable
    {
        /// <summary>
        /// Channel to the server. It is replaced each time Set_Appserver runs, including during a
        /// reconnect.
        /// </summary>
        private IAppService com;
        /// <summary>
        /// Text appended to the COM error when a call fails by timeout or communication and is not
        /// retried.
        /// </summary>
        private string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input saved by ProgramLogin and sent again on every reconnect. It must be set
        /// before any reconnect is attempted.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Connection parameters kept so InicializaServer can rebuild the channel with the same
        /// values.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
 

        public KNmRdeli()
        {
            
        }

        /// <summary>
        /// Inicializa los parametros del constructor cuando existe un time out o cuando se cae la session por motivo de inactividad
        /// </summary>
        private void InicializaServer()
        {
            // Needs Set_Appserver and ProgramLogin to have run once, because it reuses their saved
            // values. Set_Appserver closes the old channel, or aborts it when that fails.
            Set_Appserver(g_valueA, g_valueB);
            // ProgramLogin returns 0 when the login itself cannot reach the server, so that case
            // does not throw here. The retried call then fails on its own.
            int Response = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);

            // Only code 1 counts as an authentication failure. Any other code lets the retry go
            // ahead.
            if (Response == 1) //Error en la autenticación
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Guarda los parametros de conexión y crea el canal de comunicación con el servidor.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // The stored parameters are updated before the channel is built. If the wrapper
            // throws, the new values are kept anyway. The old channel is closed first, so its
            // session does not stay open on the server. Close throws on a lost connection, which
            // is not always faulted, so that channel is aborted.
            try
            {
                Dispose();
            }
            catch (Exception)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IAppService>(valueA, valueB).Channel;
        }

        /// <summary>
        /// Cierra el canal de comunicación con el servidor, o lo aborta si está en falla.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Calling Close on a faulted channel throws, so a faulted channel is aborted
                // instead.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
           
        }

    }
}
