using System.ServiceModel;

namespace KactusDiscovery
{
    // Crea el canal WCF hacia el servidor de aplicaciones: valueA es el host y valueB el puerto TCP.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> lFactory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = lFactory.CreateChannel();
        }
    }
}
