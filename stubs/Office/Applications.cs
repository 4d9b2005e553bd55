// Stand-in for the Office applications: starts the plain application object of a host by the name
// its add-ins see (the keys of the add-in's client table, plus InfoPath).
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop
{
    public static class Applications
    {
        private static readonly Dictionary<string, Func<string, string, object>> hosts = new Dictionary<string, Func<string, string, object>>
        {
            { "Microsoft Word", (name, document) => new Word.Application(name, document) },
            { "Microsoft Excel", (name, document) => new Excel.Application(name, document) },
            { "Microsoft PowerPoint", (name, document) => new PowerPoint.Application(name, document) },
            { "Outlook", (name, document) => new Outlook.Application(name, document) },
            { "Microsoft Access", (name, document) => new Access.Application(name, document) },
            { "Microsoft Publisher", (name, document) => new Publisher.Application(name, document) },
            { "Microsoft FrontPage", (name, document) => new FrontPage.Application(name, document) },
            { "Visio", (name, document) => new Visio.Application("Microsoft Visio", document) },
            { "MapPoint", (name, document) => new MapPoint.Application(name, document) },
            { "Microsoft Project", (name, document) => new MSProject.Application(name, document) },
            { "InfoPath", (name, document) => new InfoPath.Application(name, document) }
        };

        /// <summary>The application object of the host, with document as its active document.</summary>
        public static object Create(string hostName, string document)
        {
            return hosts[hostName](hostName, document);
        }
    }
}
