/*
 * Checks that SPLogger writes to both the NLog text file and the ULS log, and that it rethrows
 * when asked. A stub web application has its default IIS zone point at a new temp folder, where
 * the logger places NLog.config. The test makes three Log calls, then reads both logs to see which
 * message reached which log.
 */
using System;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using NLog;
using Xunit;
using ZALNEVIO.Labs.SharePoint.Logger;

namespace ProjectRepository.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LogsThroughNLogAndUlsAndRethrows()
        {
            // A unique folder per run keeps NLog.config from an earlier run from satisfying the
            // assertion.
            string webRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(webRoot);
            SPWebApplication application = new SPWebApplication();
            application.IisSettings[SPUrlZone.Default] = new SPIisSettings { Path = new DirectoryInfo(webRoot) };
            string logFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SPCampusLog.txt");
            string uls = Path.Combine(SPDiagnosticsService.Local.LogLocation, "ULS.log");
            // Removing both logs first means every later Contains check only sees output from this
            // run.
            File.Delete(logFile);
            File.Delete(uls);

            SPLogger logger = new SPLogger(application);
            logger.Log(LogLevel.Info, "river imported");
            // Logged with the flag false and no exception expected. The ULS entry for "no river"
            // shows it is still traced.
            logger.Log(LogLevel.Error, "import failed", new InvalidOperationException("no river"), false);
            // This overload wraps the exception in an SPException with the same message and the
            // original as InnerException.
            SPException thrown = Assert.Throws<SPException>(() => logger.Log(LogLevel.Error, new FormatException("bad length")));

            Assert.Equal("bad length", thrown.Message);
            Assert.IsType<FormatException>(thrown.InnerException);
            // Flush makes NLog write any buffered entries before the file is read.
            LogManager.Flush();
            string log = File.ReadAllText(logFile);
            Assert.Contains("Log level:         Info", log);
            Assert.Contains("Error Description: river imported", log);
            Assert.Contains("File Name:         " + typeof(LoggerTests).Module.FullyQualifiedName, log);
            Assert.Contains("Message:           no river", log);
            Assert.True(File.Exists(Path.Combine(webRoot, "NLog.config")));
            string trace = File.ReadAllText(uls);
            Assert.Contains("SharePointLogger\tError\tUnexpected\tno river", trace);
            Assert.Contains("bad length", trace);
            // The Info entry reaches the NLog file but not the ULS trace.
            Assert.DoesNotContain("river imported", trace);
        }
    }
}
