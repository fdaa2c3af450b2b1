// Stand-in for SocketIOComponent of the Unity Socket.IO asset: only the members that the game's
// scripts call. Not the asset itself. It speaks Socket.IO for real through the SocketIOClient
// package. Its replies come on network threads; they are queued and handed to the scripts in
// Update, on the frame loop.
// Setting: WS_SERVER_URL, the server's address (default http://127.0.0.1:4567, the port that
// stubs/server/server.js listens on by default).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO {
    public class SocketIOComponent : MonoBehaviour {
        const string UrlVariable = "WS_SERVER_URL";
        const string DefaultUrl = "http://127.0.0.1:4567";

        readonly Dictionary<string, List<Action<SocketIOEvent>>> handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        /// <summary>What the network threads hand over, run by Update.</summary>
        readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        /// <summary>Emits made before the connection is up, sent once it is (as the JS client does).</summary>
        readonly List<Action> pending = new List<Action>();
        SocketIOClient.SocketIO socket;
        bool connected;
        /// <summary>Set by Close and by a failed connection; until then emits wait for the connection.</summary>
        bool closed;
        string url;

        void Start() {
            Connect();
        }

        void Update() {
            while (queue.TryDequeue(out var action)) {
                try {
                    action();
                } catch (Exception e) {
                    Debug.LogException(e);
                }
            }
        }

        void OnDestroy() {
            Close();
        }

        public void On(string ev, Action<SocketIOEvent> callback) {
            if (!handlers.TryGetValue(ev, out var list))
                handlers[ev] = list = new List<Action<SocketIOEvent>>();
            list.Add(callback);
        }

        /// <summary>Opens the connection to the server unless it is open or opening.</summary>
        public void Connect() {
            closed = false;
            if (socket != null)
                return;
            url = Environment.GetEnvironmentVariable(UrlVariable);
            if (string.IsNullOrEmpty(url))
                url = DefaultUrl;
            var s = new SocketIOClient.SocketIO(new Uri(url));
            socket = s;
            s.OnConnected += (sender, e) => queue.Enqueue(() => {
                if (socket != s)
                    return;
                connected = true;
                Debug.Log("SocketIO connected to " + url);
                var sends = pending.ToArray();
                pending.Clear();
                foreach (var send in sends)
                    send();
            });
            s.OnDisconnected += (sender, reason) => queue.Enqueue(() => {
                if (socket == s)
                    connected = false;
                Debug.Log("SocketIO disconnected: " + reason);
            });
            s.OnAny((name, ctx) => {
                string raw = ctx.RawText;
                queue.Enqueue(() => {
                    // The raw text is the array [name, data...]; handlers get the first data item.
                    var args = JSONObject.Parse(raw);
                    var ev = new SocketIOEvent(name, args.IsArray && args.list.Count > 1 ? args.list[1] : null);
                    if (handlers.TryGetValue(name, out var list))
                        foreach (var h in list.ToArray())
                            h(ev);
                });
                return Task.CompletedTask;
            });
            s.ConnectAsync().ContinueWith(t => queue.Enqueue(() => {
                if (socket != s)
                    return;
                Debug.LogError("SocketIO cannot connect to " + url + ": " + t.Exception.GetBaseException().Message);
                if (pending.Count > 0)
                    Debug.LogError("SocketIO dropped " + pending.Count + " emit(s) that waited for the connection");
                pending.Clear();
                socket = null;
                closed = true;
                s.Dispose();
            }), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>Closes the connection; emits that still wait for it are dropped.</summary>
        public void Close() {
            closed = true;
            connected = false;
            pending.Clear();
            var s = socket;
            if (s == null)
                return;
            socket = null;
            s.DisconnectAsync().ContinueWith(t => s.Dispose());
        }

        /// <summary>Sends an event with one argument; before the connection is up (before Start
        /// too) it waits for it. The server's ack, the array of its arguments, is handed to action
        /// on the frame loop.</summary>
        public void Emit(string ev, JSONObject data, Action<JSONObject> action) {
            if (closed) {
                Debug.LogError("SocketIO not connected, cannot emit " + ev);
                return;
            }
            if (!connected) {
                pending.Add(() => Emit(ev, data, action));
                return;
            }
            var args = new List<object>();
            if (data != null)
                using (var doc = JsonDocument.Parse(data.ToString()))
                    args.Add(doc.RootElement.Clone());
            Task sent;
            if (action == null) {
                sent = socket.EmitAsync(ev, args);
            } else {
                sent = socket.EmitAsync(ev, args, ack => {
                    string raw = ack.RawText;
                    queue.Enqueue(() => action(JSONObject.Parse(raw)));
                    return Task.CompletedTask;
                });
            }
            sent.ContinueWith(t => queue.Enqueue(() => Debug.LogError("SocketIO emit " + ev + " failed: " + t.Exception.GetBaseException().Message)), TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
