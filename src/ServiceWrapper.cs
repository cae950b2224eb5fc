using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Creates the session channel to the app server: servidor is its host and port
    /// (localhost:8095), servicio the service's name (KNmRstemWCF).
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(String servidor, String servicio)
        {
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + servidor + "/" + servicio));
            Channel = fabrica.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
