// Stand-in for SocketIOEvent of the Unity Socket.IO asset: an event that the server sent, as
// SocketIOComponent hands it to the handlers given to On. Not the asset itself.
namespace SocketIO {
    public class SocketIOEvent {
        public string name;
        /// <summary>The event's first argument, or null when it has none.</summary>
        public JSONObject data;

        public SocketIOEvent(string name, JSONObject data) {
            this.name = name;
            this.data = data;
        }

        public override string ToString() {
            return string.Format("[SocketIOEvent: name={0}, data={1}]", name, data);
        }
    }
}
