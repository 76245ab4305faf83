/*
 * Reads the form-text key/value file into a dictionary and shows the start page with it. When that
 * page returns OK, runs the import form for the chosen database type with the same dictionary. If
 * the file is missing, an error box is shown and no form opens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace Data_Import
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Load form text from the configuration file.
            Dictionary<string, string> FormText = new Dictionary<string, string>();
            if (!File.Exists(@"C:\IlluminatusDXA\elralin\rsc\DataImport.ini"))
            {
                MessageBox.Show("Error loading form text. Exiting.", "Missing Resources", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                // Returning here ends Main, so no form is shown.
                return;
            }
            else
            {
                using (StreamReader Streamer = new StreamReader(@"C:\IlluminatusDXA\elralin\rsc\DataImport.ini"))
                {
                    while (!Streamer.EndOfStream)
                    {
                        string ThisLine = Streamer.ReadLine();
                        // Keeps lines longer than three characters that do not start with '#' and
                        // have '=' after the first character. For example, "Sex=Sex" is kept,
                        // while "#Sex=x" and "=abc" are skipped.
                        if (ThisLine.Length > 3 && ThisLine[0] != '#' && ThisLine.IndexOf('=') > 0)
                        {
                            string[] KeyValue = ThisLine.Split('=');
                            // The key is the text before the first '=' and the value is the text
                            // up to the next '='; neither is trimmed. A repeated key makes Add
                            // throw ArgumentException.
                            FormText.Add(KeyValue[0], KeyValue[1]);
                        }
                    }
                }
            }

            // Show the start page.
            StartPage Page = new StartPage(FormText);
            if (Page.ShowDialog() == DialogResult.OK)
            {
                // A DbType other than Hologic or GeLunar starts no form, and Main returns.
                if (Page.DbType == ImportDbType.Hologic)
                    Application.Run(new HologicImport(FormText));
                else if (Page.DbType == ImportDbType.GeLunar)
                    Application.Run(new LunarImport(FormText));
            }
        }
    }
}
