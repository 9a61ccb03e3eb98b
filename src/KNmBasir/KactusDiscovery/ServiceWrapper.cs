using System.ServiceModel;

namespace KactusDiscovery
{
    // Crea el canal WCF hacia el servidor de aplicaciones en el host pStServidor y el puerto TCP pStPuerto.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            ChannelFactory<T> lFactory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/" + typeof(T).Name));
            Channel = lFactory.CreateChannel();
        }
    }
}
