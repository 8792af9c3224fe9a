using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Opens the channel to the application server at host and port. The contract requires a
    /// session, which net.tcp gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        ChannelFactory<T> factory;

        public ServiceWrapper(string host, string port)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + host + ":" + port + "/"));
            KnownTypesBehavior.Apply(factory.Endpoint);
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
