using System;
using System.IO;

namespace Data_Import
{
    /// <summary>
    /// Writes the program's messages to DataImport.log in the program's folder.
    /// </summary>
    public static class Logger
    {
        public static void LogAppMessage(string Message, bool AddTimeStamp)
        {
            if (AddTimeStamp)
                Message = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + Message;
            // The file is opened, appended to and closed on every call. An IO error propagates to
            // the caller.
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataImport.log"), Message + Environment.NewLine);
        }
    }
}
