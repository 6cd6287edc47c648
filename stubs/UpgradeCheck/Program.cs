// Stands in for the SOAP web service UpgradeCheckService (UpgradeCheck.asmx) that
// 001_WMIPUtil/src/localhost/Reference.cs calls: SOAP 1.1, namespace http://tempuri.org/,
// action http://tempuri.org/UpgradeCheck, document/literal, wrapped.
// Usage: UpgradeCheck.exe PORT LATESTVERSION DOWNLOADURL  (listens on 127.0.0.1:PORT, any path)
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

static class Program
{
    const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    const string Tns = "http://tempuri.org/";

    static int Main(string[] args)
    {
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: UpgradeCheck.exe PORT LATESTVERSION DOWNLOADURL");
            return 2;
        }
        int port = int.Parse(args[0]);
        Version latest = new Version(args[1]);
        string url = args[2];
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("UpgradeCheck stub on http://127.0.0.1:{0}/ latest {1} at {2}", port, latest, url);
        while (true)
        {
            HttpListenerContext ctx = listener.GetContext();
            try { Handle(ctx, latest, url); }
            catch (Exception ex) { Console.Error.WriteLine(ex.Message); }
            finally { ctx.Response.Close(); }
        }
    }

    static void Handle(HttpListenerContext ctx, Version latest, string url)
    {
        HttpListenerRequest req = ctx.Request;
        string action = (req.Headers["SOAPAction"] ?? "").Trim('"');
        XmlElement call = null;
        if (req.HttpMethod == "POST" && action == Tns + "UpgradeCheck")
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(req.InputStream);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("s", Soap);
            ns.AddNamespace("t", Tns);
            call = (XmlElement)doc.SelectSingleNode("/s:Envelope/s:Body/t:UpgradeCheck", ns);
        }
        Version appVersion;
        if (call == null || !Version.TryParse(call["appVersion", Tns]?.InnerText, out appVersion))
        {
            Reply(ctx.Response, 500, w =>
            {
                w.WriteStartElement("soap", "Fault", Soap);
                w.WriteElementString("faultcode", "soap:Client");
                w.WriteElementString("faultstring", "Expected UpgradeCheck(appName, appVersion, deviceID) with a valid appVersion.");
                w.WriteElementString("detail", "");
                w.WriteEndElement();
            });
            Console.WriteLine("{0} {1}: fault", req.HttpMethod, req.Url.AbsolutePath);
            return;
        }
        bool newer = latest > appVersion;
        Console.WriteLine("UpgradeCheck({0}, {1}, {2}) -> {3}", call["appName", Tns]?.InnerText,
            appVersion, call["deviceID", Tns]?.InnerText, newer ? latest.ToString() : "null");
        Reply(ctx.Response, 200, w =>
        {
            w.WriteStartElement("UpgradeCheckResponse", Tns);
            if (newer)
            {
                w.WriteStartElement("UpgradeCheckResult", Tns);
                w.WriteElementString("Url", Tns, url);
                w.WriteElementString("UpgradeVersion", Tns, latest.ToString());
                w.WriteEndElement();
            }
            w.WriteEndElement();
        });
    }

    static void Reply(HttpListenerResponse resp, int status, Action<XmlWriter> body)
    {
        MemoryStream ms = new MemoryStream();
        using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
        {
            w.WriteStartElement("soap", "Envelope", Soap);
            w.WriteStartElement("soap", "Body", Soap);
            body(w);
            w.WriteEndElement();
            w.WriteEndElement();
        }
        resp.StatusCode = status;
        resp.ContentType = "text/xml; charset=utf-8";
        resp.ContentLength64 = ms.Length;
        resp.OutputStream.Write(ms.GetBuffer(), 0, (int)ms.Length);
    }
}
