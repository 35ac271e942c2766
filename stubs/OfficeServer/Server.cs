// Stand-in for the office server (the sync web service /service.asmx, the SQL CE remote data
// access endpoint /sqlcesa35.dll, and the GPS assistance file the handheld downloads), listening
// on the loopback address only. Usage: OfficeServer.exe PORT [DATA-FILE]; the data file is built
// from seed.sql when it does not exist.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using Microsoft.Synchronization.Data;

namespace OfficeServer
{
    /// <summary>
    /// Answers HTTP requests on the loopback address, one at a time, on a background thread: a POST
    /// to /service.asmx goes through Soap.Handle to Call, which takes the SyncSession from the last
    /// argument, authenticates the user and then hands the call to the Store by method name; a POST
    /// to /sqlcesa35.dll returns the Store's pulled table as XML with its schema; a GET serves
    /// packedephemeris.ee from the program folder; any other request gets 404. Dispose closes the
    /// listener, which makes GetContext throw and ends the loop, waits up to two seconds for the
    /// thread, then disposes the Store.
    /// </summary>
    public class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Store _store;
        private readonly string _baseDir = AppDomain.CurrentDomain.BaseDirectory;
        private readonly Thread _thread;

        public Server(int port, string dataFile)
        {
            _store = new Store(dataFile, Path.Combine(_baseDir, "seed.sql"));
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            _listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
            _listener.Start();
            _thread = new Thread(Run) { IsBackground = true, Name = "OfficeServer" };
            _thread.Start();
        }

        public static void Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Usage: mono OfficeServer.exe PORT [DATA-FILE]");
                Environment.Exit(2);
                return;
            }
            string dataFile = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "office.db"));
            new Server(port, dataFile);
            Console.WriteLine("Office server: http://127.0.0.1:{0}/service.asmx, data {1}", port, dataFile);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose()
        {
            _listener.Close();
            _thread.Join(2000);
            _store.Dispose();
        }

        private void Run()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(ctx);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
                finally
                {
                    ctx.Response.Close();
                }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.ToLowerInvariant();
            var response = ctx.Response;
            int status;
            byte[] body;
            string type = "text/xml; charset=utf-8";
            if (path == "/service.asmx" && ctx.Request.HttpMethod == "POST")
            {
                body = Soap.Handle(ctx.Request.InputStream, Call, out status);
            }
            else if (path == "/sqlcesa35.dll" && ctx.Request.HttpMethod == "POST")
            {
                body = Pull(ctx.Request.InputStream, out status);
            }
            else if (path == "/eeservice/packedephemeris.ee" && ctx.Request.HttpMethod == "GET")
            {
                body = File.ReadAllBytes(Path.Combine(_baseDir, "packedephemeris.ee"));
                status = 200;
                type = "application/octet-stream";
            }
            else
            {
                body = Encoding.UTF8.GetBytes("Not found");
                status = 404;
                type = "text/plain";
            }
            Console.WriteLine("{0:HH:mm:ss} {1} {2} -> {3}", DateTime.Now, ctx.Request.HttpMethod, path, status);
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        private object Call(string method, object[] args, string headerUser, string headerPass)
        {
            var session = (SyncSession)args[args.Length - 1];
            string user = _store.Authenticate(session, headerUser, headerPass);
            Console.WriteLine("  {0} user {1}", method, user);
            switch (method)
            {
                case "GetSyncInfo":
                    return _store.GetSyncInfo(user);
                case "GetSchema":
                    return _store.GetSchema((string[])args[0]);
                case "GetChanges":
                    return _store.GetChanges((SyncGroupMetadata)args[0], user, session.ClientId);
                case "ApplyChanges":
                    return _store.ApplyChanges((string)args[1], user, session.ClientId);
                default:
                    return new SyncServerInfo { ServerName = "OfficeServer" };
            }
        }

        /// <summary>
        /// RDA pull as the SqlCeRemoteDataAccess stand-in sends it: &lt;pull&gt;&lt;sql/&gt;&lt;connect/&gt;&lt;/pull&gt;;
        /// the answer is the rowset with its schema, or the error text with status 500.
        /// </summary>
        private byte[] Pull(Stream input, out int status)
        {
            try
            {
                var doc = new XmlDocument();
                doc.Load(input);
                var table = _store.Pull(doc.SelectSingleNode("/pull/sql").InnerText, doc.SelectSingleNode("/pull/connect").InnerText);
                var ms = new MemoryStream();
                table.WriteXml(ms, System.Data.XmlWriteMode.WriteSchema);
                status = 200;
                return ms.ToArray();
            }
            catch (Exception e)
            {
                if (!(e is SyncFault)) Console.Error.WriteLine(e);
                status = 500;
                return Encoding.UTF8.GetBytes(e.Message);
            }
        }
    }
}
