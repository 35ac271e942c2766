// Stand-in for the office server's SOAP layer (an ASMX sync web service): reads the zipped
// document/literal calls the handheld's WebServiceProxy sends and writes zipped answers and faults
// in the shapes that proxy reads (CompressionSoapExtension.cs: a ZIP archive with one entry).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Common.Synchronization.Common;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Synchronization.Data;

namespace OfficeServer
{
    internal static class Soap
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string ServiceNs = "http://tempuri.org/";

        private static readonly Dictionary<string, XmlSerializer> Serializers = new Dictionary<string, XmlSerializer>();

        /// <summary>Parameters of each call, by the names and in the order the proxy sends them.</summary>
        private static readonly Dictionary<string, KeyValuePair<string, Type>[]> Requests = new Dictionary<string, KeyValuePair<string, Type>[]>
        {
            { "GetSyncInfo", new[] { P("syncSession", typeof(SyncSession)) } },
            { "GetSchema", new[] { P("tableNames", typeof(string[])), P("syncSession", typeof(SyncSession)) } },
            { "GetChanges", new[] { P("groupMetaData", typeof(SyncGroupMetadata)), P("syncSession", typeof(SyncSession)) } },
            { "ApplyChanges", new[] { P("groupMetaData", typeof(SyncGroupMetadata)), P("changeSet", typeof(string)), P("syncSession", typeof(SyncSession)) } },
            { "GetServerInfo", new[] { P("syncSession", typeof(SyncSession)) } },
        };

        private static readonly Dictionary<string, Type> Results = new Dictionary<string, Type>
        {
            { "GetSyncInfo", typeof(SyncInfo) },
            { "GetSchema", typeof(SyncSchema) },
            { "GetChanges", typeof(SyncContextSurrogate) },
            { "ApplyChanges", typeof(SyncContextSurrogate) },
            { "GetServerInfo", typeof(SyncServerInfo) },
        };

        private static KeyValuePair<string, Type> P(string name, Type type)
        {
            return new KeyValuePair<string, Type>(name, type);
        }

        /// <summary>Handles one zipped SOAP request and returns the zipped answer (HTTP status in status).</summary>
        public static byte[] Handle(Stream request, Func<string, object[], string, string, object> call, out int status)
        {
            try
            {
                byte[] xml = Unzip(request);
                var doc = new XmlDocument();
                doc.Load(new MemoryStream(xml));
                var ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("soap", SoapNs);
                ns.AddNamespace("s", ServiceNs);
                var body = doc.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
                // The call is chosen by the name of the body's first element, and the SOAPAction
                // HTTP header is never read; an ASMX service routes by SOAPAction by default.
                if (body == null || !Requests.ContainsKey(body.LocalName))
                    throw new SyncFault("Неизвестный вызов сервиса");
                string method = body.LocalName;
                var header = doc.SelectSingleNode("/soap:Envelope/soap:Header/s:AuthHeader", ns);
                string headerUser = header == null ? null : Text(header.SelectSingleNode("s:Username", ns));
                string headerPass = header == null ? null : Text(header.SelectSingleNode("s:Password", ns));
                // Read from the whole message, so the prefixes declared on the envelope (xsi:type
                // values such as xsd:string) stay known.
                var reader = XmlReader.Create(new MemoryStream(xml));
                reader.ReadToFollowing("Body", SoapNs);
                reader.Read();
                reader.MoveToContent();
                var args = (object[])GetSerializer(method, false).Deserialize(reader);
                object result = call(method, args, headerUser, headerPass);
                status = 200;
                return Zip(Envelope(w => GetSerializer(method, true).Serialize(w, new[] { result })));
            }
            catch (Exception e)
            {
                var fault = e as SyncFault;
                string message = fault != null ? fault.Message : "Ошибка сервера: " + e.Message;
                if (fault == null) Console.Error.WriteLine(e);
                status = 500;
                return Zip(Envelope(w =>
                {
                    w.WriteStartElement("soap", "Fault", SoapNs);
                    w.WriteElementString("faultcode", "soap:Server");
                    w.WriteElementString("faultstring", message);
                    w.WriteElementString("detail", "");
                    w.WriteEndElement();
                }));
            }
        }

        private static string Text(XmlNode node)
        {
            return node == null ? null : node.InnerText;
        }

        private static XmlSerializer GetSerializer(string method, bool response)
        {
            string key = method + (response ? "Response" : "");
            lock (Serializers)
            {
                XmlSerializer serializer;
                if (Serializers.TryGetValue(key, out serializer)) return serializer;
                var members = new List<XmlReflectionMember>();
                if (response)
                    members.Add(new XmlReflectionMember { MemberName = method + "Result", MemberType = Results[method] });
                else
                    foreach (var p in Requests[method])
                        members.Add(new XmlReflectionMember { MemberName = p.Key, MemberType = p.Value });
                var mapping = new XmlReflectionImporter(ServiceNs).ImportMembersMapping(key, ServiceNs, members.ToArray(), true);
                serializer = XmlSerializer.FromMappings(new XmlMapping[] { mapping })[0];
                Serializers[key] = serializer;
                return serializer;
            }
        }

        private static byte[] Envelope(Action<XmlWriter> writeBody)
        {
            var ms = new MemoryStream();
            using (var w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartDocument();
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                w.WriteStartElement("soap", "Body", SoapNs);
                writeBody(w);
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndDocument();
            }
            return ms.ToArray();
        }

        private static byte[] Unzip(Stream stream)
        {
            var result = new MemoryStream();
            using (var zip = new ZipInputStream(stream))
            {
                if (zip.GetNextEntry() == null) throw new SyncFault("Пустой запрос");
                zip.CopyTo(result);
            }
            return result.ToArray();
        }

        private static byte[] Zip(byte[] data)
        {
            var result = new MemoryStream();
            using (var zip = new ZipOutputStream(result))
            {
                zip.SetLevel(9);
                zip.PutNextEntry(new ZipEntry("soap data") { Size = data.Length, DateTime = DateTime.Now });
                zip.Write(data, 0, data.Length);
                zip.CloseEntry();
                zip.Finish();
            }
            return result.ToArray();
        }

        /// <summary>A change set as the handheld's ServiceProxy writes it: XmlSerializer's DataSet (schema and diffgram).</summary>
        public static string DataSetToString(DataSet ds)
        {
            var sw = new StringWriter();
            new XmlSerializer(typeof(DataSet)).Serialize(sw, ds);
            return sw.ToString();
        }

        public static DataSet DataSetFromString(string s)
        {
            if (string.IsNullOrEmpty(s)) return new DataSet();
            return (DataSet)new XmlSerializer(typeof(DataSet)).Deserialize(new StringReader(s));
        }
    }
}
