// Stand-in for Unity's Ping: answers at once with 0 ms for the local machine and -1 (no answer) for others.
namespace UnityEngine
{
    public sealed class Ping
    {
        public Ping(string address)
        {
            time = address == "127.0.0.1" || address == "localhost" ? 0 : -1;
        }
        public bool isDone { get { return true; } }
        public int time { get; private set; }
        public void DestroyPing() { }
    }
}
