using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Hosui.Debugger
{
    /// <summary>
    /// Talks to an engine that already runs, such as a ghost in its baseware, over TCP on
    /// localhost. Each request opens its own connection.
    /// </summary>
    internal class RemoteModule : AbstractModule
    {
        private readonly int _port;

        public RemoteModule(int port)
        {
            _port = port;
        }

        /// <summary>
        /// One connection per request, so nothing stays open.
        /// </summary>
        public override void Dispose()
        {
        }

        /// <summary>
        /// Writes the request, shuts the sending side so the engine sees its end, and reads the
        /// whole response.
        /// </summary>
        public override string Debug(string request)
        {
            using (var client = new TcpClient("localhost", _port))
            using (NetworkStream stream = client.GetStream())
            {
                byte[] bytes = Encoding.Default.GetBytes(request);
                stream.Write(bytes, 0, bytes.Length);
                client.Client.Shutdown(SocketShutdown.Send);

                using (var reader = new StreamReader(stream, Encoding.Default))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
