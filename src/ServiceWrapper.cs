using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the WCF channel to the application server: net.tcp, which carries the session the
    /// contract requires, at net.tcp://{host}:{port}/{contract name}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, address);
            Channel = factory.CreateChannel();
            // The factory serves this one channel, so it goes when the channel is closed or aborted.
            ((ICommunicationObject)Channel).Closed += delegate { factory.Abort(); };
        }
    }
}
