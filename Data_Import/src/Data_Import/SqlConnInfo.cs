/*
 * Dialog that collects SQL Server connection details, can test them over OLE DB, and on OK writes
 * them into a SqlConnFields object. When the caller passes an existing object, the text boxes are
 * prefilled from it. That same object is updated in place on OK, so the caller sees the new
 * values. Cancel closes with DialogResult.Cancel and leaves the fields unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Data.OleDb;
using System.Windows.Forms;

namespace Data_Import
{
    public class SqlConnInfo : Form
    {

        private readonly Dictionary<string, string> FormText;
        /// <summary>
        /// Holds either the caller's object or a new empty one. Only ButtonOK_Click writes to it.
        /// </summary>
        public SqlConnFields ConnFields;
        // ReSharper disable once InconsistentNaming
        internal const string ConnectionSQLServer = "Provider=SQLOLEDB;Server={0};Database={1};User ID={2};Password={3}";

        private IContainer components = null;
        private Label TitleText;
        private Label DbTypeLabel;
        private TextBox DbType;
        private TextBox Server;
        private TextBox Database;
        private TextBox Username;
        private TextBox Password;
        private Label ServerLabel;
        private Label DatabaseLabel;
        private Label UsernameLabel;
        private Label PasswordLabel;
        private Button TestButton;
        private Button ButtonOK;
        private Button ButtonCancel;
        private Label ErrorLabel;
        
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="TextDict">Dictionary containing initialized form text.</param>
        /// <param name="ConnectionInfo">Optional user-specified connection info.</param>
        public SqlConnInfo(Dictionary<string, string> TextDict, SqlConnFields ConnectionInfo = null)
        {
            InitializeComponent();
            this.FormText = TextDict;
            LoadTranslations();

            if (ConnectionInfo == null)
                ConnFields = new SqlConnFields();
            else
            {
                ConnFields = ConnectionInfo;
                Server.Text = ConnFields.ServerInstance;
                Database.Text = ConnFields.Database;
                Username.Text = ConnFields.Username;
                Password.Text = ConnFields.Password;
            }

        }

        private void TestButton_Click(object sender, EventArgs e)
        {
            ErrorLabel.Visible = false;

            // Requires a server of at least three characters and a non-empty database, username
            // and password. Lengths are measured before trimming, so spaces count toward them. On
            // failure, the red message replaces any earlier one and no connection is attempted.
            if (Server.Text.Length < 3 ||
                    Database.Text.Length == 0 ||
                    Username.Text.Length ==0 ||
                    Password.Text.Length == 0)
            {
                ErrorLabel.ForeColor = Color.Red;
                ErrorLabel.Text = FormText["MissingSql"];
                ErrorLabel.Visible = true;
                return;
            }

            // TestConnection reports the outcome to the user itself in a message box.
            this.TestConnection();
        }

        /// <summary>
        /// Builds the connection string, opens it and reports the outcome in a message box. Returns
        /// true only when Open succeeds and the state is Open, and then closes the connection. Any
        /// exception from Open is shown under the form title and yields false.
        /// </summary>
        private bool TestConnection()
        {
            bool Pass = false;
            OleDbConnection Conn = new OleDbConnection(string.Format(
                ConnectionSQLServer,
                Server.Text.Trim(),
                Database.Text.Trim(),
                Username.Text.Trim(),
                Password.Text.Trim()));
            try
            {
                Conn.Open();
                if (Conn.State == ConnectionState.Open)
                {
                    MessageBox.Show("Connection successful.");
                    Pass = true;
                    Conn.Close();
                }
                else
                {
                    MessageBox.Show(string.Format("Connection failed: {0}", Conn.State.ToString()));
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Exception: " + ex.Message, this.Text);
                Pass = false;
            }

            return Pass;
        }

        /// <summary>
        /// Loads form text from the Dictionary where it was read from the configuration file at program startup.
        /// </summary>
        private void LoadTranslations()
        {
            this.Text = FormText["SqlTitleText"];
            TitleText.Text = FormText["SqlTitleText"];
            // Centres the title against the form width after the translated text has been set.
            TitleText.Left = (this.Width - TitleText.Width) / 2;
            DbTypeLabel.Text = FormText["DatabaseType"];
            ServerLabel.Text = FormText["Server"];
            DatabaseLabel.Text = FormText["Database"];
            UsernameLabel.Text = FormText["Username"];
            PasswordLabel.Text = FormText["Password"];
            TestButton.Text = FormText["TestConnection"];
            ButtonOK.Text = FormText["OK"];
            ButtonCancel.Text = FormText["Cancel"];
            
        }

        /// <summary>
        /// OK does not require a successful test. It copies the trimmed values as they stand and
        /// closes with DialogResult.OK.
        /// </summary>
        private void ButtonOK_Click(object sender, EventArgs e)
        {
            ConnFields.ServerInstance = Server.Text.Trim();
            ConnFields.Database = Database.Text.Trim();
            ConnFields.Username = Username.Text.Trim();
            ConnFields.Password = Password.Text.Trim();
            this.DialogResult = DialogResult.OK;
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
        /// Designer layout. The DbType box is read-only and skipped by Tab, and Password masks
        /// input with '*'. ButtonCancel's DialogResult closes the modal form without a click
        /// handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.TitleText = new Label();
            this.DbTypeLabel = new Label();
            this.DbType = new TextBox();
            this.Server = new TextBox();
            this.Database = new TextBox();
            this.Username = new TextBox();
            this.Password = new TextBox();
            this.ServerLabel = new Label();
            this.DatabaseLabel = new Label();
            this.UsernameLabel = new Label();
            this.PasswordLabel = new Label();
            this.TestButton = new Button();
            this.ButtonOK = new Button();
            this.ButtonCancel = new Button();
            this.ErrorLabel = new Label();
            this.SuspendLayout();
            // 
            // TitleText
            // 
            this.TitleText.AutoSize = true;
            this.TitleText.Font = new Font("Segoe UI", 14F);
            this.TitleText.Location = new Point(169, 9);
            this.TitleText.Name = "TitleText";
            this.TitleText.Size = new Size(147, 25);
            this.TitleText.TabIndex = 0;
            this.TitleText.Text = "SQL Connection";
            // 
            // DbTypeLabel
            // 
            this.DbTypeLabel.AutoSize = true;
            this.DbTypeLabel.Location = new Point(12, 49);
            this.DbTypeLabel.Name = "DbTypeLabel";
            this.DbTypeLabel.Size = new Size(98, 19);
            this.DbTypeLabel.TabIndex = 1;
            this.DbTypeLabel.Text = "Database Type";
            // 
            // DbType
            // 
            this.DbType.Location = new Point(143, 46);
            this.DbType.Name = "DbType";
            this.DbType.ReadOnly = true;
            this.DbType.Size = new Size(238, 25);
            this.DbType.TabIndex = 2;
            this.DbType.TabStop = false;
            this.DbType.Text = "MS SQL Server";
            // 
            // Server
            // 
            this.Server.Location = new Point(143, 77);
            this.Server.Name = "Server";
            this.Server.Size = new Size(238, 25);
            this.Server.TabIndex = 3;
            // 
            // Database
            // 
            this.Database.Location = new Point(143, 108);
            this.Database.Name = "Database";
            this.Database.Size = new Size(238, 25);
            this.Database.TabIndex = 4;
            // 
            // Username
            // 
            this.Username.Location = new Point(143, 139);
            this.Username.Name = "Username";
            this.Username.Size = new Size(238, 25);
            this.Username.TabIndex = 5;
            // 
            // Password
            // 
            this.Password.Location = new Point(143, 170);
            this.Password.Name = "Password";
            this.Password.PasswordChar = '*';
            this.Password.Size = new Size(238, 25);
            this.Password.TabIndex = 6;
            // 
            // ServerLabel
            // 
            this.ServerLabel.AutoSize = true;
            this.ServerLabel.Location = new Point(12, 80);
            this.ServerLabel.Name = "ServerLabel";
            this.ServerLabel.Size = new Size(103, 19);
            this.ServerLabel.TabIndex = 7;
            this.ServerLabel.Text = "Server\\Instance";
            // 
            // DatabaseLabel
            // 
            this.DatabaseLabel.AutoSize = true;
            this.DatabaseLabel.Location = new Point(12, 111);
            this.DatabaseLabel.Name = "DatabaseLabel";
            this.DatabaseLabel.Size = new Size(66, 19);
            this.DatabaseLabel.TabIndex = 8;
            this.DatabaseLabel.Text = "Database";
            // 
            // UsernameLabel
            // 
            this.UsernameLabel.AutoSize = true;
            this.UsernameLabel.Location = new Point(12, 142);
            this.UsernameLabel.Name = "UsernameLabel";
            this.UsernameLabel.Size = new Size(71, 19);
            this.UsernameLabel.TabIndex = 9;
            this.UsernameLabel.Text = "Username";
            // 
            // PasswordLabel
            // 
            this.PasswordLabel.AutoSize = true;
            this.PasswordLabel.Location = new Point(12, 173);
            this.PasswordLabel.Name = "PasswordLabel";
            this.PasswordLabel.Size = new Size(67, 19);
            this.PasswordLabel.TabIndex = 10;
            this.PasswordLabel.Text = "Password";
            // 
            // TestButton
            // 
            this.TestButton.Location = new Point(143, 201);
            this.TestButton.Name = "TestButton";
            this.TestButton.Size = new Size(150, 27);
            this.TestButton.TabIndex = 11;
            this.TestButton.Text = "Test Connection";
            this.TestButton.UseVisualStyleBackColor = true;
            this.TestButton.Click += new EventHandler(this.TestButton_Click);
            // 
            // ButtonOK
            // 
            this.ButtonOK.Location = new Point(143, 272);
            this.ButtonOK.Name = "ButtonOK";
            this.ButtonOK.Size = new Size(75, 27);
            this.ButtonOK.TabIndex = 12;
            this.ButtonOK.Text = "OK";
            this.ButtonOK.UseVisualStyleBackColor = true;
            this.ButtonOK.Click += new EventHandler(this.ButtonOK_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.DialogResult = DialogResult.Cancel;
            this.ButtonCancel.Location = new Point(224, 272);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new Size(75, 27);
            this.ButtonCancel.TabIndex = 13;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // ErrorLabel
            // 
            this.ErrorLabel.AutoSize = true;
            this.ErrorLabel.Location = new Point(12, 240);
            this.ErrorLabel.Name = "ErrorLabel";
            this.ErrorLabel.Size = new Size(205, 19);
            this.ErrorLabel.TabIndex = 14;
            this.ErrorLabel.Text = "This is an error message display.";
            this.ErrorLabel.Visible = false;
            // 
            // SqlConnInfo
            // 
            this.AutoScaleDimensions = new SizeF(7F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(409, 311);
            this.ControlBox = false;
            this.Controls.Add(this.ErrorLabel);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOK);
            this.Controls.Add(this.TestButton);
            this.Controls.Add(this.PasswordLabel);
            this.Controls.Add(this.UsernameLabel);
            this.Controls.Add(this.DatabaseLabel);
            this.Controls.Add(this.ServerLabel);
            this.Controls.Add(this.Password);
            this.Controls.Add(this.Username);
            this.Controls.Add(this.Database);
            this.Controls.Add(this.Server);
            this.Controls.Add(this.DbType);
            this.Controls.Add(this.DbTypeLabel);
            this.Controls.Add(this.TitleText);
            this.Font = new Font("Segoe UI", 10F);
            this.Margin = new Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SqlConnInfo";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "SqlConnInfo";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }

    /// <summary>
    /// Class to contain SQL Server Connection fields.
    /// </summary>
    public class SqlConnFields
    {
        /// <summary>
        /// All four fields stay null until the caller or the dialog's OK handler sets them.
        /// </summary>
        public string ServerInstance;
        public string Database;
        public string Username;
        public string Password;

        /// <summary>
        /// Default constructor
        /// </summary>
        public SqlConnFields()
        {

        }
    }


}
