/*
 * Tests for StartPage's licence and login checks, its source choice, the texts every form opens
 * with, and SqlConnInfo's field handling. The forms are driven through TestSupport's reflection
 * helpers, which set private text boxes and call private methods such as CheckOAC and
 * CheckPassword directly. Login overwrites one fixed database file before each check, so these
 * tests share that file and depend on TestSupport turning off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Data_Import.Tests
{
    public class StartPageTests
    {
        /// <summary>
        /// Login copies the chosen table over this file before every password check, and
        /// WrongLoginIsRefused deletes it when it finishes.
        /// </summary>
        private const string Cat1 = @"C:\IlluminatusDXA\db\cat1.db";

        [Fact]
        public void LicenceRefusesWithAndWithoutSetupFile()
        {
            using (StartPage Page = new StartPage(TestSupport.FormText()))
            {
                // The check without a setup file has to run first, so a file left from an earlier
                // run is removed; the relative path resolves against the current directory.
                if (File.Exists("elralin/setup.fil"))
                    File.Delete("elralin/setup.fil");
                // CheckOAC is private, so it is invoked by reflection and its boxed result is cast
                // back to bool.
                Assert.False((bool)TestSupport.Call(Page, "CheckOAC"));

                // scanner id, an option code with every bit set, hardware id
                Directory.CreateDirectory("elralin");
                // The 16 bytes match the layout named above; CheckOAC is still expected to refuse.
                File.WriteAllBytes("elralin/setup.fil", new byte[] { 7, 0, 0, 0, 255, 255, 255, 255, 1, 2, 3, 4, 5, 6, 7, 8 });
                // The finally block removes the directory even when the assertion fails, so the
                // next run starts again without a setup file.
                try
                {
                    Assert.False((bool)TestSupport.Call(Page, "CheckOAC"));
                }
                finally
                {
                    Directory.Delete("elralin", true);
                }
            }
        }

        /// <summary>
        /// File.Copy overwrites, so calls can switch tables one after another; the result is
        /// CheckPassword's own return value.
        /// </summary>
        private static bool Login(StartPage Page, string Table, string User, string Password)
        {
            File.Copy(TestSupport.Output(Table), Cat1, true);
            TestSupport.Field<TextBox>(Page, "UsernameBox").Text = User;
            TestSupport.Field<TextBox>(Page, "PasswordBox").Text = Password;
            return (bool)TestSupport.Call(Page, "CheckPassword");
        }

        [Fact]
        public void RightPasswordLogsIn()
        {
            using (StartPage Page = new StartPage(TestSupport.FormText()))
            {
                Assert.True(Login(Page, "data/cat1.db", "elralin", "secret"));
                Assert.Equal(DialogResult.OK, Page.DialogResult);
                // Contains rather than Equal, because the log file in the base directory can also
                // hold lines from earlier runs.
                Assert.Contains("User elralin logged in", File.ReadAllText(TestSupport.Output("DataImport.log")));
            }
        }

        [Fact]
        public void WrongLoginIsRefused()
        {
            Dictionary<string, string> Text = TestSupport.FormText();
            using (StartPage Page = new StartPage(Text))
            {
                // The form is shown because a WinForms control reports Visible as false while its
                // parent form is hidden, which would make the label check meaningless.
                Page.Show();
                Label ErrorLabel = TestSupport.Field<Label>(Page, "ErrorLabel");
                Assert.False(Login(Page, "data/cat1.db", "elralin", "wrong"));
                Assert.True(ErrorLabel.Visible);
                Assert.Equal(Text["LoginError"], ErrorLabel.Text);
                // A refused login empties the password box.
                Assert.Equal("", TestSupport.Field<TextBox>(Page, "PasswordBox").Text);

                // An unknown user name is refused just like a wrong password, and the password box
                // is cleared again.
                Assert.False(Login(Page, "data/cat1.db", "nobody", "secret"));
                Assert.Equal("", TestSupport.Field<TextBox>(Page, "PasswordBox").Text);

                // a table without Login and Password fields
                Assert.False(Login(Page, "data/nologin/cat1.db", "elralin", "secret"));
                // None of the refused logins may leave the dialog result at OK.
                Assert.NotEqual(DialogResult.OK, Page.DialogResult);
            }
            File.Delete(Cat1);
        }

        [Fact]
        public void ChoosingTheSourceSetsDbType()
        {
            using (StartPage Page = new StartPage(TestSupport.FormText()))
            {
                // Before any button is touched, DbType matches the DbHologic radio button, and
                // checking each button switches it.
                Assert.Equal(ImportDbType.Hologic, Page.DbType);
                TestSupport.Field<RadioButton>(Page, "DbGeLunar").Checked = true;
                Assert.Equal(ImportDbType.GeLunar, Page.DbType);
                TestSupport.Field<RadioButton>(Page, "DbHologic").Checked = true;
                Assert.Equal(ImportDbType.Hologic, Page.DbType);
            }
        }

        [Fact]
        public void EveryFormOpensWithTheShippedTexts()
        {
            Dictionary<string, string> Text = TestSupport.FormText();
            // Each form is built from the same parsed texts that Program.Main would pass in.
            Form[] Forms = { new StartPage(Text), new SqlConnInfo(Text), new PatientDetails(Text), new MismatchForm(Text),
                             new HologicImport(Text), new LunarImport(Text) };
            foreach (Form Window in Forms)
            {
                // Show raises the Load event, so any caption set while loading is in place before
                // the check.
                Window.Show();
                // The form's Name must not show up in its caption.
                Assert.DoesNotContain(Window.Name, Window.Text);
                Window.Dispose();
            }
        }

        [Fact]
        public void SqlConnInfoHandsBackTrimmedFields()
        {
            Dictionary<string, string> Text = TestSupport.FormText();
            // The passed fields object fills the boxes in advance, which is why the Server box
            // reads "old".
            using (SqlConnInfo Dialog = new SqlConnInfo(Text, new SqlConnFields { ServerInstance = "old" }))
            {
                Dialog.Show();
                Assert.Equal("old", TestSupport.Field<TextBox>(Dialog, "Server").Text);
                TestSupport.Field<TextBox>(Dialog, "Database").Text = "";
                // With Database empty, the test button shows the MissingSql text instead of
                // connecting.
                TestSupport.Field<Button>(Dialog, "TestButton").PerformClick();
                Label ErrorLabel = TestSupport.Field<Label>(Dialog, "ErrorLabel");
                Assert.True(ErrorLabel.Visible);
                Assert.Equal(Text["MissingSql"], ErrorLabel.Text);

                // Each value carries spaces at the start, the end or both; after ButtonOK,
                // ConnFields holds every value trimmed.
                TestSupport.Field<TextBox>(Dialog, "Server").Text = " host\\SQL ";
                TestSupport.Field<TextBox>(Dialog, "Database").Text = " PatData";
                TestSupport.Field<TextBox>(Dialog, "Username").Text = "sa ";
                TestSupport.Field<TextBox>(Dialog, "Password").Text = " pw";
                TestSupport.Field<Button>(Dialog, "ButtonOK").PerformClick();
                Assert.Equal(DialogResult.OK, Dialog.DialogResult);
                Assert.Equal("host\\SQL", Dialog.ConnFields.ServerInstance);
                Assert.Equal("PatData", Dialog.ConnFields.Database);
                Assert.Equal("sa", Dialog.ConnFields.Username);
                Assert.Equal("pw", Dialog.ConnFields.Password);
            }
        }
    }
}
