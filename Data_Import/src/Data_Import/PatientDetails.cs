/*
 * Modal dialog that shows one imported patient record and records which import action the user
 * picks. The caller builds it with the shared form-text dictionary, calls SetPatientData with a
 * suggested action and the record, shows the form, then reads GetUserAction after it closes. Each
 * button stores its own action and closes the form, except Save, which keeps the action that
 * SetPatientData stored.
 */
using TelroTor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Data_Import
{
    public class PatientDetails : Form
    {

        /// <summary>
        /// Form text supplied by the caller. Every lookup here uses the indexer, so a missing key
        /// throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, string> FormText;
        /// <summary>
        /// Starts as ErrorState. SetPatientData replaces it with the suggested action, and a button
        /// may replace it again before the caller reads it through GetUserAction.
        /// </summary>
        private ImportAction UserAction;

        private IContainer components = null;
        private Label TitleText;
        private GroupBox ActionGroupBox;
        private Label LabelSkip;
        private Button ButtonSkip;
        private Label LabelSaveAll;
        private Button ButtonSaveAll;
        private Button ButtonSave;
        private Label LabelSave;
        private DataGridView PatTable;
        private DataGridViewTextBoxColumn ResultType;
        private DataGridViewTextBoxColumn ExistingPat;
        private Label PatExistsLabel;
        private Label LabelCancel;
        private Button ButtonCancel;

        public ImportAction GetUserAction()
        {
            return UserAction;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="TextDict">Reference to the form text dictionary.</param>
        public PatientDetails(Dictionary<string, string> TextDict)
        {
            InitializeComponent();
            FormText = TextDict;
            LoadTranslations();
            UserAction = ImportAction.ErrorState; //default setting
        }

        /// <summary>
        /// Populates the form with the patient's data.
        /// </summary>
        /// <param name="ImpAct">Action suggested by the caller based on database search results.</param>
        /// <param name="JsonPat">The new record to insert.</param>
        /// <param name="JsonScanCount">How many scans are affected by this change?</param>
        /// <param name="ShowScanCount">Show the scan count row - MUST be set to false for destination records.</param>
        public void SetPatientData(ImportAction ImpAct, PatientBase JsonPat, int JsonScanCount,bool ShowScanCount = true)
        {
            // The suggested action also drives the banner: MergeRecord shows the exists message,
            // SaveAsNew shows the not-exists message, and any other value hides the banner.
            UserAction = ImpAct;

            PatExistsLabel.Visible = true;
            if (UserAction == ImportAction.MergeRecord)
                PatExistsLabel.Text = FormText["PatExistsMessage"];
            else if (UserAction == ImportAction.SaveAsNew)
                PatExistsLabel.Text = FormText["PatNotExistsMessage"];
            else
                PatExistsLabel.Visible = false;


            // Only names that contain '^' and no '=' go through DicomNameToString; any other
            // Last_Name is shown unchanged.
            string PatName = JsonPat.Last_Name;
            if (PatName.Contains("^") && !(PatName.Contains("=")))
                PatName = Strings.DicomNameToString(PatName);

            // The grid is cleared first, so a second call replaces the rows instead of appending
            // to them.
            PatTable.Rows.Clear();
            PatTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            PatTable.RowHeadersVisible = false;
            PatTable.ColumnHeadersVisible = false;
            // Four rows are always added. The scan-count row is added as a fifth only when
            // ShowScanCount is true.
            PatTable.Rows.Add(FormText["PatientID"], JsonPat.PatientID);
            PatTable.Rows.Add(FormText["PatientName"], PatName);
            PatTable.Rows.Add(FormText["DateOfBirth"], JsonPat.BirthDate.ToShortDateString());
            PatTable.Rows.Add(FormText["Sex"], JsonPat.Sex.ToString());
            if (ShowScanCount)
                PatTable.Rows.Add(FormText["NumberOfScans"], JsonScanCount.ToString());

        }

        /// <summary>
        /// Loads form text from the Dictionary where it was read from the configuration file at program startup.
        /// </summary>
        private void LoadTranslations()
        {
            this.Text = FormText["DetailsTitle"];
            TitleText.Text = FormText["DetailsTitle"];
            // Centres the title horizontally. With the 700-pixel form width and the 132-pixel
            // designer label width, Left = (700 - 132) / 2 = 284.
            TitleText.Left = (this.Width - TitleText.Width) / 2;
            ActionGroupBox.Text = string.Format(" {0} ", FormText["TakeAnAction"]);
            ButtonCancel.Text = FormText["CancelImport"];
            ButtonSave.Text = FormText["ImportPatient"];
            ButtonSaveAll.Text = FormText["SaveAllPatients"];
            ButtonSkip.Text = FormText["DoNotImport"];
            LabelCancel.Text = FormText["CancelMessage"];
            LabelSave.Text = FormText["ImportMessage"];
            LabelSaveAll.Text = FormText["SaveAllMessage"];
            LabelSkip.Text = FormText["NoImportMessage"];

        }

        /// <summary>
        /// Save leaves UserAction as SetPatientData set it. The caller therefore gets the suggested
        /// action back, or ErrorState if SetPatientData was never called.
        /// </summary>
        private void ButtonSave_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ButtonSkip_Click(object sender, EventArgs e)
        {
            UserAction = ImportAction.DoNothing;
            this.Close();
        }

        private void ButtonSaveAll_Click(object sender, EventArgs e)
        {
            UserAction = ImportAction.SaveAll;
            this.Close();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            UserAction = ImportAction.UserCancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. ControlBox is false, so the title bar has no close button and the user
        /// leaves through the action buttons. The grid is disabled and read-only, so it only
        /// displays data. Equal minimum and maximum sizes fix the window at 700 by 450.
        /// </summary>
        private void InitializeComponent()
        {
            this.TitleText = new Label();
            this.ActionGroupBox = new GroupBox();
            this.LabelCancel = new Label();
            this.ButtonCancel = new Button();
            this.LabelSkip = new Label();
            this.ButtonSkip = new Button();
            this.LabelSaveAll = new Label();
            this.ButtonSaveAll = new Button();
            this.ButtonSave = new Button();
            this.LabelSave = new Label();
            this.PatTable = new DataGridView();
            this.ResultType = new DataGridViewTextBoxColumn();
            this.ExistingPat = new DataGridViewTextBoxColumn();
            this.PatExistsLabel = new Label();
            this.ActionGroupBox.SuspendLayout();
            ((ISupportInitialize)(this.PatTable)).BeginInit();
            this.SuspendLayout();
            // 
            // TitleText
            // 
            this.TitleText.AutoSize = true;
            this.TitleText.Font = new Font("Segoe UI", 14F);
            this.TitleText.Location = new Point(101, 9);
            this.TitleText.Name = "TitleText";
            this.TitleText.Size = new Size(132, 25);
            this.TitleText.TabIndex = 1;
            this.TitleText.Text = "Patient Details";
            // 
            // ActionGroupBox
            // 
            this.ActionGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ActionGroupBox.Controls.Add(this.LabelCancel);
            this.ActionGroupBox.Controls.Add(this.ButtonCancel);
            this.ActionGroupBox.Controls.Add(this.LabelSkip);
            this.ActionGroupBox.Controls.Add(this.ButtonSkip);
            this.ActionGroupBox.Controls.Add(this.LabelSave);
            this.ActionGroupBox.Controls.Add(this.LabelSaveAll);
            this.ActionGroupBox.Controls.Add(this.ButtonSaveAll);
            this.ActionGroupBox.Controls.Add(this.ButtonSave);
            this.ActionGroupBox.Location = new Point(12, 226);
            this.ActionGroupBox.Name = "ActionGroupBox";
            this.ActionGroupBox.Size = new Size(660, 167);
            this.ActionGroupBox.TabIndex = 8;
            this.ActionGroupBox.TabStop = false;
            this.ActionGroupBox.Text = " Take an Action ";
            // 
            // LabelCancel
            // 
            this.LabelCancel.AutoSize = true;
            this.LabelCancel.Location = new Point(162, 128);
            this.LabelCancel.Name = "LabelCancel";
            this.LabelCancel.Size = new Size(349, 19);
            this.LabelCancel.TabIndex = 13;
            this.LabelCancel.Text = "Do not save this patient, and cancel the import process.";
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.Location = new Point(6, 123);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new Size(150, 27);
            this.ButtonCancel.TabIndex = 4;
            this.ButtonCancel.Text = "Cancel Import";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            this.ButtonCancel.Click += new EventHandler(this.ButtonCancel_Click);
            // 
            // LabelSkip
            // 
            this.LabelSkip.AutoSize = true;
            this.LabelSkip.Location = new Point(162, 62);
            this.LabelSkip.Name = "LabelSkip";
            this.LabelSkip.Size = new Size(345, 19);
            this.LabelSkip.TabIndex = 11;
            this.LabelSkip.Text = "This imported record will not be saved to the database.";
            // 
            // ButtonSkip
            // 
            this.ButtonSkip.Location = new Point(6, 57);
            this.ButtonSkip.Name = "ButtonSkip";
            this.ButtonSkip.Size = new Size(150, 27);
            this.ButtonSkip.TabIndex = 2;
            this.ButtonSkip.Text = "Do Not Save";
            this.ButtonSkip.UseVisualStyleBackColor = true;
            this.ButtonSkip.Click += new EventHandler(this.ButtonSkip_Click);
            // 
            // LabelSaveAll
            // 
            this.LabelSaveAll.AutoSize = true;
            this.LabelSaveAll.Location = new Point(162, 95);
            this.LabelSaveAll.Name = "LabelSaveAll";
            this.LabelSaveAll.Size = new Size(230, 19);
            this.LabelSaveAll.TabIndex = 8;
            this.LabelSaveAll.Text = "Save all patients without prompting.";
            // 
            // ButtonSaveAll
            // 
            this.ButtonSaveAll.Location = new Point(6, 90);
            this.ButtonSaveAll.Name = "ButtonSaveAll";
            this.ButtonSaveAll.Size = new Size(150, 27);
            this.ButtonSaveAll.TabIndex = 3;
            this.ButtonSaveAll.Text = "Save All Patients";
            this.ButtonSaveAll.UseVisualStyleBackColor = true;
            this.ButtonSaveAll.Click += new EventHandler(this.ButtonSaveAll_Click);
            // 
            // ButtonSave
            // 
            this.ButtonSave.Location = new Point(6, 24);
            this.ButtonSave.Name = "ButtonSave";
            this.ButtonSave.Size = new Size(150, 27);
            this.ButtonSave.TabIndex = 1;
            this.ButtonSave.Text = "Save";
            this.ButtonSave.UseVisualStyleBackColor = true;
            this.ButtonSave.Click += new EventHandler(this.ButtonSave_Click);
            // 
            // LabelSave
            // 
            this.LabelSave.AutoSize = true;
            this.LabelSave.Location = new Point(162, 29);
            this.LabelSave.Name = "LabelSave";
            this.LabelSave.Size = new Size(330, 19);
            this.LabelSave.TabIndex = 6;
            this.LabelSave.Text = "Import the new data into the existing patient record.";
            // 
            // PatTable
            // 
            this.PatTable.AllowUserToAddRows = false;
            this.PatTable.AllowUserToDeleteRows = false;
            this.PatTable.AllowUserToResizeRows = false;
            this.PatTable.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.PatTable.BackgroundColor = SystemColors.Window;
            this.PatTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.PatTable.ColumnHeadersVisible = false;
            this.PatTable.Columns.AddRange(new DataGridViewColumn[] {
                this.ResultType,
                this.ExistingPat});
            this.PatTable.Enabled = false;
            this.PatTable.Location = new Point(12, 37);
            this.PatTable.Name = "PatTable";
            this.PatTable.ReadOnly = true;
            this.PatTable.RowHeadersVisible = false;
            this.PatTable.Size = new Size(660, 132);
            this.PatTable.TabIndex = 9;
            // 
            // ResultType
            // 
            this.ResultType.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.ResultType.HeaderText = "Field";
            this.ResultType.Name = "ResultType";
            this.ResultType.ReadOnly = true;
            this.ResultType.Width = 5;
            // 
            // ExistingPat
            // 
            this.ExistingPat.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            this.ExistingPat.HeaderText = "Existing Patient";
            this.ExistingPat.Name = "ExistingPat";
            this.ExistingPat.ReadOnly = true;
            this.ExistingPat.Width = 5;
            // 
            // PatExistsLabel
            // 
            this.PatExistsLabel.AutoSize = true;
            this.PatExistsLabel.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.PatExistsLabel.Location = new Point(12, 191);
            this.PatExistsLabel.Name = "PatExistsLabel";
            this.PatExistsLabel.Size = new Size(401, 19);
            this.PatExistsLabel.TabIndex = 13;
            this.PatExistsLabel.Text = "This patient DOES/DOES NOT already exist in the database.";
            // 
            // PatientDetails
            // 
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(684, 411);
            this.ControlBox = false;
            this.Controls.Add(this.PatExistsLabel);
            this.Controls.Add(this.PatTable);
            this.Controls.Add(this.ActionGroupBox);
            this.Controls.Add(this.TitleText);
            this.Font = new Font("Segoe UI", 10F);
            this.Margin = new Padding(3, 4, 3, 4);
            this.MaximumSize = new Size(700, 450);
            this.MinimumSize = new Size(700, 450);
            this.Name = "PatientDetails";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "PatientDetails";
            this.ActionGroupBox.ResumeLayout(false);
            this.ActionGroupBox.PerformLayout();
            ((ISupportInitialize)(this.PatTable)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
