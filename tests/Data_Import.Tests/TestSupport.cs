/*
 * Shared test helpers: they find files next to the test binaries, parse the shipped form texts,
 * reach private fields and methods by reflection, build a fresh Firebird database from the shipped
 * schema, and fill DataSets with tables. DialogAnswers clicks through modal dialogs from a UI
 * timer while the code under test waits on them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using Data_Import.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Data_Import.Tests
{
    internal static class TestSupport
    {
        public static string Output(string Name)
        {
            // Files resolve against the base directory of the test binaries, whatever the current
            // directory is.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Name);
        }

        // The shipped form texts, read as Program.Main reads them (a key twice throws).
        public static Dictionary<string, string> FormText()
        {
            Dictionary<string, string> Text = new Dictionary<string, string>();
            // A line is kept if it is longer than 3 characters, does not start with '#' and has
            // '=' after its first character; "A=b=c" gives key A and value b, because anything
            // after a second '=' is dropped.
            foreach (string Line in File.ReadAllLines(Output("rsc/DataImport.ini")))
                if (Line.Length > 3 && Line[0] != '#' && Line.IndexOf('=') > 0)
                    Text.Add(Line.Split('=')[0], Line.Split('=')[1]);
            return Text;
        }

        public static T Field<T>(object Target, string Name)
        {
            // Only non-public instance fields declared on the runtime type itself are found; a
            // missing name makes GetField return null, so the call fails with
            // NullReferenceException.
            return (T)Target.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Target);
        }

        public static object Call(object Target, string Name)
        {
            // Invoke is passed no arguments, so this works only for parameterless methods; a bool
            // result comes back boxed.
            return Target.GetType().GetMethod(Name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Target, null);
        }

        // A fresh Elralin database made from the shipped schema; the program's setting points at it.
        public static FbConnection NewElralin()
        {
            // A new file name is made on every call, so each test gets its own empty database.
            string ConnString = "ServerType=1;User=SYSDBA;ClientLibrary=libfbclient.so.2;Database=" +
                                Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".fdb");
            FbConnection.CreateDatabase(ConnString, overwrite: true);
            // Code under test that reads the ElralinConnection setting now connects to this
            // database; the setting is not saved.
            Settings.Default["ElralinConnection"] = ConnString;
            FbConnection Conn = new FbConnection(ConnString);
            Conn.Open();
            // The script is split on ';', and the blank piece after the last statement is skipped.
            foreach (string Statement in File.ReadAllText(Output("rsc/Elralin.sql")).Split(';'))
                if (Statement.Trim().Length > 0)
                    Execute(Conn, Statement);
            // The connection is returned still open, and the caller is responsible for closing it.
            return Conn;
        }

        public static object Execute(FbConnection Conn, string Sql, params object[] Values)
        {
            FbCommand Command = new FbCommand(Sql, Conn);
            for (int i = 0; i < Values.Length; i++)
                Command.Parameters.Add("@p" + i, Values[i]);
            return Command.ExecuteScalar();
        }

        // Adds a source table: columns named as given, typed by the first row's values.
        public static void AddTable(DataSet Source, string Name, string Columns, params object[][] Rows)
        {
            DataTable Table = Source.Tables.Add(Name);
            string[] Names = Columns.Split(',');
            for (int i = 0; i < Names.Length; i++)
                Table.Columns.Add(Names[i], Rows[0][i].GetType());
            foreach (object[] Row in Rows)
                Table.Rows.Add(Row);
        }
    }

    // Answers the open PatientDetails or MismatchForm dialogs as a user would: a click on the next named button
    // (ButtonCancel once the answers run out). Answered lists the dialogs in the order they came.
    internal sealed class DialogAnswers : IDisposable
    {
        public readonly List<string> Answered = new List<string>();
        private readonly Queue<string> Buttons;
        /// <summary>
        /// This is a Windows Forms timer, so it ticks on the UI thread only while messages are
        /// pumped, for example inside a dialog's ShowDialog loop.
        /// </summary>
        private readonly Timer Clock = new Timer { Interval = 100 };
        /// <summary>
        /// The dialog answered last is remembered, so it is not clicked again if it is still open
        /// at the next tick.
        /// </summary>
        private Form Last;

        public DialogAnswers(params string[] ButtonNames)
        {
            Buttons = new Queue<string>(ButtonNames);
            Clock.Tick += Answer;
            Clock.Start();
        }

        private void Answer(object sender, EventArgs e)
        {
            foreach (Form Dialog in Application.OpenForms)
            {
                if (Dialog == Last || !Dialog.Visible || !(Dialog is PatientDetails || Dialog is MismatchForm))
                    continue;
                Last = Dialog;
                Answered.Add(Dialog.GetType().Name);
                ((Button)Dialog.Controls.Find(Buttons.Count > 0 ? Buttons.Dequeue() : "ButtonCancel", true)[0]).PerformClick();
                // Only one dialog is answered per tick.
                return;
            }
        }

        public void Dispose()
        {
            // Disposing stops the timer, so nothing gets clicked after the test ends.
            Clock.Dispose();
        }
    }
}
