// Stand-in for SharePoint 2010 (Microsoft.SharePoint.Administration): the ULS trace log, written as text lines
// to ULS.log in LogLocation (default: the LOGS folder of the host's base directory), one line a trace entry.
using System;
using System.IO;

namespace Microsoft.SharePoint.Administration
{
    public enum TraceSeverity { None, Unexpected, Monitorable, High, Medium, Verbose, VerboseEx }
    public enum EventSeverity { None, ErrorCritical, Error, Warning, Information, Verbose }

    public class SPDiagnosticsCategory
    {
        /// <summary>
        /// traceDefault is dropped, so this category has no TraceSeverity, unlike SharePoint's
        /// SPDiagnosticsCategory, which keeps it.
        /// </summary>
        public SPDiagnosticsCategory(string name, TraceSeverity traceDefault, EventSeverity eventDefault)
        {
            Name = name;
            EventSeverity = eventDefault;
        }

        public string Name { get; private set; }
        public EventSeverity EventSeverity { get; set; }
    }

    public sealed class SPDiagnosticsService
    {
        private static readonly SPDiagnosticsService local = new SPDiagnosticsService();
        public static SPDiagnosticsService Local { get { return local; } }

        private SPDiagnosticsService() { LogLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LOGS"); }

        public string LogLocation { get; set; }

        public void WriteTrace(uint id, SPDiagnosticsCategory category, TraceSeverity severity, string output, params object[] data)
        {
            Directory.CreateDirectory(LogLocation);
            string line = string.Join("\t", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.ff"), id, category.Name, category.EventSeverity, severity,
                (output + " " + string.Join(" ", data ?? new object[0])).Replace("\r", " ").Replace("\n", " "));
            lock (local) File.AppendAllText(Path.Combine(LogLocation, "ULS.log"), line + Environment.NewLine);
        }
    }
}
