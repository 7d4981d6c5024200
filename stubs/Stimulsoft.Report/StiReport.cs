// Stand-in for the Stimulsoft report engine (not served here): holds the template, registered data and variables; rendering, showing and printing draw nothing.
using System.Drawing.Printing;
using System.IO;
using Stimulsoft.Report.Components;
using Stimulsoft.Report.Dictionary;

namespace Stimulsoft.Report
{
    public class StiReport
    {
        public string ReportFile { get; private set; }
        public byte[] Template { get; private set; }
        public StiDictionary Dictionary { get; } = new StiDictionary();
        public Dictionary<string, object> BusinessObjects { get; } = new();
        public List<StiReport> SubReports { get; } = new();
        // A template has at least one page; callers set options on Pages[0].
        public List<StiPage> Pages { get; } = new() { new StiPage() };
        public bool IsRendered { get; private set; }
        public PrinterSettings PrinterSettings { get; private set; }

        public void Load(string path)
        {
            Template = File.ReadAllBytes(path);
            ReportFile = path;
        }

        public void RegBusinessObject(string name, object value) => BusinessObjects[name] = value;

        // Components are read from the template by the real engine; none are read here.
        public StiComponent GetComponentByName(string name) =>
            Pages.SelectMany(p => p.Components).FirstOrDefault(c => c.Name == name);

        public void RenderWithWpf() => IsRendered = true;
        public void RenderWithWpf(bool showProgress) => IsRendered = true;
        public Task RenderAsync() { IsRendered = true; return Task.CompletedTask; }
        public void ShowWithWpf() => IsRendered = true;
        public void Print(bool showPrintDialog, PrinterSettings printerSettings) { PrinterSettings = printerSettings; IsRendered = true; }
        public void PrintWithWpf(bool showPrintDialog, int copies, string printerName) { PrinterSettings = new PrinterSettings { PrinterName = printerName }; IsRendered = true; }
    }

    public class StiPage
    {
        public bool UnlimitedHeight { get; set; }
        public bool CanGrow { get; set; }
        public bool CanShrink { get; set; }
        public List<StiComponent> Components { get; } = new();
    }

    // Callers use StiVariable with only Stimulsoft.Report imported, so it lives here.
    public class StiVariable : StiExpression
    {
        public StiVariable(string name) { Name = name; }
        public string Name { get; set; }
    }
}

namespace Stimulsoft.Report.Components
{
    public class StiComponent
    {
        public string Name { get; set; }
    }

    public class StiImage : StiComponent
    {
        public byte[] ImageBytes { get; set; }
    }

    public class StiExpression
    {
        public object Value { get; set; }
        public override string ToString() => Value?.ToString();
    }
}

namespace Stimulsoft.Report.Dictionary
{
    public class StiVariablesCollection : List<StiVariable>
    {
        // The real engine reads variables from the template; here one is made on first use by name.
        public StiVariable this[string name]
        {
            get
            {
                var v = Find(x => x.Name == name);
                if (v == null) { v = new StiVariable(name); Add(v); }
                return v;
            }
        }

        public bool Contains(string name) => Exists(x => x.Name == name);
    }

    public class StiDictionary
    {
        public StiVariablesCollection Variables { get; } = new();
    }
}
