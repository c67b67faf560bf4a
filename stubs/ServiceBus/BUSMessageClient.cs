// Stand-in for the service bus client library: one request (service, command, message) and one answer
// (done or refused, answer message) over TCP, written with BinaryWriter and read with BinaryReader.
using System;
using System.IO;
using System.Net.Sockets;

namespace BELROREL.ServiceBus.Controller
{
    public class BUSClient
    {
        public static string GetDefCommandPort()
        {
            return "6600";
        }
    }
}

namespace BELROREL.DICOMSDK.ImageManager.ServiceBUS
{
    public class BUSMessageClient : IDisposable
    {
        public const int EchoCommand = 0;

        private string _ipAddress = "";
        private string _port = "";

        public void ConnectTo(string ipAddress, string port)
        {
            _ipAddress = ipAddress;
            _port = port;
        }

        public bool Send(string service, int command, string message)
        {
            string ackMessage = "";
            return Send(service, command, message, ref ackMessage);
        }

        public bool Send(string service, int command, string message, ref string ackMessage)
        {
            try
            {
                using (TcpClient tcp = new TcpClient(_ipAddress, int.Parse(_port)))
                {
                    BinaryWriter writer = new BinaryWriter(tcp.GetStream());
                    writer.Write(service);
                    writer.Write(command);
                    writer.Write(message);
                    BinaryReader reader = new BinaryReader(tcp.GetStream());
                    bool done = reader.ReadBoolean();
                    ackMessage = reader.ReadString();
                    return done;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
        }
    }

    public class BUSCEcho
    {
        public static bool CEcho(string service, string ipAddress, string port)
        {
            BUSMessageClient client = new BUSMessageClient();
            client.ConnectTo(ipAddress, port);
            return client.Send(service, BUSMessageClient.EchoCommand, "");
        }
    }
}
