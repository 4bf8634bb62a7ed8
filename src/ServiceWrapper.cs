using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel to the application server listening at net.tcp://HOST:PORT/.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// The channel is opened by its first call. The contract requires sessions, so the binding
        /// is net.tcp without security.
        /// </summary>
        public T Channel { get; }

        public ServiceWrapper(string host, string port)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/")).CreateChannel();
        }
    }
}
