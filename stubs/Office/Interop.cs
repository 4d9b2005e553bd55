// Stand-in for the Office applications (their interop types): only the members the DalvoZa add-in's
// clients read, and for each host one plain application object, created with the host's name and the
// path of its active document ("" for a document never saved). Office itself is not rebuilt.
using System.IO;

namespace Microsoft.Office.Interop.Word
{
    public interface _Application { string Name { get; } Document ActiveDocument { get; } }

    public class Document { public string FullName { get; set; } }

    public class Application : _Application
    {
        /// <summary>
        /// ActiveDocument is built even for a null document, so it is never null in this stub,
        /// unlike Word, which throws when no document is open.
        /// </summary>
        public Application(string name, string document) { Name = name; ActiveDocument = new Document { FullName = document }; }
        public string Name { get; private set; }
        public Document ActiveDocument { get; private set; }
    }
}

namespace Microsoft.Office.Interop.Excel
{
    public interface _Application { string Name { get; } Workbook ActiveWorkbook { get; } }

    public class Workbook { public string FullName { get; set; } }

    public class Application : _Application
    {
        /// <summary>A null document means no workbook is open.</summary>
        public Application(string name, string document) { Name = name; ActiveWorkbook = document == null ? null : new Workbook { FullName = document }; }
        public string Name { get; private set; }
        public Workbook ActiveWorkbook { get; private set; }
    }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public interface _Application { string Name { get; } Presentation ActivePresentation { get; } }

    public class Presentation { public string FullName { get; set; } }

    public class Application : _Application
    {
        /// <summary>
        /// ActivePresentation is built even for a null document, unlike PowerPoint, which throws
        /// when no presentation is open.
        /// </summary>
        public Application(string name, string document) { Name = name; ActivePresentation = new Presentation { FullName = document }; }
        public string Name { get; private set; }
        public Presentation ActivePresentation { get; private set; }
    }
}

namespace Microsoft.Office.Interop.Outlook
{
    public interface _Application { string Name { get; } Explorer ActiveExplorer(); }

    public class Explorer { public Selection Selection { get; set; } }

    /// <summary>The selected items; as in COM, the first one is Item(1).</summary>
    public class Selection
    {
        private readonly object[] items;
        public Selection(params object[] items) { this.items = items; }
        public int Count { get { return items.Length; } }
        public object Item(object index) { return items[(int)index - 1]; }
    }

    public class MailItem
    {
        public string Subject { get; set; }
        public string Body { get; set; }

        /// <summary>Writes the mail to path.</summary>
        public void SaveAs(string path, object type)
        {
            // The type argument is ignored and the file always holds a plain-text subject line and
            // body, unlike Outlook, which writes the format that type selects, such as a .msg
            // file.
            File.WriteAllText(path, "Subject: " + Subject + "\r\n\r\n" + Body);
        }
    }

    /// <summary>Outlook with one mail selected; the mail is read from the file at the document path, and its subject is the file's name. A null document means nothing is selected.</summary>
    public class Application : _Application
    {
        private readonly Explorer explorer;

        public Application(string name, string document)
        {
            Name = name;
            MailItem mail = new MailItem { Subject = Path.GetFileNameWithoutExtension(document), Body = File.Exists(document) ? File.ReadAllText(document) : "" };
            explorer = new Explorer { Selection = document == null ? new Selection() : new Selection(mail) };
        }

        public string Name { get; private set; }
        public Explorer ActiveExplorer() { return explorer; }
    }
}

namespace Microsoft.Office.Interop.Access
{
    public interface _Application { string Name { get; } _CurrentProject CodeProject { get; } }

    public class _CurrentProject { public string FullName { get; set; } }

    public class Application : _Application
    {
        public Application(string name, string document) { Name = name; CodeProject = new _CurrentProject { FullName = document }; }
        public string Name { get; private set; }
        public _CurrentProject CodeProject { get; private set; }
    }
}

namespace Microsoft.Office.Interop.Publisher
{
    public interface _Application { string Name { get; } Document ActiveDocument { get; } }

    public class Document { public string FullName { get; set; } }

    public class Application : _Application
    {
        public Application(string name, string document) { Name = name; ActiveDocument = new Document { FullName = document }; }
        public string Name { get; private set; }
        public Document ActiveDocument { get; private set; }
    }
}

namespace FrontPageEditor
{
    public interface IHTMLDocument2 { IHTMLLocation location { get; } }

    public class IHTMLLocation { public string pathname { get; set; } }
}

namespace Microsoft.Office.Interop.FrontPage
{
    using FrontPageEditor;

    public interface _Application { string Name { get; } IHTMLDocument2 ActiveDocument { get; } }

    public class Document : IHTMLDocument2 { public IHTMLLocation location { get; set; } }

    public class Application : _Application
    {
        public Application(string name, string document) { Name = name; ActiveDocument = new Document { location = new IHTMLLocation { pathname = document } }; }
        public string Name { get; private set; }
        public IHTMLDocument2 ActiveDocument { get; private set; }
    }
}

namespace Microsoft.Office.Interop.Visio
{
    public interface IVApplication { string Name { get; } Document ActiveDocument { get; } }

    public class Document { public string FullName { get; set; } }

    public class Application : IVApplication
    {
        /// <summary>A null document means no drawing is open.</summary>
        public Application(string name, string document) { Name = name; ActiveDocument = document == null ? null : new Document { FullName = document }; }
        public string Name { get; private set; }
        public Document ActiveDocument { get; private set; }
    }
}

namespace Microsoft.Office.Interop.MapPoint
{
    public interface _Application { string Name { get; } Map ActiveMap { get; } }

    public class Map { public string FullName { get; set; } }

    public class Application : _Application
    {
        public Application(string name, string document) { Name = name; ActiveMap = new Map { FullName = document }; }
        public string Name { get; private set; }
        public Map ActiveMap { get; private set; }
    }
}

namespace Microsoft.Office.Interop.MSProject
{
    public interface _MSProject { string Name { get; } Project ActiveProject { get; } }

    public class Project { public string FullName { get; set; } }

    public class Application : _MSProject
    {
        public Application(string name, string document) { Name = name; ActiveProject = new Project { FullName = document }; }
        public string Name { get; private set; }
        public Project ActiveProject { get; private set; }
    }
}

namespace Microsoft.Office.Interop.InfoPath
{
    public interface _Application3 { string Name { get; } }

    public class Application : _Application3
    {
        public Application(string name, string document) { Name = name; }
        public string Name { get; private set; }
    }
}
