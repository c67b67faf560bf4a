// Stand-in for the login server on the service bus: answers the bus client's requests for the service
// "LoginServer" on 127.0.0.1, keeping users (key UserID) and groups (key GroupID) in memory as field/value pairs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;

using BELROREL.ServiceBus.Controller;
using BELROREL.DICOMSDK.ImageManager.ServiceBUS;

namespace BELROREL.DICOMSDK.Login.Server
{
    public class Program
    {
        private static readonly Dictionary<string, Dictionary<string, string>> Users = new Dictionary<string, Dictionary<string, string>>();
        private static readonly Dictionary<string, Dictionary<string, string>> Groups = new Dictionary<string, Dictionary<string, string>>();

        public static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args.Length > 0 ? args[0] : BUSClient.GetDefCommandPort()));
            listener.Start();
            Console.WriteLine("LoginServer listening on " + listener.LocalEndpoint);
            while (true)
            {
                using (TcpClient tcp = listener.AcceptTcpClient())
                {
                    try
                    {
                        BinaryReader reader = new BinaryReader(tcp.GetStream());
                        string service = reader.ReadString();
                        int command = reader.ReadInt32();
                        string message = reader.ReadString();
                        string answer = "";
                        bool done = service == "LoginServer" && Answer(command, message, ref answer);
                        BinaryWriter writer = new BinaryWriter(tcp.GetStream());
                        writer.Write(done);
                        writer.Write(answer);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private static bool Answer(int command, string message, ref string answer)
        {
            if (command == BUSMessageClient.EchoCommand)
                return true;

            bool users = command / 10 == 340;
            Dictionary<string, Dictionary<string, string>> table = users ? Users : Groups;
            string keyName = users ? "UserID" : "GroupID";
            Dictionary<string, string> record;
            try
            {
                record = JsonSerializer.Deserialize<Dictionary<string, string>>(message);
            }
            catch (JsonException)
            {
                record = new Dictionary<string, string> { [keyName] = message };// DeleteUser(string userID) sends the bare UserID
            }
            string key = record.GetValueOrDefault(keyName, "");

            switch (command)
            {
                case 3400:
                case 3410:
                    return key != "" && table.TryAdd(key, record);
                case 3401:
                case 3411:
                    return table.Remove(key);
                case 3402:
                case 3412:
                    if (!table.TryGetValue(key, out Dictionary<string, string> old))
                        return false;
                    foreach (KeyValuePair<string, string> field in record)
                        old[field.Key] = field.Value;
                    return true;
                case 3403:
                case 3404:
                case 3413:
                    IEnumerable<Dictionary<string, string>> found = table.Values.Where(r => record.All(q => q.Value == "" || r.GetValueOrDefault(q.Key) == q.Value));
                    if (command == 3403)
                        found = found.Select(r => r.Where(field => field.Key != "Password").ToDictionary(field => field.Key, field => field.Value));
                    answer = JsonSerializer.Serialize(found);
                    return true;
            }
            return false;
        }
    }
}
