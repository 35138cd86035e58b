// Stand-in for the maker's licence servers: the registration web service the site calls (RegService) and the
// account service of the server configuration tool (015, UserService). It always refuses; see Soap.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Licence
{
    /// <summary>
    /// An HTTP/1.1 loop on 127.0.0.1:&lt;port&gt;. The clients keep their fixed service URLs and reach this program as
    /// their HTTP proxy (system.net/defaultProxy), so requests arrive with absolute URIs; HttpListener answers those
    /// with 400 unless it listens on every address, so the loop reads the requests itself.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || args[0] != "--port" || !int.TryParse(args[1], out port))
            {
                Console.Error.WriteLine("usage: mono Licence.exe --port <port>");
                return 2;
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Licence stand-in listening on 127.0.0.1:{0}", port);
            while (true)
                ThreadPool.QueueUserWorkItem(Serve, listener.AcceptTcpClient());
        }

        /// <summary>
        /// Answers one request and closes the connection.
        /// </summary>
        static void Serve(object state)
        {
            using (TcpClient client = (TcpClient)state)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    string[] lines = ReadHead(stream).Split(new string[] { "\r\n" }, StringSplitOptions.None);
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 1; i < lines.Length; i++)
                    {
                        int colon = lines[i].IndexOf(':');
                        if (colon > 0)
                            headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
                    }
                    string value;
                    if (headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                        Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    byte[] body = headers.TryGetValue("Content-Length", out value) ? ReadExactly(stream, int.Parse(value)) : new byte[0];
                    string action = headers.TryGetValue("SOAPAction", out value) ? value.Trim('"') : "";

                    bool fault;
                    byte[] reply = Encoding.UTF8.GetBytes(Soap.Answer(action, body, out fault));
                    string head = string.Format("HTTP/1.1 {0}\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
                        fault ? "500 Internal Server Error" : "200 OK", reply.Length);
                    Write(stream, Encoding.ASCII.GetBytes(head));
                    Write(stream, reply);
                }
                catch (Exception e)
                {
                    // A broken request, or a client that went away, ends this connection only.
                    Console.Error.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// Reads the request line and headers, up to the empty line.
        /// </summary>
        static string ReadHead(Stream stream)
        {
            StringBuilder head = new StringBuilder();
            while (head.Length < 4 || head.ToString(head.Length - 4, 4) != "\r\n\r\n")
            {
                int b = stream.ReadByte();
                if (b < 0)
                    throw new IOException("connection closed before the end of the headers");
                head.Append((char)b);
            }
            return head.ToString(0, head.Length - 4);
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int done = 0, n; done < count; done += n)
            {
                n = stream.Read(buffer, done, count - done);
                if (n == 0)
                    throw new IOException("connection closed before the end of the body");
            }
            return buffer;
        }

        static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }
    }
}
