using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates the session channel to the app server: valueA is its host and port
    /// (localhost:8095), valueB the service's name (KNmRstemWCF).
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(String valueA, String valueB)
        {
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = fabrica.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
