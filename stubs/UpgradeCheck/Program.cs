// Stands in for the SOAP web service UpgradeCheckService (UpgradeCheck.asmx) that
// WMIPUtil/localhost/Reference.cs calls: SOAP 1.1, namespace http://tempuri.org/,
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
            // A failed request, such as one with no UpgradeCheck body or an unparsable version, is
            // only logged and gets an empty reply with the default status. An ASP.NET web service
            // would instead answer with HTTP 500 and a SOAP fault.
            try { Handle(ctx, latest, url); }
            catch (Exception ex) { Console.Error.WriteLine(ex.Message); }
            finally { ctx.Response.Close(); }
        }
    }

    static void Handle(HttpListenerContext ctx, Version latest, string url)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(ctx.Request.InputStream);
        XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
        ns.AddNamespace("s", Soap);
        ns.AddNamespace("t", Tns);
        XmlNode call = doc.SelectSingleNode("/s:Envelope/s:Body/t:UpgradeCheck", ns);
        Version appVersion = new Version(call["appVersion", Tns].InnerText);
        bool newer = latest > appVersion;
        Console.WriteLine("UpgradeCheck({0}, {1}, {2}) -> {3}", call["appName", Tns].InnerText,
            appVersion, call["deviceID", Tns].InnerText, newer ? latest.ToString() : "null");
        MemoryStream ms = new MemoryStream();
        using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
        {
            w.WriteStartElement("soap", "Envelope", Soap);
            w.WriteStartElement("soap", "Body", Soap);
            w.WriteStartElement("UpgradeCheckResponse", Tns);
            if (newer)
            {
                w.WriteStartElement("UpgradeCheckResult", Tns);
                w.WriteElementString("Url", Tns, url);
                w.WriteElementString("UpgradeVersion", Tns, latest.ToString());
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.WriteEndElement();
            w.WriteEndElement();
        }
        ctx.Response.ContentType = "text/xml; charset=utf-8";
        ctx.Response.ContentLength64 = ms.Length;
        ctx.Response.OutputStream.Write(ms.GetBuffer(), 0, (int)ms.Length);
    }
}
