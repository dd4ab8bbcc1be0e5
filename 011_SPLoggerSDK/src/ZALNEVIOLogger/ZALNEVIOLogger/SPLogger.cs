using System;
using System.ComponentModel;
using System.Text;
using Microsoft.SharePoint;
using NLog;
using NLog.Config;
using Microsoft.SharePoint.Administration;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using Microsoft.SharePoint.Utilities;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace ZALNEVIO.Labs.SharePoint.Logger
{
    using Logger = NLog.Logger;
    /// <summary>
    /// An easy to use Logger for SharePoint Server 2010
    /// </summary>
    [SecurityPermission(SecurityAction.LinkDemand)]
    public class SPLogger
    {

        #region private fields

        /// <summary>
        /// Internal NLog logger
        /// </summary>
        private Logger logger;

        /// <summary>
        /// If logger cannot be created the filename of the parent(calling) Assembly is saved here
        /// </summary>
        private string filename;

        /// <summary>
        /// Web Application Instance, e.g. used in the different context from where the Logger was initialized
        /// </summary>
        private SPWebApplication webApp;

        /// <summary>
        /// Lets one logger at a time write and load the default config
        /// </summary>
        private static readonly object configLock = new object();

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="SPLogger"/> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SPLogger()
        {
            // TryToCreateTheLogger reads stack frame 2 as the code creating the logger; NoInlining
            // keeps this constructor as its own frame so that count stays right.
            this.TryToCreateTheLogger();

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SPLogger"/> class.
        /// </summary>
        /// <param name="webApplication">The web application.</param>
        [CLSCompliant(false)]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SPLogger(SPWebApplication webApplication)
        {
            // Set before creating the logger so SetDefaultConfig writes the config under this web
            // application instead of the current context's.
            webApp = webApplication;
            this.TryToCreateTheLogger();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Logs the specified Message with the given Exception using the specified Log Level. The Exception will be additionally re-thrown as a SPException.
        /// </summary>
        /// <param name="level">The specified Log Level.</param>
        /// <param name="message">The specified Message.</param>
        /// <param name="exception">The specified Exception.</param>
        /// <param name="throwSPExeption"> Indicates whether an SPException should be thrown or not.</param>
        public void Log(LogLevel level, string message, Exception exception, bool throwSPExeption)
        {
            //loglevel anreichern
            if (level == null)
            {
                // A missing level is logged as Error.
                level = LogLevel.Error;
            }
            // logger is null when its creation failed; the call is then reported to ULS only.
            if (logger != null)
            {
                //create the LogEvent
                LogEventInfo theEvent = new LogEventInfo(level, logger.Name, message);
                //add a additional property so the stacktrace doesn´t return the Logger calling
                theEvent.Properties["CustomMessage"] = this.BuildCustomMessage(message, exception);
                //if a exception is available, add it to the LogEvent
                if (exception != null)
                {
                    theEvent.Exception = exception;
                }
                //log
                logger.Log(typeof(SPLogger), theEvent);
                // ULS gets an entry only when an exception is given.
                this.TryToLogToULS(level, exception);
            }
            else
            {
                this.TryToLogToULS(LogLevel.Error, new ArgumentNullException("logger"));
            }

            //throw Exception if throwSPExeption is true and message is not empty
            if ((throwSPExeption) && (!(String.IsNullOrEmpty(message))))
            {
                if (exception == null)
                {
                    throw new SPException(message);
                }
                else
                {
                    throw new SPException(message, exception);
                }
            }

        }

        /// <summary>
        /// Logs the specified Message with the given Exception using the specified Log Level. The Exception will be additionally re-thrown as a SPException.
        /// </summary>
        /// <param name="level">The specified Log Level.</param>
        /// <param name="message">The specified Message.</param>
        /// <param name="exception">The specified Exception.</param>
        public void Log(LogLevel level, string message, Exception exception)
        {
            // This overload always throws for a non-empty message.
            this.Log(level, message, exception, true);
        }

        /// <summary>
        /// Logs the specified Exception using the specified Log Level. The Exception will be additionally re-thrown as a SPException.
        /// </summary>
        /// <param name="level">The specified Log Level.</param>
        /// <param name="exception">The specified Exception.</param>
        /// <param name="throwSPExeption"> Indicates whether an SPException should be thrown or not.</param>
        public void Log(LogLevel level, Exception exception, bool throwSPExeption)
        {
            if (exception == null)
            {
                // A new Exception has a default non-empty message, so a null exception still leads
                // to an SPException in the throwing overloads.
                exception = new Exception();
            }

            string message = exception.Message;

            this.Log(level, message, exception, throwSPExeption);
        }

        /// <summary>
        /// Logs the specified Exception using the specified Log Level. The Exception will be additionally re-thrown as a SPException.
        /// </summary>
        /// <param name="level">The specified Log Level.</param>
        /// <param name="exception">The specified Exception.</param>
        public void Log(LogLevel level, Exception exception)
        {
            this.Log(level, exception, true);
        }

        /// <summary>
        /// Logs the specified Message using the specified Log Level.
        /// </summary>
        /// <param name="level">The specified Log Level.</param>
        /// <param name="message">The specified Message.</param>
        [Localizable(false)]
        public void Log(LogLevel level, string message)
        {
            // Passes no exception and false, so this overload never throws.
            this.Log(level, message, null, false);
        }

        #endregion

        #region private helper methondes

        /// <summary>
        /// Tries to created the logger.
        /// </summary>
        private void TryToCreateTheLogger()
        {
            try
            {
                // frame 1 is the logger's constructor, frame 2 the code that creates the logger
                StackFrame frame = new StackFrame(2, false);
                // Used when the calling method or its type cannot be determined.
                string name = "SharePointLogger";
                string modulename = string.Empty;
                MethodBase baseMethod = frame.GetMethod();
                if ((baseMethod != null) && (baseMethod.DeclaringType != null))
                {
                    name = baseMethod.DeclaringType.FullName;

                    if (baseMethod.Module != null)
                    {
                        modulename = baseMethod.DeclaringType.Module.FullyQualifiedName;
                    }

                }

                logger = LogManager.GetLogger(name);
                // The module path of the calling type; it becomes the file name in the custom
                // message when no exception gives one.
                filename = modulename;

                if (logger != null)
                {
                    // The check and the write happen under one lock so only one logger writes and
                    // loads the default config.
                    lock (configLock)
                    {
                        // The default config is written only while the NLog factory has no
                        // configuration yet; if writing fails, the next logger tries again.
                        if (logger.Factory.Configuration == null)
                        {
                            this.SetDefaultConfig(logger);
                        }
                    }
                }



            }
            catch (Exception ex)
            {
                // Failures are only reported to ULS; logger may stay null and Log then goes to ULS
                // alone.
                this.TryToLogToULS(LogLevel.Error, ex);

            }
        }

        /// <summary>
        /// Builds the custom message and attaches it to the LogEvent.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        /// <returns>StringBuilder containing the BuiltCustomMessage.</returns>
        private StringBuilder BuildCustomMessage(string message, Exception exception)
        {

            StringBuilder exMessage = new StringBuilder(string.Empty);
            StackTrace fileCharakteristic = null;

            if (exception != null)
            {
                fileCharakteristic = new StackTrace(exception, true);
            }
            string codeFile = string.Empty;
            string codeLine = string.Empty;
            string codeColumn = string.Empty;

            //usage of the fields
            codeFile = filename;

            if ((fileCharakteristic != null) && (fileCharakteristic.FrameCount > 0))
            {

                // The last frame is the outermost one recorded in the exception's trace; without
                // file information the module path is kept.
                if (!(string.IsNullOrEmpty(fileCharakteristic.GetFrame(fileCharakteristic.FrameCount - 1).GetFileName())))
                {
                    codeFile = fileCharakteristic.GetFrame(fileCharakteristic.FrameCount - 1).GetFileName();
                }
                // GetFileLineNumber returns 0 when no line information is available.
                int codeline = fileCharakteristic.GetFrame(fileCharakteristic.FrameCount - 1).GetFileLineNumber();
                codeLine = codeline.ToString(CultureInfo.InvariantCulture);
                codeColumn = fileCharakteristic.GetFrame(fileCharakteristic.FrameCount - 1).GetFileColumnNumber().ToString(CultureInfo.InvariantCulture);
            }

            // Example with no exception: "File Name:" holds the module path, "Line Number:" and
            // "Column:" stay empty, then the message.
            exMessage.Append("File Name:         ");
            exMessage.Append(codeFile);
            exMessage.Append(Environment.NewLine);
            exMessage.Append("Line Number:       ");
            exMessage.Append(codeLine);
            exMessage.Append(Environment.NewLine);
            exMessage.Append("Column:            ");
            exMessage.Append(codeColumn);
            exMessage.Append(Environment.NewLine);
            exMessage.Append("Error Description: ");
            exMessage.Append(message);
            exMessage.Append(Environment.NewLine);
            if ((exception != null) && (exception.InnerException != null))
            {
                exMessage.Append("Inner Exception:   ");
                // Only the inner exception's stack trace is added, not its message.
                exMessage.Append(exception.InnerException.StackTrace);
                exMessage.Append(Environment.NewLine);
            }

            return exMessage;
        }

        /// <summary>
        /// Tries to log to ULS.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="exception">The exception.</param>
        internal void TryToLogToULS(LogLevel level, Exception exception)
        {
            try
            {
                // Error maps to EventSeverity.Error, Fatal to ErrorCritical and every other level
                // to None; all use TraceSeverity.Unexpected.
                if ((level == LogLevel.Error) && (exception != null))
                {
                    SPDiagnosticsService.Local.WriteTrace(
                        0, new SPDiagnosticsCategory("SharePointLogger", TraceSeverity.Unexpected, EventSeverity.Error), TraceSeverity.Unexpected, exception.Message, exception.StackTrace);
                }
                else if ((level == LogLevel.Fatal) && (exception != null))
                {
                    SPDiagnosticsService.Local.WriteTrace(
                        0, new SPDiagnosticsCategory("SharePointLogger", TraceSeverity.Unexpected, EventSeverity.ErrorCritical), TraceSeverity.Unexpected, exception.Message, exception.StackTrace);
                }
                else if (exception != null)
                {
                    SPDiagnosticsService.Local.WriteTrace(
                        0, new SPDiagnosticsCategory("SharePointLogger", TraceSeverity.Unexpected, EventSeverity.None), TraceSeverity.Unexpected, exception.Message, exception.StackTrace);
                }
            }
            catch (Exception ex)
            {
                // A ULS failure is written to NLog at Warn instead, so logging never throws from
                // here.
                if (logger != null)
                {
                    logger.LogException(LogLevel.Warn, "\"TryToLogToULS\" failed within the SharePointLogger", ex);
                }
            }
        }

        /// <summary>
        /// Sets the default NLog config file.
        /// </summary>
        /// <param name="logger">The logger.</param>
        internal void SetDefaultConfig(Logger logger)
        {
            SPSecurity.CodeToRunElevated rev = null;
            // Declared outside the delegate so the finally block can dispose the writer if writing
            // fails.
            StreamWriter sw = null;
            try
            {
                try
                {

                    //create the config file under the virtualpath of the web application
                    rev = delegate()
                    {

                        SPIisSettings iisSettings = null;
                        if (webApp == null)
                        {
                            if (SPContext.Current.Web.Site.WebApplication.IisSettings.ContainsKey(SPUrlZone.Default))
                            {
                                iisSettings = SPContext.Current.Web.Site.WebApplication.IisSettings[SPUrlZone.Default];
                            }
                            else
                            {
                                iisSettings = SPContext.Current.Web.Site.WebApplication.IisSettings[SPUrlZone.Default];
                            }
                        }
                        else
                        {
                            if (webApp.IisSettings.ContainsKey(SPUrlZone.Default))
                            {
                                iisSettings = webApp.IisSettings[SPUrlZone.Default];
                            }
                            else
                            {
                                iisSettings = webApp.IisSettings[SPUrlZone.Default];
                            }
                        }

                        // The config file goes into the root folder of the Default zone's IIS
                        // site.
                        DirectoryInfo virtualDir = iisSettings.Path;

                        string pathToFile = Path.Combine(virtualDir.FullName, "NLog.config");


                        // CreateText overwrites an existing NLog.config.
                        sw = File.CreateText(pathToFile);

                        //write the NLogConfig Xml Snippet into the file
                        sw.Write(GetNLogConfig());
                        sw.Flush();
                        sw.Close();


                        //read and set the new config

                        XmlLoggingConfiguration newConfig = new XmlLoggingConfiguration(pathToFile);
                        // Applies to the logger factory, so loggers created afterwards see a
                        // configuration and skip writing the file.
                        logger.Factory.Configuration = newConfig;

                    };

                    // Runs elevated because the file is written below the web application's IIS
                    // directory.
                    SPSecurity.RunWithElevatedPrivileges(rev);
                }
                catch (Exception ex)
                {
                    this.TryToLogToULS(LogLevel.Error, ex);
                }
            }
            finally
            {
                if (sw != null)
                {
                    sw.Dispose();
                }
            }

        }


        /// <summary>
        /// Gets the NLog config file.
        /// </summary>
        /// <returns></returns>
        private static string GetNLogConfig()
        {
            // Written to disk unchanged; the rules send Trace and above to the local file, Info
            // and above to the network file and Warn and above to mail.
            return "<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n<nlog xmlns=\"http://www.nlog-project.org/schemas/NLog.netfx35.xsd\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n  <extensions>\r\n    <add assembly=\"NLog.Extended, Version=2.0.0.0, Culture=neutral, PublicKeyToken=95db9bdb350ff579\" />\r\n  </extensions>\r\n  <targets>\r\n    <target name=\"file\" xsi:type=\"File\" fileName=\"${basedir}/SPCampusLog.txt\" >\r\n      <layout xsi:type=\"SimpleLayout\">\r\n        <text>------------------------------------------------------------${newline}${event-context:CustomMessage}${newline}Date:              ${longdate}${newline}Server-Machine:    ${machinename}${newline}URL:               ${aspnet-request:serverVariable=Url}${newline}ASP.NET User:      ${aspnet-user-identity}${newline}Log level:         ${level}${newline}Client-Machine:    ${aspnet-request:serverVariable=remote_addr}${newline}Client-Browser:    ${aspnet-request:serverVariable=HTTP_USER_AGENT}${newline}Exception-Type:    ${exception:format=Type}${newline}User-Message:      ${message:withException=False}${newline}Message:           ${exception:format=Message}${newline}Stacktrace:        ${exception:format=StackTrace}${newline}</text>\r\n      </layout>\r\n    </target>\r\n    <target xsi:type=\"ImpersonatingWrapper\" name=\"networkfile\" domain=\"admin\" password=\"YOUR_PASSWORD\" userName=\"svc_log\">\r\n      <target name=\"networkfileImpersonated\" xsi:type=\"File\" fileName=\"\\\\fileserver.example\\silo\\Miscellaneous\\Logs\\${machinename}_${shortdate}.txt\" networkWrites=\"true\" >\r\n        <layout xsi:type=\"SimpleLayout\">\r\n          <text>------------------------------------------------------------${newline}${event-context:CustomMessage}${newline}Date:              ${longdate}${newline}Server-Machine:    ${machinename}${newline}URL:               ${aspnet-request:serverVariable=Url}${newline}ASP.NET User:      ${aspnet-user-identity}${newline}Log level:         ${level}${newline}Client-Machine:    ${aspnet-request:serverVariable=remote_addr}${newline}Client-Browser:    ${aspnet-request:serverVariable=HTTP_USER_AGENT}${newline}Exception-Type:    ${exception:format=Type}${newline}User-Message:      ${message:withException=False}${newline}Message:           ${exception:format=Message}${newline}Stacktrace:        ${exception:format=StackTrace}${newline}</text>\r\n        </layout>\r\n      </target>  \r\n    </target>\r\n    <target name=\"mailtarget\" xsi:type=\"Mail\" to=\"logs@mail.example\" from=\"${machinename}@noreply.example\" subject=\"[SPCampusLogger] ${level} ${aspnet-request:serverVariable=Url}\" smtpServer=\"smtp.example\">\r\n      <layout xsi:type=\"SimpleLayout\">\r\n        <text>------------------------------------------------------------${newline}${event-context:CustomMessage}${newline}Date:              ${longdate}${newline}Server-Machine:    ${machinename}${newline}URL:               ${aspnet-request:serverVariable=Url}${newline}ASP.NET User:      ${aspnet-user-identity}${newline}Log level:         ${level}${newline}Client-Machine:    ${aspnet-request:serverVariable=remote_addr}${newline}Client-Browser:    ${aspnet-request:serverVariable=HTTP_USER_AGENT}${newline}Exception-Type:    ${exception:format=Type}${newline}User-Message:      ${message:withException=False}${newline}Message:           ${exception:format=Message}${newline}Stacktrace:        ${exception:format=StackTrace}${newline}</text>\r\n      </layout>\r\n    </target>\r\n  </targets>\r\n <rules>\r\n  <logger name=\"*\" minlevel=\"Trace\" writeTo=\"file\" />\r\n  <logger name=\"*\" minlevel=\"Info\" writeTo=\"networkfile\" />\r\n   <logger name=\"*\" minlevel=\"Warn\" writeTo=\"mailtarget\" />\r\n </rules>\r\n</nlog>\r\n";
        }
        #endregion
    }
}
