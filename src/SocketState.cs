/*
 * Progress record for one asynchronous connect or send: SocketClient sets isDone and error from
 * its callbacks or timeout, and callers poll isDone each frame, then treat a non-empty error as
 * failure.
 */
namespace VELNELIA.VALDEZO
{
    public class SocketState

    {
        internal SocketState(SocketClient client)
        {
            this.client = client;
            isDone = false;
            error = string.Empty;
            errorType = SocketStateErrorType.None;
        }

        public bool isDone
        {
            get;
            internal set;
        }
        public SocketClient client
        {
            get;
            internal set;
        }
        public string error
        {
            get;
            internal set;
        }

        public SocketStateErrorType errorType
        {
            get;
            internal set;
        }
    }
}
