using System;
using System.Text;

namespace WebSocketSharp
{
  /// <summary>
  /// Represents the event data for the <see cref="WebSocket.OnClose"/> event.
  /// </summary>
  /// <remarks>
  /// A <see cref="WebSocket.OnClose"/> event occurs when the WebSocket connection
  /// has been <b>closed</b>.
  /// If you would like to get the reason for this event,
  /// you should access the <see cref="Code"/> or <see cref="Reason"/> property.
  /// </remarks>
  public class CloseEventArgs : EventArgs
  {
  #region Private Fields

    private bool     _clean;
    private ushort   _code;
    private string   _reason;

  #endregion

  #region Internal Constructors

    /// <summary>
    /// The close payload starts with an optional 2-byte big-endian status code followed by UTF-8
    /// reason text.
    /// </summary>
    internal CloseEventArgs (
      PayloadData payload)
    {
      var data = payload.ApplicationData;
      var len = data.Length;

      // With fewer than 2 bytes the code falls back to 1005, which RFC 6455 reserves for "no
      // status code present".
      _code = len > 1
              ? data.SubArray (0, 2).ToUInt16 (ByteOrder.Big)
              : (ushort) 1005;

      // A reason exists only after the code, so a payload of 2 bytes or fewer gives an empty
      // string.
      _reason = len > 2
                ? Encoding.UTF8.GetString (data.SubArray (2, len - 2))
                : String.Empty;
    }

  #endregion

  #region Public Properties

    /// <summary>
    /// Gets the status code for the close.
    /// </summary>
    /// <remarks>
    /// The status codes are defined in
    /// <see href="http://tools.ietf.org/html/rfc6455#section-7.4">
    /// Section 7.4</see> of RFC 6455.
    /// </remarks>
    /// <value>
    /// A <see cref="UInt16"/> that represents the status code for the close if any.
    /// </value>
    public ushort Code {
      get {
        return _code;
      }
    }

    /// <summary>
    /// Gets the reason for the close.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> that represents the reason for the close if any.
    /// </value>
    public string Reason {
      get {
        return _reason;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the connection has been closed cleanly.
    /// </summary>
    /// <value>
    ///   <c>true</c> if the connection has been closed cleanly; otherwise, <c>false</c>.
    /// </value>
    public bool WasClean {
      get {
        return _clean;
      }

      // Set internally after construction, since cleanness depends on the close handshake and not
      // on the payload.
      internal set {
        _clean = value;
      }
    }

  #endregion
  }
}
