/*
 * Contract for a socket connection. It offers three Connect overloads: one taking a connect string
 * with platform, uid and hash, and two taking ip and port with optional key-value pairs. It also
 * has Send for raw bytes, Stop, and callbacks for connect, error and close.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace ToolsLib.Network
{
    public interface ISocketGateway
    {
        UnityAction OnConnect { get; set; }
        UnityAction<int, object> OnError { get; set; }
        UnityAction<int, object, bool> OnClose { get; set; }
        bool Connected { get; }
        void Connect(string adress, string platform, string uid, string hash);
        void Connect(string ip, int port,string origin, string[] protocols, params KeyValuePair<string, string>[] args);
        void Connect(string ip, int port, params KeyValuePair<string, string>[] args);
        void Stop();
        void Send(byte[] data);
    }
}
