// Stand-in for the part of websocket-sharp that src/WebSocketSharp's two files call: PayloadData's
// application data, ByteOrder, and the SubArray and ToUInt16 extensions.
using System;

namespace WebSocketSharp {

    public enum ByteOrder { Big }

    public class PayloadData {
        public byte[] ApplicationData { get; }
    }

    public static class Ext {
        public static T[] SubArray<T>(this T[] array, int startIndex, int length) {
            var sub = new T[length];
            Array.Copy(array, startIndex, sub, 0, length);
            return sub;
        }

        public static ushort ToUInt16(this byte[] source, ByteOrder sourceOrder) {
            return (ushort)(source[0] << 8 | source[1]);
        }
    }
}
