/*
 * Writes plain-text log entries into dated folders under the logpath app setting, with one folder
 * each for year, month and day. CreateLog appends to an hourly file and LogAudit appends to a
 * daily audit or exception file chosen by iType. Both methods first call CreateDirectory to get
 * the current day's folder. Every write sits in a try block whose catch discards the exception, so
 * logging does not throw to its caller.
 */
using System;
using System.Configuration;
using System.IO;

namespace Ixtenex.Asset.WebAPI.General
{
    public class Log
    {
        public void CreateLog(string logMessage)
        {
            try
            {

                string LogPath = string.Empty;

                string Folderpath = CreateDirectory();

                string FolderName = @"\Sang_Log_AssetWeb";

                // The hour stamp gives one file per hour, and ".txt" is then added after ".log",
                // so each file name ends in ".log.txt".
                LogPath = Folderpath + FolderName + DateTime.Now.ToString("yyyyMMddHH") + ".log";

                FileInfo fileInfo = new FileInfo(LogPath + ".txt");

                // AppendText creates the file if it is missing and otherwise appends to it; the
                // using block closes the file after each entry.
                using (StreamWriter w = fileInfo.AppendText())
                {
                    w.Write("\r\n" + "\n" + "---------------------------------------------------------------" + "\n" + "\n" + "Log Entry : ");
                    w.Write(DateTime.Now.ToString() + " - " + "\r\n" + "-------------------------------------------------------------" + "\n" + logMessage);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

        }

        private static string CreateDirectory()
        {
            try
            {
                string logpath = ConfigurationManager.AppSettings["logpath"];

                if (!Directory.Exists(logpath))
                {
                    Directory.CreateDirectory(logpath);
                }
                // Each level is checked and created in turn; month and day come from int ToString
                // and are not zero-padded, so month 3 gives a folder named 3.
                if (!Directory.Exists(logpath + "\\" + DateTime.Now.Year.ToString()))
                {
                    Directory.CreateDirectory(logpath + "\\" + DateTime.Now.Year.ToString());
                }
                if (!Directory.Exists(logpath + "\\" + DateTime.Now.Year.ToString() + "\\" + DateTime.Now.Month.ToString()))
                {
                    Directory.CreateDirectory(logpath + "\\" + DateTime.Now.Year.ToString() + "\\" + DateTime.Now.Month.ToString());
                }
                if (!Directory.Exists(logpath + "\\" + DateTime.Now.Year.ToString() + "\\" + DateTime.Now.Month.ToString() + "\\" + DateTime.Now.Day.ToString()))
                {
                    Directory.CreateDirectory(logpath + "\\" + DateTime.Now.Year.ToString() + "\\" + DateTime.Now.Month.ToString() + "\\" + DateTime.Now.Day.ToString());
                }
                return logpath + "\\" + DateTime.Now.Year.ToString() + "\\" + DateTime.Now.Month.ToString() + "\\" + DateTime.Now.Day.ToString();

            }
            catch (Exception ex)
            {
                ex.ToString();
                // If this fails, for example when the logpath setting is missing, the empty return
                // means callers build their file path without the dated folder.
                return string.Empty;
            }
        }

        public void LogAudit(string logMessage, string fileName, int iType)
        {
            try
            {
                string LogPath = string.Empty;
                // Only iType 1 selects the audit file; any other value, including 0, writes to the
                // exception file.
                if (iType == 1)
                {
                    LogPath = CreateDirectory() + "\\" + "Ixtenex_API_Audit_" + fileName + ".log";
                }
                else
                {
                    LogPath = CreateDirectory() + "\\" + "Ixtenex_API_Exception_" + fileName + ".log";
                }



                // Passing true appends, so repeated calls with the same fileName on the same day
                // add to one file.
                using (StreamWriter w = new StreamWriter(LogPath, true))
                {
                    w.WriteLine(" Date : " + DateTime.Now.ToString() + Environment.NewLine + "Message : " + logMessage);
                    w.WriteLine(Environment.NewLine + "--------------------------------------------------------------------------------" + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
    }
}
