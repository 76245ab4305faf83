/*
 * Imports patients from a source database into the Elralin Firebird database. Connect asks for
 * connection fields, and only after it succeeds is Import enabled. Import reads every table the
 * subclass names into one DataSet, and the subclass turns that DataSet into patients with
 * ReadPatient, ReadRows and the reflection-based FillFromRow. ImportDataSet then matches each
 * patient, asks the user through MismatchForm or PatientDetails, and writes a CAT1Q row or a memo.
 * Every outcome goes to the result list and the log through ShowResult, followed by a count of
 * saved, merged and skipped patients.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Data_Import.Properties;

namespace Data_Import
{
    /// <summary>
    /// The steps both import windows share: connect to the source database, read it, match each patient
    /// against the Elralin database, let the user decide and write the decision.
    /// </summary>
    public abstract class ImportWindow : Form
    {
        /// <summary>
        /// Form texts by key. Every key looked up here must exist, because the Dictionary indexer
        /// throws KeyNotFoundException for a missing one.
        /// </summary>
        protected readonly Dictionary<string, string> FormText;
        private readonly string TitleKey;
        /// <summary>
        /// Table names to read from the source. Each becomes a DataTable of the same name, which
        /// BuildPatients and ReadRows look up by name.
        /// </summary>
        private readonly string[] SourceTables;
        /// <summary>
        /// Null until the connection dialog returns OK. The Import button stays disabled until
        /// then, so it cannot reach ReadSourceDatabase before this is set.
        /// </summary>
        private SqlConnFields ConnFields;

        private IContainer components = null;
        private Label TitleText;
        private Button ButtonConnect;
        private Button ButtonImport;
        private ListBox ResultList;
        private Button ButtonClose;

        /// <param name="TextDict">Reference to the form text dictionary.</param>
        /// <param name="Title">Form text key of the window's title.</param>
        /// <param name="Tables">The source tables to read.</param>
        protected ImportWindow(Dictionary<string, string> TextDict, string Title, string[] Tables)
        {
            // The controls must exist before LoadTranslations sets their texts.
            InitializeComponent();
            FormText = TextDict;
            TitleKey = Title;
            SourceTables = Tables;
            LoadTranslations();
        }

        /// <summary>
        /// Builds the imported patients from the source tables, one DataTable each.
        /// </summary>
        internal abstract List<PatientBase> BuildPatients(DataSet Source);

        /// <summary>
        /// How many scans the imported patient brings.
        /// </summary>
        internal abstract int ScanCount(PatientBase Patient);

        private void LoadTranslations()
        {
            this.Text = FormText[TitleKey];
            TitleText.Text = FormText[TitleKey];
            // Centres the title using the label's width after the new text is set, because
            // AutoSize resizes the label to fit it.
            TitleText.Left = (this.Width - TitleText.Width) / 2;
            ButtonConnect.Text = FormText["Connect"];
            ButtonImport.Text = FormText["Import"];
            ButtonClose.Text = FormText["Close"];
        }

        private void ButtonConnect_Click(object sender, EventArgs e)
        {
            // The dialog starts from the last accepted fields, which are null the first time.
            // Cancel keeps those fields and leaves the Import button as it was.
            using (SqlConnInfo ConnInfo = new SqlConnInfo(FormText, ConnFields))
            {
                if (ConnInfo.ShowDialog(this) == DialogResult.OK)
                {
                    ConnFields = ConnInfo.ConnFields;
                    ButtonImport.Enabled = true;
                }
            }
        }

        private void ButtonImport_Click(object sender, EventArgs e)
        {
            try
            {
                // A failure outside a single patient ends the whole import with one ImportError
                // line. Examples are a failed connection or a source without a Patient table.
                // Failures while writing one patient are caught inside ImportDataSet instead.
                ImportDataSet(ReadSourceDatabase());
            }
            catch (Exception ex)
            {
                ShowResult(string.Format(FormText["ImportError"], ex.Message));
            }
        }

        private void ButtonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private DataSet ReadSourceDatabase()
        {
            DataSet Source = new DataSet();
            // The four connection fields fill the placeholders of SqlConnInfo.ConnectionSQLServer
            // in this order. The connection is closed before the DataSet is returned, so the
            // patients are built from memory.
            using (OleDbConnection Conn = new OleDbConnection(string.Format(SqlConnInfo.ConnectionSQLServer,
                ConnFields.ServerInstance, ConnFields.Database, ConnFields.Username, ConnFields.Password)))
            {
                Conn.Open();
                foreach (string Table in SourceTables)
                    new OleDbDataAdapter("SELECT * FROM " + Table, Conn).Fill(Source, Table);
            }
            return Source;
        }

        /// <summary>
        /// Takes each patient of the source data in turn: matches it against the Elralin database,
        /// asks the user and writes the answer.
        /// </summary>
        internal void ImportDataSet(DataSet Source)
        {
            // Counters for the summary. Each patient handled counts once, as saved, merged or
            // skipped; patients left unhandled after a cancel count in none.
            int Saved = 0;
            int Merged = 0;
            int Skipped = 0;
            // Once the user picks Save all, later new or fully matched patients are written with
            // their proposed action and no dialog. Mismatches are still asked.
            bool SaveAll = false;
            // One Firebird connection serves matching, scan counts and writes for the whole run.
            // Search is a MismatchForm used only for its queries; it is never shown.
            using (FbConnection Conn = new FbConnection(Settings.Default.ElralinConnection))
            using (MismatchForm Search = new MismatchForm(FormText))
            {
                Conn.Open();
                foreach (PatientBase Patient in BuildPatients(Source))
                {
                    PatientBase ElralinPat = new PatientBase();
                    int Qno;
                    string ExistingData;
                    // When a stored patient is found, this fills ElralinPat, Qno and ExistingData
                    // with that patient's data, CAT1Q key and memo.
                    MatchResult Match = Search.FindMatchingID(Conn, Patient, ref ElralinPat, out Qno, out ExistingData);
                    // The ID a new record is written under. It is the source ID unless a mismatch
                    // renames it below.
                    string PatientID = Patient.PatientID;
                    ImportAction Action;
                    // A failed lookup skips the patient without asking the user.
                    if (Match == MatchResult.ErrorState)
                    {
                        ShowResult(string.Format(FormText["PatientError"], Patient.PatientID));
                        Skipped++;
                        continue;
                    }
                    else if (Match == MatchResult.PartialMismatch)
                    {
                        using (MismatchForm Mismatch = new MismatchForm(FormText))
                        {
                            // The dialog shows the number of imported scans beside the number
                            // already stored for Qno.
                            Mismatch.SetPatientData(Patient, ElralinPat, ScanCount(Patient), Mismatch.GetScanCountFromQno(Conn, Qno));
                            Mismatch.ShowDialog(this);
                            Action = Mismatch.GetUserAction();
                        }
                        // A mismatching patient saved as new gets the stored ID plus _imp (P3
                        // becomes P3_imp), so it sits beside the stored record under another
                        // KEYNUMBER. A merge writes into Qno and does not use this ID.
                        PatientID = ElralinPat.PatientID + "_imp";
                    }
                    else
                    {
                        // Proposed action: merge into the found record on a full match; otherwise,
                        // for a patient that was not found, save as new.
                        Action = Match == MatchResult.FullMatch ? ImportAction.MergeRecord : ImportAction.SaveAsNew;
                        if (!SaveAll)
                        {
                            using (PatientDetails Details = new PatientDetails(FormText))
                            {
                                Details.SetPatientData(Action, Patient, ScanCount(Patient));
                                Details.ShowDialog(this);
                                // Save all keeps the proposed action for this patient too; it only
                                // suppresses the dialogs for later patients.
                                if (Details.GetUserAction() == ImportAction.SaveAll)
                                    SaveAll = true;
                                else
                                    Action = Details.GetUserAction();
                            }
                        }
                    }

                    // Cancel stops the loop. Patients already written stay written, and the
                    // summary still follows.
                    if (Action == ImportAction.UserCancel)
                    {
                        ShowResult(FormText["ImportCancelled"]);
                        break;
                    }
                    // A failed write is logged with its exception message and counted as skipped,
                    // and the import goes on with the next patient.
                    try
                    {
                        if (Action == ImportAction.SaveAsNew)
                        {
                            WritePatient(Conn, Action, Patient, PatientID, Qno, ExistingData);
                            ShowResult(string.Format(FormText["PatientSaved"], Patient.PatientID, PatientID));
                            Saved++;
                        }
                        else if (Action == ImportAction.MergeRecord)
                        {
                            WritePatient(Conn, Action, Patient, PatientID, Qno, ExistingData);
                            ShowResult(string.Format(FormText["PatientMerged"], Patient.PatientID));
                            Merged++;
                        }
                        else
                        {
                            ShowResult(string.Format(FormText["PatientSkipped"], Patient.PatientID));
                            Skipped++;
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowResult(string.Format(FormText["PatientError"], Patient.PatientID));
                        Logger.LogAppMessage(ex.Message, true);
                        Skipped++;
                    }
                }
            }
            // Shown after the connection is closed, including after a cancel.
            ShowResult(string.Format(FormText["ImportSummary"], Saved, Merged, Skipped));
        }

        /// <summary>
        /// SaveAsNew inserts a CAT1Q row with the next QNO; MergeRecord merges this import into the memo of Qno,
        /// keeping what the memo held (ExistingData).
        /// </summary>
        private void WritePatient(FbConnection Conn, ImportAction Action, PatientBase Patient, string PatientID, int Qno, string ExistingData)
        {
            // The memo starts empty. Only a merge with non-empty ExistingData starts from the
            // stored JSON instead.
            JObject Memo = new JObject();
            // The UPDATE is the default. SaveAsNew swaps in an INSERT on the same command, so the
            // @Qno and @Memo parameters added below serve both statements.
            FbCommand Command = new FbCommand("UPDATE CAT1Q SET DEMOMEMO2 = @Memo WHERE QNO = @Qno", Conn);
            if (Action == ImportAction.SaveAsNew)
            {
                // The new key is the highest QNO plus one, or 1 on an empty table. For example,
                // with QNOs 1 and 2 stored, the new row gets 3.
                Qno = Convert.ToInt32(new FbCommand("SELECT COALESCE(MAX(QNO), 0) + 1 FROM CAT1Q", Conn).ExecuteScalar());
                Command.CommandText = "INSERT INTO CAT1Q (QNO, KEYNUMBER, STRING0, DATE1, DEMOINT1, DEMOMEMO2) " +
                                      "VALUES (@Qno, @PatID, @PatName, @DOB, @Sex, @Memo)";
                Command.Parameters.Add("@PatID", PatientID);
                Command.Parameters.Add("@PatName", Patient.Last_Name);
                // .Date drops the time of day.
                Command.Parameters.Add("@DOB", Patient.BirthDate.Date);
                Command.Parameters.Add("@Sex", (int)Patient.Sex);
            }
            else if (ExistingData.Length > 0)
                Memo = JObject.Parse(ExistingData);

            // Only the property matching the patient's type gets a value; the other is null. With
            // Json.NET's default settings, Merge keeps memo keys the import lacks and merges
            // nested objects key by key. It appends to arrays already present and does not
            // overwrite an existing value with null.
            Memo.Merge(JObject.FromObject(new ImportedPatient { HologicImport = Patient as HologicPatient, LunarImport = Patient as LunarPatient }));
            Command.Parameters.Add("@Qno", Qno);
            // Formatting.None writes the memo as compact single-line JSON.
            Command.Parameters.Add("@Memo", Memo.ToString(Formatting.None));
            Command.ExecuteNonQuery();
        }

        private void ShowResult(string Message)
        {
            // Each message goes to the window's list and, with a timestamp, to the log file.
            ResultList.Items.Add(Message);
            Logger.LogAppMessage(Message, true);
        }

        /// <summary>
        /// Reads a patient from a row of the Patient table; Sex 'M' or 'F' as read into StrSex.
        /// </summary>
        protected static T ReadPatient<T>(DataRow Row) where T : PatientBase, new()
        {
            // T needs a parameterless constructor. FillFromRow then copies every column that
            // matches a field.
            T Patient = new T();
            FillFromRow(Patient, Row, "");
            // Sex is an enum, which FillFromRow skips, so it is set here. Only an exact,
            // case-sensitive M or F sets a sex; anything else, such as U, gives None.
            Patient.StrSex = Row["Sex"].ToString();
            if (Patient.StrSex == "M")
                Patient.Sex = ElralinSex.Male;
            else if (Patient.StrSex == "F")
                Patient.Sex = ElralinSex.Female;
            else
                Patient.Sex = ElralinSex.None;
            return Patient;
        }

        /// <summary>
        /// The rows of the source table whose KeyColumn holds Key, each read into a new T.
        /// </summary>
        protected static List<T> ReadRows<T>(DataSet Source, string Table, string KeyColumn, string Key) where T : new()
        {
            List<T> Items = new List<T>();
            // A scan table the source did not deliver gives an empty list, not an error.
            if (!Source.Tables.Contains(Table))
                return Items;
            foreach (DataRow Row in Source.Tables[Table].Rows)
            {
                // Keys are compared as text, so a numeric key column matches the string form of
                // the value.
                if (Row[KeyColumn].ToString() != Key)
                    continue;
                T Item = new T();
                FillFromRow(Item, Row, "");
                Items.Add(Item);
            }
            return Items;
        }

        /// <summary>
        /// Fills each public field of Target from the column of the same name (Prefix before it);
        /// a field that holds a region object is filled from the columns named Field_Value.
        /// </summary>
        private static void FillFromRow(object Target, DataRow Row, string Prefix)
        {
            // Type.GetFields returns public fields only, so properties and private fields are
            // never filled.
            foreach (FieldInfo Field in Target.GetType().GetFields())
            {
                string Column = Prefix + Field.Name;
                // Read-only, enum and generic fields, such as the scan lists, are left for the
                // callers to set.
                if (Field.IsInitOnly || Field.FieldType.IsEnum || Field.FieldType.IsGenericType)
                    continue;
                // A class field other than string is treated as a region. It is always created,
                // even when no column matches, and its fields are read from columns prefixed with
                // its name and an underscore. For example, Neck.BMD comes from Neck_BMD and
                // R_UD.BMC from R_UD_BMC.
                if (Field.FieldType.IsClass && Field.FieldType != typeof(string))
                {
                    object Region = Activator.CreateInstance(Field.FieldType);
                    FillFromRow(Region, Row, Column + "_");
                    Field.SetValue(Target, Region);
                }
                else if (Row.Table.Columns.Contains(Column) && !Row.IsNull(Column))
                    Field.SetValue(Target, Convert.ChangeType(Row[Column], Field.FieldType, CultureInfo.InvariantCulture));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.TitleText = new Label();
            this.ButtonConnect = new Button();
            this.ButtonImport = new Button();
            this.ResultList = new ListBox();
            this.ButtonClose = new Button();
            this.SuspendLayout();
            // 
            // TitleText
            // 
            this.TitleText.AutoSize = true;
            this.TitleText.Font = new Font("Segoe UI", 14F);
            this.TitleText.Location = new Point(200, 9);
            this.TitleText.Name = "TitleText";
            this.TitleText.Size = new Size(175, 25);
            this.TitleText.TabIndex = 0;
            this.TitleText.Text = "Import Patient Data";
            // 
            // ButtonConnect
            // 
            this.ButtonConnect.Location = new Point(12, 49);
            this.ButtonConnect.Name = "ButtonConnect";
            this.ButtonConnect.Size = new Size(150, 27);
            this.ButtonConnect.TabIndex = 1;
            this.ButtonConnect.Text = "Connect";
            this.ButtonConnect.UseVisualStyleBackColor = true;
            this.ButtonConnect.Click += new EventHandler(this.ButtonConnect_Click);
            // 
            // ButtonImport
            // 
            this.ButtonImport.Enabled = false;
            this.ButtonImport.Location = new Point(168, 49);
            this.ButtonImport.Name = "ButtonImport";
            this.ButtonImport.Size = new Size(150, 27);
            this.ButtonImport.TabIndex = 2;
            this.ButtonImport.Text = "Import";
            this.ButtonImport.UseVisualStyleBackColor = true;
            this.ButtonImport.Click += new EventHandler(this.ButtonImport_Click);
            // 
            // ResultList
            // 
            this.ResultList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.ResultList.HorizontalScrollbar = true;
            this.ResultList.Location = new Point(12, 88);
            this.ResultList.Name = "ResultList";
            this.ResultList.Size = new Size(560, 308);
            this.ResultList.TabIndex = 3;
            // 
            // ButtonClose
            // 
            this.ButtonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.ButtonClose.Location = new Point(497, 412);
            this.ButtonClose.Name = "ButtonClose";
            this.ButtonClose.Size = new Size(75, 27);
            this.ButtonClose.TabIndex = 4;
            this.ButtonClose.Text = "Close";
            this.ButtonClose.UseVisualStyleBackColor = true;
            this.ButtonClose.Click += new EventHandler(this.ButtonClose_Click);
            // 
            // ImportWindow
            // 
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(584, 451);
            this.Controls.Add(this.ButtonClose);
            this.Controls.Add(this.ResultList);
            this.Controls.Add(this.ButtonImport);
            this.Controls.Add(this.ButtonConnect);
            this.Controls.Add(this.TitleText);
            this.Font = new Font("Segoe UI", 10F);
            this.Margin = new Padding(3, 4, 3, 4);
            this.Name = "ImportWindow";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ImportWindow";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
