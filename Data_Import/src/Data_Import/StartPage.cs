/*
 * Shows a login dialog that picks the source database type and checks a user's credentials before
 * import proceeds. The constructor loads all captions from the supplied text dictionary and
 * defaults the choice to ImportDbType.Hologic, and the radio buttons keep the public DbType field
 * in step through DataType_Changed. OK or Enter runs ProcessLogin, which requires an option bit
 * from the setup file and non-empty fields. CheckPassword then looks the user up in a Paradox
 * table and compares the stored value with the typed password run through ACrypt.EncryptString.
 * The result is reported through DialogResult: OK after a successful login, and Cancel on Escape,
 * the Cancel button or a missing option; a failed login leaves the form open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using ACrypt = TelroTor.AdvancedCryptolol;
using OACTools = TelroTor.OACTools;
using FM_SET = ElralinFM.FM_SET;
using ParadoxReader;

namespace Data_Import {
    public class StartPage : Form {
        /// <summary>
        /// Read by the caller after the dialog closes; DataType_Changed keeps it equal to the
        /// checked radio button.
        /// </summary>
        public ImportDbType DbType;
        /// <summary>
        /// Caption lookup keyed by names such as "StartAppTitle" and "LoginError"; indexing a key
        /// that is not present throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, string> FormText;

        private IContainer components;
        private Label TitleText;
        private RadioButton DbGeLunar;
        private RadioButton DbHologic;
        private Label SelectLabel;
        private Label UserLabel;
        private Label LoginLabel;
        private Label PassLabel;
        private TextBox UsernameBox;
        private TextBox PasswordBox;
        private Button ButtonOK;
        private Button ButtonCancel;
        private Label ErrorLabel;

        public StartPage(Dictionary<string, string> TextDict)
        {
            InitializeComponent();
            FormText = TextDict;
            LoadTranslations();
            ErrorLabel.Visible = false;
            if (Debugger.IsAttached) {
                UsernameBox.Text = "elralin";
                PasswordBox.Text = "PASSWORD_PLACEHOLDER";
            }
            // DbType is set before DbHologic is checked, so it is correct before the
            // CheckedChanged handler runs. Checking DbHologic also unchecks DbGeLunar, which the
            // designer marked as checked.
            DbType = ImportDbType.Hologic;
            DbHologic.Checked = true;
        }

        private void LoadTranslations()
        {
            if (FormText.Count < 5) {
                MessageBox.Show("Error loading form text. Exiting.", "Missing Resources", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                Application.Exit();
            }
            Text = FormText["StartAppTitle"];
            TitleText.Text = FormText["StartTitleText"];
            // The title label auto-sizes, so it can only be centred after its new text is set; a
            // form Width of 400 and a label Width of 175 give Left = (400 - 175) / 2 = 112.
            TitleText.Left = (Width - TitleText.Width) / 2;
            SelectLabel.Text = FormText["SelectType"];
            DbGeLunar.Text = FormText["ImportLunar"];
            DbHologic.Text = FormText["ImportHologic"];
            LoginLabel.Text = FormText["LoginHeader"];
            UserLabel.Text = FormText["Username"];
            PassLabel.Text = FormText["Password"];
            ButtonOK.Text = FormText["OK"];
            ButtonCancel.Text = FormText["Cancel"];
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            ProcessLogin();
        }

        private void TextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter) {
                // Marking Enter as handled keeps the key from reaching the control's default
                // handling.
                e.Handled = true;
                ProcessLogin();
            } else if (e.KeyChar == (char)Keys.Escape) {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        private bool ProcessLogin()
        {
            // The option check runs before the credentials; if it fails, the dialog closes as
            // cancelled and nothing else is checked.
            if (!CheckOAC()) {
                MessageBox.Show(FormText["OACNotEnabled"], "Option not enabled",
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                DialogResult = DialogResult.Cancel;
                Close();
                return false;
            }
            // Empty fields fail at once without reading the user table.
            if (UsernameBox.TextLength == 0 || PasswordBox.TextLength == 0) {
                LoginFailed();
                return false;
            }
            ErrorLabel.Visible = false;
            return CheckPassword();
        }

        private void LoginSuccess()
        {
            Logger.LogAppMessage("", false);
            Logger.LogAppMessage(string.Format(FormText["LoginSuccess"], UsernameBox.Text), true);
            Logger.LogAppMessage($"{FormText["DatabaseType"]}: {DbType}", true);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void LoginFailed()
        {
            Logger.LogAppMessage("", false);
            Logger.LogAppMessage(string.Format(FormText["LoginFailed"], UsernameBox.Text), true);
            ErrorLabel.Text = FormText["LoginError"];
            ErrorLabel.ForeColor = Color.Red;
            // The error text is set first, so the auto-sized label is centred on its final width.
            ErrorLabel.Left = (Width - ErrorLabel.Width) / 2;
            ErrorLabel.Visible = true;
            PasswordBox.Text = "";
            // Focus goes to the empty username if there is one, otherwise to the password box that
            // was just cleared.
            if (UsernameBox.TextLength == 0)
                UsernameBox.Focus();
            else
                PasswordBox.Focus();
        }

        private bool CheckPassword()
        {
            string DbPath = @"C:\IlluminatusDXA\db";
            // Without this table file no login can succeed.
            if (!File.Exists(DbPath + @"\cat1.db"))
                return false;

            ParadoxTable Cat1 = new ParadoxTable(DbPath, "cat1");
            int LoginField = -1;
            int PasswordField = -1;
            // Columns are found by name instead of fixed positions; if either column is absent,
            // the check fails.
            for (int i = 0; i < Cat1.FieldCount; i++) {
                if (Cat1.FieldNames[i] == "Login")
                    LoginField = i;
                else if (Cat1.FieldNames[i] == "Password")
                    PasswordField = i;
            }
            if (LoginField < 0 || PasswordField < 0)
                return false;

            bool UserFound = false;
            string Password = "";
            // Only the first record whose Login equals the typed username is used; string == is an
            // exact, case-sensitive comparison.
            foreach (ParadoxRecord Record in Cat1.Enumerate()) {
                if ((string)Record.DataValues[LoginField] == UsernameBox.Text) {
                    UserFound = true;
                    Password = (string)Record.DataValues[PasswordField];
                }
                if (UserFound)
                    break;
            }

            // The typed password is passed as both the first and the second argument of
            // EncryptString, and the result must equal the stored Password string exactly.
            if (UserFound && Password == ACrypt.EncryptString(PasswordBox.Text, PasswordBox.Text, false)) {
                LoginSuccess();
                return true;
            }
            LoginFailed();
            return false;
        }

        private void DataType_Changed(object sender, EventArgs e)
        {
            // CheckedChanged fires for both the button losing its check and the one gaining it;
            // testing Checked makes both calls leave DbType at the selected type.
            if (DbGeLunar.Checked)
                DbType = ImportDbType.GeLunar;
            else if (DbHologic.Checked)
                DbType = ImportDbType.Hologic;
        }

        private bool CheckOAC()
        {
            // A relative path, resolved against the process's current directory.
            const string SetupFile = @"elralin/setup.fil";
            if (!File.Exists(SetupFile))
                return false;

            FM_SET SetupFile_Set = new FM_SET();
            if (!SetupFile_Set.LoadHeaderFromFile(SetupFile))
                return false;

            // The option mask is computed from the setup's scnr_id, the string returned by
            // SHIDtoString(false) and the stored oac value; login may continue only when the 128
            // bit is set.
            uint oac = OACTools.OACOptions(SetupFile_Set.setup.scnr_id, SetupFile_Set.SHIDtoString(false), SetupFile_Set.setup.oac);
            return (oac & 128u) != 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StartPage));
            this.TitleText = new Label();
            this.DbGeLunar = new RadioButton();
            this.DbHologic = new RadioButton();
            this.SelectLabel = new Label();
            this.UserLabel = new Label();
            this.LoginLabel = new Label();
            this.PassLabel = new Label();
            this.UsernameBox = new TextBox();
            this.PasswordBox = new TextBox();
            this.ButtonOK = new Button();
            this.ButtonCancel = new Button();
            this.ErrorLabel = new Label();
            this.SuspendLayout();
            // 
            // TitleText
            // 
            this.TitleText.AutoSize = true;
            this.TitleText.Font = new Font("Segoe UI", 14F);
            this.TitleText.Location = new Point(113, 9);
            this.TitleText.Name = "TitleText";
            this.TitleText.Size = new Size(175, 25);
            this.TitleText.TabIndex = 0;
            this.TitleText.Text = "Import Patient Data";
            // 
            // DbGeLunar
            // 
            this.DbGeLunar.AutoSize = true;
            this.DbGeLunar.Checked = true;
            this.DbGeLunar.Location = new Point(100, 104);
            this.DbGeLunar.Name = "DbGeLunar";
            this.DbGeLunar.Size = new Size(193, 23);
            this.DbGeLunar.TabIndex = 1;
            this.DbGeLunar.TabStop = true;
            this.DbGeLunar.Text = "Import data from GE Lunar";
            this.DbGeLunar.UseVisualStyleBackColor = true;
            this.DbGeLunar.CheckedChanged += new EventHandler(this.DataType_Changed);
            this.DbGeLunar.KeyPress += new KeyPressEventHandler(this.TextBox_KeyPress);
            // 
            // DbHologic
            // 
            this.DbHologic.AutoSize = true;
            this.DbHologic.Location = new Point(100, 75);
            this.DbHologic.Name = "DbHologic";
            this.DbHologic.Size = new Size(183, 23);
            this.DbHologic.TabIndex = 2;
            this.DbHologic.Text = "Import data from Hologic";
            this.DbHologic.UseVisualStyleBackColor = true;
            this.DbHologic.CheckedChanged += new EventHandler(this.DataType_Changed);
            this.DbHologic.KeyPress += new KeyPressEventHandler(this.TextBox_KeyPress);
            // 
            // SelectLabel
            // 
            this.SelectLabel.AutoSize = true;
            this.SelectLabel.Location = new Point(12, 53);
            this.SelectLabel.Name = "SelectLabel";
            this.SelectLabel.Size = new Size(208, 19);
            this.SelectLabel.TabIndex = 3;
            this.SelectLabel.Text = "Select the type of data to import";
            // 
            // UserLabel
            // 
            this.UserLabel.AutoSize = true;
            this.UserLabel.Location = new Point(12, 174);
            this.UserLabel.Name = "UserLabel";
            this.UserLabel.Size = new Size(71, 19);
            this.UserLabel.TabIndex = 4;
            this.UserLabel.Text = "Username";
            // 
            // LoginLabel
            // 
            this.LoginLabel.AutoSize = true;
            this.LoginLabel.Location = new Point(12, 149);
            this.LoginLabel.Name = "LoginLabel";
            this.LoginLabel.Size = new Size(194, 19);
            this.LoginLabel.TabIndex = 5;
            this.LoginLabel.Text = "Elralin IlluminatusDXA Login";
            // 
            // PassLabel
            // 
            this.PassLabel.AutoSize = true;
            this.PassLabel.Location = new Point(12, 205);
            this.PassLabel.Name = "PassLabel";
            this.PassLabel.Size = new Size(67, 19);
            this.PassLabel.TabIndex = 6;
            this.PassLabel.Text = "Password";
            // 
            // UsernameBox
            // 
            this.UsernameBox.Location = new Point(100, 171);
            this.UsernameBox.Name = "UsernameBox";
            this.UsernameBox.Size = new Size(200, 25);
            this.UsernameBox.TabIndex = 7;
            this.UsernameBox.KeyPress += new KeyPressEventHandler(this.TextBox_KeyPress);
            // 
            // PasswordBox
            // 
            this.PasswordBox.Location = new Point(100, 202);
            this.PasswordBox.Name = "PasswordBox";
            this.PasswordBox.PasswordChar = '*';
            this.PasswordBox.Size = new Size(200, 25);
            this.PasswordBox.TabIndex = 8;
            this.PasswordBox.KeyPress += new KeyPressEventHandler(this.TextBox_KeyPress);
            // 
            // ButtonOK
            // 
            this.ButtonOK.Location = new Point(100, 272);
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.Size = new Size(75, 27);
            this.ButtonOK.TabIndex = 9;
            this.ButtonOK.Text = "OK";
            this.ButtonOK.UseVisualStyleBackColor = true;
            this.ButtonOK.Click += new EventHandler(this.OkButton_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.DialogResult = DialogResult.Cancel;
            this.ButtonCancel.Location = new Point(225, 272);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new Size(75, 27);
            this.ButtonCancel.TabIndex = 10;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // ErrorLabel
            // 
            this.ErrorLabel.AutoSize = true;
            this.ErrorLabel.ForeColor = Color.Red;
            this.ErrorLabel.Location = new Point(12, 239);
            this.ErrorLabel.Name = "ErrorLabel";
            this.ErrorLabel.Size = new Size(134, 19);
            this.ErrorLabel.TabIndex = 11;
            this.ErrorLabel.Text = "This is an error label.";
            this.ErrorLabel.Visible = false;
            // 
            // StartPage
            // 
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(384, 311);
            this.Controls.Add(this.ErrorLabel);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOK);
            this.Controls.Add(this.PasswordBox);
            this.Controls.Add(this.UsernameBox);
            this.Controls.Add(this.PassLabel);
            this.Controls.Add(this.LoginLabel);
            this.Controls.Add(this.UserLabel);
            this.Controls.Add(this.SelectLabel);
            this.Controls.Add(this.DbHologic);
            this.Controls.Add(this.DbGeLunar);
            this.Controls.Add(this.TitleText);
            this.Font = new Font("Segoe UI", 10F);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(3, 4, 3, 4);
            this.Name = "StartPage";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Database Import Tool";
            this.KeyPress += new KeyPressEventHandler(this.TextBox_KeyPress);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
