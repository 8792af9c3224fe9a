using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Opens the channel to the application server: valueA is its host and valueB its port. The
    /// contract requires a session, which net.tcp gives.
    /// </summary>
    public class ServiceWrapper<T>
    {
        ChannelFactory<T> factory;

        public ServiceWrapper(string valueA, string valueB)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/"));
            KnownTypesBehavior.Apply(factory.Endpoint);
        }

        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
