using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Менеджер взаимодействия с сетью
/// </summary>
public class SWNetController : MonoBehaviour {
    /// <summary>
    /// Header layout: byte 0 target, byte 1 method or code, bytes 2–5 packet id as Int32 in machine
    /// byte order, bytes 6–7 left zero.
    /// </summary>
    private const int HeaderSize = 8;
    /// <summary>
    /// Starts at 1 because id 0 marks a message that needs no reply.
    /// </summary>
    private int _packet = 1;

    /// <summary>
    /// Keyed by target byte and read only by UnSubscribe and Clear.
    /// </summary>
    private readonly Dictionary<byte, SWNetworkCallbacks> _subscribes = new Dictionary<byte, SWNetworkCallbacks>();
    private readonly Dictionary<int, UnityAction<byte[]>> 
            _callbacks = new Dictionary<int, UnityAction<byte[]>>(); //id пакета + колбэк

    /// <summary>
    /// Indexed directly by target byte and grown on demand by Subscribe.
    /// </summary>
    private SWNetworkCallbacks[] _backArray = new SWNetworkCallbacks[0];

    private bool _work;
    private bool _connected;
    private SWWebSocketGateway _gateway;

    public bool Ready;

    /// <summary>
    /// False before Connect and once the connection is closed, lost or stopped.
    /// </summary>
    public bool Connected { get { return _work; } }

    public event UnityAction OnDisconnect;
    /// <summary>
    /// Подключение к серверу
    /// </summary>
    /// <param name="ip">IP адрес</param>
    /// <param name="port">порт</param>
    /// <param name="origin">Источник подключения</param>
    /// <param name="protocols">Протоколы подключения</param>
    /// <param name="args">Куки</param>
    public void Connect(string ip, int port, string origin, string[] protocols, params KeyValuePair<string, string>[] args) {
        // Started before the gateway exists, so ReciverWorker reaches _gateway a frame later,
        // after it has been created.
        StartCoroutine(WaitConnect());
        _gateway = new SWWebSocketGateway();
        // A close or error ends the receive loop, which then raises OnDisconnect.
        _gateway.OnClose += delegate(int code, object reason, bool work)
        {
            _work = false;
        };
        _gateway.OnError += delegate(object obj) {
            _work = false;
        };
        _gateway.OnConnect += delegate {
            _connected = true;
        };
        _gateway.Connect(ip,port,origin,protocols,args);
    }
    /// <summary>
    /// Подключение к серверу
    /// </summary>
    /// <param name="ip">IP адрес</param>
    /// <param name="port">порт</param>
    /// <param name="origin">Источник подключения</param>
    /// <param name="args">Куки</param>
    public void Connect(string ip, int port, string origin, params KeyValuePair<string, string>[] args) {
        Connect(ip, port, origin, null, args);
    }
    private IEnumerator WaitConnect() {
        _work = true;
        StartCoroutine(ReciverWorker());
        while (!_connected) {
            yield return new WaitForEndOfFrame();
        }
    }
    private IEnumerator ReciverWorker() {
        bool connected = false;
        // Takes at most one queued message per frame.
        while (_work) {
            yield return null;
            if (_gateway.Recived) {
                // The first message is always handled. Later ones stay queued until Ready is true.
                if (!connected) {
                    connected = true;
                }else if (!Ready) {
                    continue;
                }
                var data = _gateway.Read();
                // Messages shorter than the header are dropped.
                if (data == null || data.Length < HeaderSize) {
                    continue;
                }
                int size = data.Length - HeaderSize;
                byte[] msg = new byte[size];
                Buffer.BlockCopy(data, HeaderSize, msg, 0, size);
                byte tar = data[0];// получить заголовок
                byte code = data[1];
                int packet = BitConverter.ToInt32(data, 2);
                // A positive id is a reply: its callback runs once and is removed. Replies with
                // unknown ids are ignored.
                if (packet > 0) {
                    UnityAction<byte[]> callback;
                    if (_callbacks.TryGetValue(packet, out callback)) {
                        callback.Invoke(msg);
                        _callbacks.Remove(packet);
                    }
                }else if (_backArray != null && tar < _backArray.Length && _backArray[tar] != null) {
                    _backArray[tar].Call(code, msg);
                }
            }
        }
        if (OnDisconnect != null) {
            OnDisconnect();
        }
    }

    /// <summary>
    /// Подписывается на события сокета 
    /// </summary>
    /// <param name="target">К какому объекту привязаться?</param>
    /// <param name="callback">Функция обратного вызова</param>
    /// <param name="replace">Множественная подписка?</param>
    public void Subscribe(byte target, UnityAction<byte, byte[]> callback, bool replace = false) {
        // Grows the array to target+1. Example: target 5 on an empty array gives 6 slots.
        if (target >=_backArray.Length) Array.Resize(ref _backArray, target+1);
        if (_backArray[target] == null) {
            _backArray[target] = new SWNetworkCallbacks();
        }
        // With replace true, earlier callbacks for this target are dropped first.
        _backArray[target].Add(callback, replace);
    }
    /// <summary>
    /// Подписывается опять же на сокет события
    /// </summary>
    /// <param name="target">Какой объект сервера</param>
    /// <param name="callback">Callback ссобытию 'пришло сообщение'</param>
    public void Subscribe(byte target, byte method, UnityAction<byte, byte[]> callback) {
        if (target >= _backArray.Length) Array.Resize(ref _backArray, target + 1);
        if (_backArray[target] == null) {
            _backArray[target] = new SWNetworkCallbacks();
        }
        // A second callback for the same target and method overwrites the first.
        _backArray[target].Add(method, new SWNetSubscribe(callback));
        _subscribes[target] = _backArray[target];
    }

    /// <summary>
    /// Отписывается от событий формата (объект/код)
    /// </summary>
    /// <param name="target">Объект сервера</param>
    /// <param name="method">Идентификатор действия на объекте (сервере)</param>
    public void UnSubscribe(byte target, byte method) {
        if (!_subscribes.ContainsKey(target)) {
            return;
        }
        _subscribes[target].Remove(method);
        if (_subscribes[target].Count == 0) {
            _subscribes.Remove(target);
        }
    }

    /// <summary>
    /// Отправка данных на сервер
    /// </summary>
    /// <param name="target">Объект сервера</param>
    /// <param name="method">Действие на объекте</param>
    /// <param name="data">Информация для обработки</param>
    /// <param name="callback">Колбэк успешного выполнения</param>
    public void Send(byte target, byte method, byte[] data, UnityAction<byte[]> callback = null) {
        // Does nothing before Connect or after close/error, and no reply callback is stored then.
        if (!_work) return;
        if (data == null) data = new byte[0];
        int packId = 0;
        if (callback != null) {
            // Ids grow by one per request that wants a reply, and each entry stays until its reply
            // arrives.
            packId = _packet++;
            _callbacks.Add(packId, callback);
        }
        int size = data.Length;
        byte[] msg = new byte[size + HeaderSize];

        msg[0] = target;
        msg[1] = method;

        Buffer.BlockCopy(BitConverter.GetBytes(packId), 0, msg, 2, 4);
        // Payload starts after the full 8-byte header. Example: a 3-byte payload gives an 11-byte
        // frame.
        Buffer.BlockCopy(data, 0, msg, HeaderSize, size);

        _gateway.Send(msg);
    }
    /// <summary>
    /// Отправка пустых данных на сервер
    /// </summary>
    /// <param name="target">Объект сервера</param>
    /// <param name="method">Действие на объекте</param>
    /// <param name="callback">Колбэк успешного выполнения</param>
    public void Send(byte target, byte method, UnityAction<byte[]> callback = null) {
        Send(target, method, new byte[0], callback);
    }
    /// <summary>Остановка соединения с сервером (закрытие окна конечно же)
    /// </summary>
    public void Stop() {
        _work = false;
        if (_gateway == null) return;
        _gateway.Stop();
    }

    private void Clear() {
        if (_backArray != null) {
            foreach (SWNetworkCallbacks items in _backArray) {
                if (items != null) {
                    items.Clear();
                }
            }
            _backArray = null;
        }
        foreach (var items in _subscribes) {
            items.Value.Clear();
        }
        _subscribes.Clear();
        _callbacks.Clear();
    }
    void OnDisable() {
        Stop();
    }
}


public struct SWNetSubscribe {
    public readonly UnityAction<byte,byte[]> Callback;

    public SWNetSubscribe(UnityAction<byte,byte[]> callback) {
        Callback = callback;
    }
}
