using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the WCF channel to the application server: net.tcp, which carries the session the
    /// contract requires, at net.tcp://{valueA}:{valueB}/{contract name}, valueA being the
    /// server's host and valueB its port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, address);
            Channel = factory.CreateChannel();
            // The factory serves this one channel, so it goes when the channel is closed or aborted.
            ((ICommunicationObject)Channel).Closed += delegate { factory.Abort(); };
        }
    }
}
