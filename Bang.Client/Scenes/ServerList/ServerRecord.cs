/*
 * Name and address of one saved server, held by value; the port stays a string and is empty when
 * none was typed.
 */
namespace Bang.Client.Scenes.ServerList
{
    internal struct ServerRecord
    {
        public string Name;
        public string Ip;
        public string Port;

        public ServerRecord(string name, string ip, string port)
        {
            Name = name;
            Ip = ip;
            Port = port;
        }
    }
}
