/*
 * Finds an imported patient whose ID already exists in a Firebird database and presents the
 * conflict for the user to resolve. FindMatchingID reads the stored patient into a PatientBase,
 * classifies the match and returns the record's Qno. GetScanCountFromQno takes that Qno, and
 * SetPatientData fills the side-by-side comparison table. Each of the four action buttons stores
 * an ImportAction and closes the form, and GetUserAction returns that choice. All visible text
 * comes from the dictionary passed to the constructor, so every key the form reads must be
 * present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using System.Data;
using TelroTor;

namespace Data_Import
{
    public class MismatchForm : Form
    {
        /// <summary>
        /// Holds the localised strings, read with keys such as ConflictTitle or NewID. They are
        /// read with the indexer, so a missing key throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, string> FormText;
        /// <summary>
        /// Starts as ErrorState and changes only when an action button is clicked, so a form closed
        /// any other way reports ErrorState.
        /// </summary>
        private ImportAction UserAction;

        private IContainer components = null;
        private Label TitleText;
        private Label InfoLabel1;
        private DataGridView PatTable;
        private DataGridViewTextBoxColumn ResultType;
        private DataGridViewTextBoxColumn ExistingPat;
        private DataGridViewTextBoxColumn ImportPat;
        private Label InfoLabel2;
        private Button ButtonMerge;
        private Label LabelMerge;
        private GroupBox ActionGroupBox;
        private Label LabelSkip;
        private Button ButtonSkip;
        private Label NewPatID;
        private Label LabelNewPat;
        private Button ButtonNewPat;
        private Button ButtonCancel;
        private Label LabelCancel;

        // User Action
        public ImportAction GetUserAction() { return UserAction; }

        /// <summary>
        /// InitializeComponent must run first because LoadTranslations writes into the controls it
        /// creates. FormText is assigned before LoadTranslations because that method reads it.
        /// </summary>
        public MismatchForm(Dictionary<string, string> TextDict)
        {
            InitializeComponent();

            FormText = TextDict;
            LoadTranslations();

            UserAction = ImportAction.ErrorState;
        }

        // Populate patient data in the conflict table
        public void SetPatientData(PatientBase JsonPat, PatientBase ElralinPat, int JsonScanCount = -1, int ElralinScanCount = -1)
        {
            // The name may only be stored in DICOM format with ^ 
            // Parse if necessary and pass the ^ as delimiter
            string JsonName = JsonPat.Last_Name;
            string ElralinName = ElralinPat.Last_Name;

            // Only names that contain ^ and no = are converted; any other name is shown exactly as
            // stored.
            if (JsonName.Contains("^") && !JsonName.Contains("="))
                JsonName = Strings.DicomNameToString(JsonName);

            if (ElralinName.Contains("^") && !ElralinName.Contains("="))
                ElralinName = Strings.DicomNameToString(ElralinName);

            // Clearing the rows first lets the same form be refilled without keeping rows from an
            // earlier call.
            PatTable.Rows.Clear();
            PatTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            PatTable.RowHeadersVisible = false;

            // Each row holds a label, the existing database value and the imported value, matching
            // the column order ResultType, ExistingPat, ImportPat.
            PatTable.Rows.Add(new object[] { FormText["PatientID"], ElralinPat.PatientID, JsonPat.PatientID });
            PatTable.Rows.Add(new object[] { FormText["PatientName"], ElralinName, JsonName });
            PatTable.Rows.Add(new object[] { FormText["DateOfBirth"], ElralinPat.BirthDate.ToShortDateString(), JsonPat.BirthDate.ToShortDateString() });
            PatTable.Rows.Add(new object[] { FormText["Sex"], ElralinPat.Sex.ToString(), JsonPat.Sex.ToString() });

            // number of scans - from Q if scans have been imported, or -1 for record not imported (don't bother)
            if (JsonScanCount > 0 || ElralinScanCount > 0)
            {
                // The row appears only when at least one count is positive, and a side passed as
                // -1 stays blank. For example, imported 3 with existing -1 shows "3" and an empty
                // existing cell, while 0 and 0 add no row.
                string JsonScanText = "";
                string ElralinScanText = "";

                if (JsonScanCount >= 0)
                    JsonScanText = JsonScanCount.ToString();

                if (ElralinScanCount >= 0)
                    ElralinScanText = ElralinScanCount.ToString();

                PatTable.Rows.Add(new object[] { FormText["NumberOfScans"], ElralinScanText, JsonScanText });
            }

            // Shows the existing ID with "_imp" appended, so "1234" becomes "1234_imp", placed in
            // the {0} slot of the NewID text.
            NewPatID.Text = string.Format(FormText["NewID"], ElralinPat.PatientID + "_imp");
        }

        // Edit text to be displayed based on localization file selected by user in config
        private void LoadTranslations()
        {
            // Every key read here must exist in FormText, or construction fails. TitleText is
            // AutoSize, so its Width already reflects the translated text when the centering below
            // runs.
            this.Text = FormText["ConflictTitle"];
            TitleText.Text = FormText["ConflictTitle"];
            // resize and reposition title so that it is still centered
            TitleText.Left = (this.Width - TitleText.Width) / 2;

            InfoLabel1.Text = FormText["Message1"];
            InfoLabel2.Text = FormText["Message2"];

            PatTable.Columns[0].HeaderText = "";
            PatTable.Columns[1].HeaderText = FormText["ExistingPatient"];
            PatTable.Columns[2].HeaderText = FormText["ImportedRecord"];

            // Pads the caption with a space on each side, matching the designer's default " Take
            // an Action ".
            ActionGroupBox.Text = String.Format(" {0} ", FormText["TakeAnAction"]);
            ButtonSkip.Text = FormText["DoNotImport"];
            ButtonMerge.Text = FormText["MergeData"];
            ButtonNewPat.Text = FormText["SaveAsNew"];
            ButtonCancel.Text = FormText["CancelImport"];

            LabelSkip.Text = FormText["SkipMessage"];
            LabelMerge.Text = FormText["MergeMessage"];
            LabelNewPat.Text = FormText["NewPatMessage"];
            LabelCancel.Text = FormText["CancelMessage"];
        }

        // User decides what to do with the conflicting record
        #region UserActions

        private void ButtonSkip_Click(object sender, EventArgs e)
        {
            // Each handler stores its action before Close, so GetUserAction still returns the
            // choice after the form has closed.
            UserAction = ImportAction.DoNothing;
            Close();
        }

        private void ButtonMerge_Click(object sender, EventArgs e)
        {
            UserAction = ImportAction.MergeRecord;
            Close();
        }

        private void ButtonNewPat_Click(object sender, EventArgs e)
        {
            UserAction = ImportAction.SaveAsNew;
            Close();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            UserAction = ImportAction.UserCancel;
            Close();
        }

        #endregion

        #region DatabaseQuery

        /// <summary>
        /// Looks up the stored row whose KEYNUMBER equals the imported PatientID and copies its
        /// values into ElralinPat, which the caller must supply as an existing object. Returns
        /// ErrorState if the connection is not open or anything inside the try throws, and
        /// DoesNotExist if no row is found. Otherwise returns FullMatch when ID, converted
        /// Last_Name, birth day and Sex all agree, and PartialMismatch when any differs. Qno stays
        /// -1 and ExistingData stays empty unless a row is read.
        /// </summary>
        public MatchResult FindMatchingID(FbConnection fbConnection, PatientBase JsonPat, ref PatientBase ElralinPat, out int Qno, out string ExistingData)
        {
            Qno = -1;
            ExistingData = "";

            if (fbConnection.State != ConnectionState.Open)
                return MatchResult.ErrorState;

            try
            {
                // FIRST 1 returns a single row even if several share the key. Columns 0 to 5 of
                // this select list are the positions the Get calls below index.
                string strCmd = "SELECT FIRST 1 QNO, KEYNUMBER as PatID, STRING0 as PatName, " +
                                "DATE1 as DOB, DEMOINT1 as Sex, DEMOMEMO2 FROM CAT1Q " +
                                "WHERE KEYNUMBER = @RecID";

                FbCommand fbCommand = new FbCommand(strCmd, fbConnection);

                // Passes the imported ID as a parameter value instead of writing it into the SQL
                // text.
                fbCommand.Parameters.Add("@RecID", JsonPat.PatientID);

                using (FbDataReader fbDataReader = fbCommand.ExecuteReader())
                {
                    // Read must move onto the row before any Get call can return its values.
                    if (!fbDataReader.HasRows || !fbDataReader.Read())
                        return MatchResult.DoesNotExist;

                    Qno = fbDataReader.GetInt32(0);

                    // Stored values are trimmed so that padding does not count as a difference;
                    // the imported ID is compared untrimmed.
                    ElralinPat.PatientID = fbDataReader.GetString(1).Trim();
                    ElralinPat.Last_Name = fbDataReader.GetString(2).Trim();
                    // sometimes storing wrong type, but value is NULL
                    if (!fbDataReader.IsDBNull(3))
                        ElralinPat.BirthDate = fbDataReader.GetDateTime(3).Date;
                    // Casts the integer straight to the enum, so an unnamed value still converts
                    // and matches only an imported Sex with the same number.
                    ElralinPat.Sex = (ElralinSex)fbDataReader.GetInt32(4);

                    // If there are bone health questionnaire answers read them
                    // The field will always be about 5 characters with no questionnaire in DXA
                    if (fbDataReader.GetString(5).Trim().Length > 5)
                        ExistingData = fbDataReader.GetString(5).Trim();

                    // The name is usually read and stored in DICOM format with ^ 
                    string JsonName = JsonPat.Last_Name;
                    string ElralinName = ElralinPat.Last_Name;

                    if (JsonName.Contains("^") && !JsonName.Contains("="))
                        JsonName = Strings.DicomNameToString(JsonName);

                    if (ElralinName.Contains("^") && !ElralinName.Contains("="))
                        ElralinName = Strings.DicomNameToString(ElralinName);

                    // Only Last_Name is compared for the name, after the same ^ conversion
                    // SetPatientData applies. Birth dates are compared by day only.
                    if (JsonPat.PatientID == ElralinPat.PatientID && ElralinName == JsonName &&
                        ElralinPat.BirthDate.Date == JsonPat.BirthDate.Date && ElralinPat.Sex == JsonPat.Sex)
                        return MatchResult.FullMatch;
                    else
                        return MatchResult.PartialMismatch;

                }

            }
            catch (Exception ex)
            {
                // Shows and logs the patient ID that failed, then logs the exception text. A type
                // mismatch while reading also lands here and returns ErrorState.
                MessageBox.Show(string.Format(FormText["ExceptionInSearch"], JsonPat.PatientID));
                Logger.LogAppMessage(string.Format(FormText["ExceptionInSearch"], JsonPat.PatientID), true);
                Logger.LogAppMessage(ex.Message, true);

                return MatchResult.ErrorState;
            }
        }

        /// <summary>
        /// Counts the rows that join CAT1D to CAT1I entries of OBJECTTYPE 'SCD' for the given Qno.
        /// Three matching rows give 3. Returns -1 if the connection is not open or the query fails
        /// before reading starts; SetPatientData shows -1 as a blank cell.
        /// </summary>
        public int GetScanCountFromQno(FbConnection fbConnection, int Qno)
        {
            int ScanCount = -1;

            if (fbConnection.State != ConnectionState.Open)
                return ScanCount;

            try
            {
                string sqlCmd = "Select D.SNO,I.OBJECTID,I.CREATION from CAT1D D " +
                                "inner join CAT1I I on D.SNO=I.SNO where I.OBJECTTYPE='SCD' AND D.Qno=@QNO";

                using (FbCommand fbCommand = new FbCommand(sqlCmd, fbConnection))
                {
                    fbCommand.Parameters.Add("@QNO", Qno);

                    using (FbDataReader fbDataReader = fbCommand.ExecuteReader())
                    {
                        // Set to 0 only once the reader exists, so a failure while opening the
                        // query leaves -1 instead of 0.
                        ScanCount = 0;

                        while (fbDataReader.Read())
                            ScanCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Qno fills the {0} slot of the localised message. The error is only logged, not
                // shown, and whatever count was reached is returned.
                Logger.LogAppMessage(string.Format(FormText["ExceptionInSearch"] + ": " + ex.Message, Qno), true);
            }

            return ScanCount;
        }

        #endregion

        /// <summary>
        /// Disposes the components container when disposing is true, then lets the base form
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the controls with English default text, which LoadTranslations then replaces.
        /// The table is disabled and read-only. ControlBox is false, so the window has no close
        /// button and the action buttons are what close it.
        /// </summary>
        private void InitializeComponent()
        {
            this.TitleText = new Label();
            this.InfoLabel1 = new Label();
            this.PatTable = new DataGridView();
            this.ResultType = new DataGridViewTextBoxColumn();
            this.ExistingPat = new DataGridViewTextBoxColumn();
            this.ImportPat = new DataGridViewTextBoxColumn();
            this.InfoLabel2 = new Label();
            this.ButtonMerge = new Button();
            this.LabelMerge = new Label();
            this.ActionGroupBox = new GroupBox();
            this.LabelSkip = new Label();
            this.ButtonSkip = new Button();
            this.NewPatID = new Label();
            this.LabelNewPat = new Label();
            this.ButtonNewPat = new Button();
            this.LabelCancel = new Label();
            this.ButtonCancel = new Button();
            ((ISupportInitialize)(this.PatTable)).BeginInit();
            this.ActionGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // TitleText
            // 
            this.TitleText.AutoSize = true;
            this.TitleText.Font = new Font("Segoe UI", 14F);
            this.TitleText.Location = new Point(98, 9);
            this.TitleText.Name = "TitleText";
            this.TitleText.Size = new Size(203, 25);
            this.TitleText.TabIndex = 0;
            this.TitleText.Text = "Patient Record Conflict";
            // 
            // InfoLabel1
            // 
            this.InfoLabel1.AutoSize = true;
            this.InfoLabel1.Location = new Point(12, 53);
            this.InfoLabel1.Name = "InfoLabel1";
            this.InfoLabel1.Size = new Size(460, 19);
            this.InfoLabel1.TabIndex = 2;
            this.InfoLabel1.Text = "The imported patient record matches the Patient ID of an existing patient.";
            // 
            // PatTable
            // 
            this.PatTable.AllowUserToAddRows = false;
            this.PatTable.AllowUserToDeleteRows = false;
            this.PatTable.AllowUserToResizeRows = false;
            this.PatTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.PatTable.Columns.AddRange(new DataGridViewColumn[] {
            this.ResultType,
            this.ExistingPat,
            this.ImportPat});
            this.PatTable.Enabled = false;
            this.PatTable.Location = new Point(12, 113);
            this.PatTable.Name = "PatTable";
            this.PatTable.ReadOnly = true;
            this.PatTable.RowHeadersVisible = false;
            this.PatTable.Size = new Size(760, 147);
            this.PatTable.TabIndex = 3;
            // 
            // ResultType
            // 
            this.ResultType.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.ResultType.HeaderText = "";
            this.ResultType.Name = "ResultType";
            this.ResultType.ReadOnly = true;
            this.ResultType.Width = 19;
            // 
            // ExistingPat
            // 
            this.ExistingPat.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.ExistingPat.HeaderText = "Existing Patient";
            this.ExistingPat.Name = "ExistingPat";
            this.ExistingPat.ReadOnly = true;
            this.ExistingPat.Width = 127;
            // 
            // ImportPat
            // 
            this.ImportPat.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.ImportPat.HeaderText = "Imported Record";
            this.ImportPat.Name = "ImportPat";
            this.ImportPat.ReadOnly = true;
            this.ImportPat.Width = 137;
            // 
            // InfoLabel2
            // 
            this.InfoLabel2.AutoSize = true;
            this.InfoLabel2.Location = new Point(12, 72);
            this.InfoLabel2.Name = "InfoLabel2";
            this.InfoLabel2.Size = new Size(475, 19);
            this.InfoLabel2.TabIndex = 4;
            this.InfoLabel2.Text = "One or more demographics details do not match the existing patient record.";
            // 
            // ButtonMerge
            // 
            this.ButtonMerge.Location = new Point(6, 57);
            this.ButtonMerge.Name = "ButtonMerge";
            this.ButtonMerge.Size = new Size(150, 27);
            this.ButtonMerge.TabIndex = 2;
            this.ButtonMerge.Text = "Merge Data";
            this.ButtonMerge.UseVisualStyleBackColor = true;
            this.ButtonMerge.Click += new EventHandler(this.ButtonMerge_Click);
            // 
            // LabelMerge
            // 
            this.LabelMerge.AutoSize = true;
            this.LabelMerge.Location = new Point(162, 62);
            this.LabelMerge.Name = "LabelMerge";
            this.LabelMerge.Size = new Size(487, 19);
            this.LabelMerge.TabIndex = 6;
            this.LabelMerge.Text = "IT IS THE SAME PATIENT. Import the scan data into the existing patient record.";
            // 
            // ActionGroupBox
            // 
            this.ActionGroupBox.Controls.Add(this.ButtonCancel);
            this.ActionGroupBox.Controls.Add(this.LabelCancel);
            this.ActionGroupBox.Controls.Add(this.LabelSkip);
            this.ActionGroupBox.Controls.Add(this.ButtonSkip);
            this.ActionGroupBox.Controls.Add(this.NewPatID);
            this.ActionGroupBox.Controls.Add(this.LabelNewPat);
            this.ActionGroupBox.Controls.Add(this.ButtonNewPat);
            this.ActionGroupBox.Controls.Add(this.ButtonMerge);
            this.ActionGroupBox.Controls.Add(this.LabelMerge);
            this.ActionGroupBox.Location = new Point(12, 266);
            this.ActionGroupBox.Name = "ActionGroupBox";
            this.ActionGroupBox.Size = new Size(760, 183);
            this.ActionGroupBox.TabIndex = 7;
            this.ActionGroupBox.TabStop = false;
            this.ActionGroupBox.Text = " Take an Action ";
            // 
            // LabelSkip
            // 
            this.LabelSkip.AutoSize = true;
            this.LabelSkip.Location = new Point(162, 29);
            this.LabelSkip.Name = "LabelSkip";
            this.LabelSkip.Size = new Size(468, 19);
            this.LabelSkip.TabIndex = 11;
            this.LabelSkip.Text = "SKIP THIS RECORD. This imported record will not be saved to the database.";
            // 
            // ButtonSkip
            // 
            this.ButtonSkip.Location = new Point(6, 24);
            this.ButtonSkip.Name = "ButtonSkip";
            this.ButtonSkip.Size = new Size(150, 27);
            this.ButtonSkip.TabIndex = 1;
            this.ButtonSkip.Text = "Do Not Import";
            this.ButtonSkip.UseVisualStyleBackColor = true;
            this.ButtonSkip.Click += new EventHandler(this.ButtonSkip_Click);
            // 
            // NewPatID
            // 
            this.NewPatID.AutoSize = true;
            this.NewPatID.Font = new Font("Segoe UI", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.NewPatID.Location = new Point(163, 114);
            this.NewPatID.Name = "NewPatID";
            this.NewPatID.Size = new Size(142, 17);
            this.NewPatID.TabIndex = 9;
            this.NewPatID.Text = "New Patient ID: xyzzy";
            // 
            // LabelNewPat
            // 
            this.LabelNewPat.AutoSize = true;
            this.LabelNewPat.Location = new Point(162, 95);
            this.LabelNewPat.Name = "LabelNewPat";
            this.LabelNewPat.Size = new Size(554, 19);
            this.LabelNewPat.TabIndex = 8;
            this.LabelNewPat.Text = "IT IS A DIFFERENT PATIENT. A new patient record will be created for the imported patient.";
            // 
            // ButtonNewPat
            // 
            this.ButtonNewPat.Location = new Point(6, 90);
            this.ButtonNewPat.Name = "ButtonNewPat";
            this.ButtonNewPat.Size = new Size(150, 27);
            this.ButtonNewPat.TabIndex = 3;
            this.ButtonNewPat.Text = "Save as New Patient";
            this.ButtonNewPat.UseVisualStyleBackColor = true;
            this.ButtonNewPat.Click += new EventHandler(this.ButtonNewPat_Click);
            // 
            // LabelCancel
            // 
            this.LabelCancel.AutoSize = true;
            this.LabelCancel.Location = new Point(162, 150);
            this.LabelCancel.Name = "LabelCancel";
            this.LabelCancel.Size = new Size(349, 19);
            this.LabelCancel.TabIndex = 12;
            this.LabelCancel.Text = "Do not save this patient, and cancel the import process.";
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.Location = new Point(6, 145);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new Size(150, 27);
            this.ButtonCancel.TabIndex = 13;
            this.ButtonCancel.Text = "Cancel Import";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            this.ButtonCancel.Click += new EventHandler(this.ButtonCancel_Click);
            // 
            // MismatchForm
            // 
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(784, 461);
            this.ControlBox = false;
            this.Controls.Add(this.ActionGroupBox);
            this.Controls.Add(this.InfoLabel2);
            this.Controls.Add(this.PatTable);
            this.Controls.Add(this.InfoLabel1);
            this.Controls.Add(this.TitleText);
            this.Font = new Font("Segoe UI", 10F);
            this.Margin = new Padding(3, 4, 3, 4);
            this.MinimumSize = new Size(800, 450);
            this.Name = "MismatchForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "MismatchForm";
            this.TopMost = true;
            ((ISupportInitialize)(this.PatTable)).EndInit();
            this.ActionGroupBox.ResumeLayout(false);
            this.ActionGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
