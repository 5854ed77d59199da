using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using WebSocketSharp;
using WebSocketSharp.Net;

/// <summary>
/// Шлюз WebSocket: принимает и отправляет бинарные сообщения, входящие складываются в очередь
/// </summary>
public class SWWebSocketGateway {
    private WebSocket _mSocket;
    private readonly Queue<byte[]> _messages = new Queue<byte[]>();

    private bool _worked;
    public UnityAction OnConnect { get; set; }
    public UnityAction<object> OnError { get; set; }
    public UnityAction<int, object, bool> OnClose { get; set; }
    public bool Connected {get; private set; }

    public bool Recived {
        get {
            lock (_messages) {
                return _messages.Count > 0;
            }
        }
    }
    public byte[] Read() {
        lock (_messages) {
            return _messages.Dequeue();
        }
    }

    public void Connect(string ip, int port, params KeyValuePair<string,string>[] args) {
        Connect(ip,port,string.Empty, null, args);
    }

    public void Connect(string ip, int port, string origin, string[] protocols, params KeyValuePair<string, string>[] args) {
        // Building the address through Uri rejects a malformed host or port before a socket is
        // made.
        string adress = new System.Uri("ws://" + ip + ":" + port).ToString();

        MonoBehaviour.print("Connecting to url: " + adress);
        _mSocket = new WebSocket(adress,protocols) {
            Origin = origin
        };
        if (args != null) {
            foreach (var kw in args) {
                // Each key/value pair is sent as an HttpOnly cookie in the handshake.
                _mSocket.SetCookie(new Cookie(kw.Key, kw.Value){HttpOnly = true});
            }
        }
        Connect();
    }
    public void Connect(string adress, string platform, string uid, string hash) {
        _mSocket = new WebSocket(adress);
        // Sets credentials for the handshake, with preemptive sending enabled.
        _mSocket.SetCredentials(uid,hash, true);
        _mSocket.SetCookie(new Cookie("platform", platform) { HttpOnly = true });
        Connect();
    }

    private void Connect() {

        _mSocket.OnMessage += delegate(object sender, MessageEventArgs e)
        {
            // Raw frames are queued as received and read later by SWNetController's coroutine.
            // The socket's receive thread fills the queue and the main thread empties it.
            lock (_messages) {
                _messages.Enqueue(e.RawData);
            }
        };
        _mSocket.OnOpen += delegate(object sender, System.EventArgs e) {
            Connected = true;
            // OnConnect is optional; OnClose has no such check and is called as is.
            if (OnConnect == null) return;
            OnConnect();
        };
        _mSocket.OnClose += delegate(object sender, CloseEventArgs e) {
            Connected = false;
            OnClose(e.Code,e.Reason, _worked);
        };
        _mSocket.OnError += delegate(object sender, ErrorEventArgs e) {
            if (OnError == null) return;
            OnError(e.Message);
        };
        // Success shows up through OnOpen and Connected. websocket-sharp's ConnectAsync and
        // SendAsync rest on Delegate.BeginInvoke, which .NET lacks, so both run synchronously.
        _mSocket.Connect();
    }
    public void Stop(ushort code = 999, string reason = "Client stop") {
        _worked = false;
        try {
            // If Close throws, the socket reference is dropped.
            _mSocket.Close();
        }
        catch (System.Exception) {
            _mSocket = null;
        }
    }
    public void Send(byte[] data) {
        // A failed send reaches OnError through the socket's error event.
        _mSocket.Send(data);
    }
}
