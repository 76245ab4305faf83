/*
 * Tests the import windows end to end against a Firebird test database from
 * TestSupport.NewElralin, with source DataSets built in memory. Import runs ImportDataSet with a
 * DialogAnswers object, which answers each dialog with the next named button and reports which
 * dialogs it answered. The other tests read patients through BuildPatients and call FindMatchingID
 * and GetScanCountFromQno directly. They also check which ImportAction each dialog button gives.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FirebirdSql.Data.FirebirdClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Data_Import.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// A shared birth date, so birth dates match unless a test changes one.
        /// </summary>
        private static readonly DateTime Born = new DateTime(1950, 1, 2);

        /// <summary>
        /// Builds a Patient table of female patients named DOE^ID, with no scan tables.
        /// </summary>
        private static DataSet Patients(params string[] IDs)
        {
            DataSet Source = new DataSet();
            List<object[]> Rows = new List<object[]>();
            foreach (string ID in IDs)
                Rows.Add(new object[] { ID, "DOE^" + ID, "Jane", Born, "F" });
            TestSupport.AddTable(Source, "Patient", "PatientID,Last_Name,First_Name,BirthDate,Sex", Rows.ToArray());
            return Source;
        }

        private static void AddElralinPatient(FbConnection Conn, int Qno, string ID, string Name, DateTime Birth, ElralinSex Sex, string Memo)
        {
            TestSupport.Execute(Conn, "INSERT INTO CAT1Q (QNO, KEYNUMBER, STRING0, DATE1, DEMOINT1, DEMOMEMO2) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                Qno, ID, Name, Birth, (int)Sex, Memo);
        }

        private static string Memo(FbConnection Conn, string ID)
        {
            return (string)TestSupport.Execute(Conn, "SELECT DEMOMEMO2 FROM CAT1Q WHERE KEYNUMBER = @p0", ID);
        }

        private static int Rows(FbConnection Conn)
        {
            return Convert.ToInt32(TestSupport.Execute(Conn, "SELECT COUNT(*) FROM CAT1Q"));
        }

        /// <summary>
        /// Shows the window, runs the import under the given answers, disposes the window and
        /// returns the dialogs that were answered.
        /// </summary>
        private static List<string> Import(ImportWindow Window, DataSet Source, params string[] Answers)
        {
            Window.Show();
            using (DialogAnswers Answerer = new DialogAnswers(Answers))
            {
                Window.ImportDataSet(Source);
                Window.Dispose();
                return Answerer.Answered;
            }
        }

        [Fact]
        public void HologicImportSavesMergesAndSavesMismatchAsNew()
        {
            using (FbConnection Conn = TestSupport.NewElralin())
            {
                // P2 is stored exactly like the imported P2, with a memo that must survive. P3 is
                // stored as male while every imported patient is female, so P3 gives a mismatch.
                AddElralinPatient(Conn, 1, "P2", "DOE^P2", Born, ElralinSex.Female, "{\"Q1\":\"yes\"}");
                AddElralinPatient(Conn, 2, "P3", "DOE^P3", Born, ElralinSex.Male, "");
                DataSet Source = Patients("P1", "P2", "P3");
                TestSupport.AddTable(Source, "Hip", "PatientID,ScanID,Neck_BMD", new object[] { "P1", "H1", 0.8 });

                // P1 is new and P2 is a full match. Each is answered in PatientDetails with Save,
                // which keeps the proposed action. P3 is a mismatch and is answered with New
                // patient.
                List<string> Asked = Import(new HologicImport(TestSupport.FormText()), Source, "ButtonSave", "ButtonSave", "ButtonNewPat");

                Assert.Equal(new[] { "PatientDetails", "PatientDetails", "MismatchForm" }, Asked);
                JObject New = JObject.Parse(Memo(Conn, "P1"));
                // The memo nests the patient under HologicImport, and each region under its field
                // name.
                Assert.Equal(0.8, (double)New["HologicImport"]["HipScans"][0]["Neck"]["BMD"]);
                Assert.Equal("DOE^P1", TestSupport.Execute(Conn, "SELECT STRING0 FROM CAT1Q WHERE KEYNUMBER = 'P1'"));
                Assert.Equal(Born, TestSupport.Execute(Conn, "SELECT DATE1 FROM CAT1Q WHERE KEYNUMBER = 'P1'"));
                Assert.Equal((int)ElralinSex.Female, TestSupport.Execute(Conn, "SELECT DEMOINT1 FROM CAT1Q WHERE KEYNUMBER = 'P1'"));
                JObject Merged = JObject.Parse(Memo(Conn, "P2"));
                // The merge keeps the memo key Q1 that was stored before.
                Assert.Equal("yes", (string)Merged["Q1"]);
                Assert.Equal("P2", (string)Merged["HologicImport"]["PatientID"]);
                // The mismatch is written under the stored ID plus _imp with QNO 4, leaving the
                // stored P3 memo empty.
                Assert.Equal("P3", (string)JObject.Parse(Memo(Conn, "P3_imp"))["HologicImport"]["PatientID"]);
                Assert.Equal("", Memo(Conn, "P3"));
                // Two stored rows plus P1 and P3_imp; the merge adds no row.
                Assert.Equal(4, Rows(Conn));
            }
        }

        [Fact]
        public void LunarImportSaveAllAsksNoMore()
        {
            using (FbConnection Conn = TestSupport.NewElralin())
            {
                // With no Visit, Density or Composition tables, the patients have no scans. Save
                // all on the first dialog writes all three as new without further dialogs.
                List<string> Asked = Import(new LunarImport(TestSupport.FormText()), Patients("L1", "L2", "L3"), "ButtonSaveAll");

                Assert.Single(Asked);
                Assert.Equal(3, Rows(Conn));
                // The Patient table has no Source column, so this value comes from LunarPatient
                // itself.
                Assert.Equal("GELunar", (string)JObject.Parse(Memo(Conn, "L3"))["LunarImport"]["Source"]);
            }
        }

        [Fact]
        public void CancelStopsBeforeTheNextPatient()
        {
            using (FbConnection Conn = TestSupport.NewElralin())
            {
                // Cancel in P1's dialog stops the run before anything is written and before P2 is
                // asked.
                List<string> Asked = Import(new HologicImport(TestSupport.FormText()), Patients("P1", "P2"), "ButtonCancel");

                Assert.Single(Asked);
                Assert.Equal(0, Rows(Conn));
            }
        }

        [Fact]
        public void HologicScanKindsAreRead()
        {
            DataSet Source = Patients("P1");
            // P2 has sex U, which ReadPatient turns into None.
            Source.Tables["Patient"].Rows.Add("P2", "X", "Y", Born, "U");
            // Both patients' rows share the Hip table, and each patient takes only its own rows by
            // PatientID.
            TestSupport.AddTable(Source, "Hip", "PatientID,Neck_BMD,Std_Total_BMD", new object[] { "P1", 0.8, 0.9 }, new object[] { "P2", 0.5, 0.6 });
            TestSupport.AddTable(Source, "Spine", "PatientID,L1_Included,L1_BMD", new object[] { "P1", true, 1.1 });
            TestSupport.AddTable(Source, "WB", "PatientID,LeftArm_PctFat,Trunk_Fat", new object[] { "P1", 25.5, 9000.0 });
            TestSupport.AddTable(Source, "Forearm", "PatientID,R_UD_BMC,Arm_Length", new object[] { "P1", 1.2, 31 });
            // ScanDate is a DateTime, so it is filled directly rather than as a region.
            TestSupport.AddTable(Source, "Lateral", "PatientID,L2_Mid_Area,ScanDate", new object[] { "P1", 3.3, Born });

            // BuildPatients needs no shown window and no database.
            List<PatientBase> Read = new HologicImport(TestSupport.FormText()).BuildPatients(Source);

            HologicPatient P1 = (HologicPatient)Read[0];
            Assert.Equal(ElralinSex.Female, P1.Sex);
            Assert.Equal("F", P1.StrSex);
            Assert.Equal(ElralinSex.None, Read[1].Sex);
            Assert.Equal(0.8, Assert.Single(P1.HipScans).Neck.BMD);
            Assert.Equal(0.9, P1.HipScans[0].Std_Total_BMD);
            Assert.True(P1.SpineScans[0].L1.Included);
            Assert.Equal(1.1, P1.SpineScans[0].L1.BMD);
            Assert.Equal(25.5, P1.WBScans[0].LeftArm.PctFat);
            Assert.Equal(9000.0, P1.WBScans[0].Trunk.Fat);
            Assert.Equal(1.2, P1.ForearmScans[0].R_UD.BMC);
            Assert.Equal(31, P1.ForearmScans[0].Arm_Length);
            Assert.Equal(3.3, P1.LateralScans[0].L2.Mid_Area);
            Assert.Equal(Born, P1.LateralScans[0].ScanDate);
            Assert.Equal(0.5, Assert.Single(((HologicPatient)Read[1]).HipScans).Neck.BMD);
        }

        [Fact]
        public void LunarScansRegionsAndCompositionAreRead()
        {
            DataSet Source = Patients("L1");
            // IMG1 has a composition row but no density rows; IMG2 has two density rows. The scans
            // keep the row order of the Visit table.
            TestSupport.AddTable(Source, "Visit", "PatientID,ImgHandle,ScanType,Weight", new object[] { "L1", "IMG1", 10, 70.5 }, new object[] { "L1", "IMG2", 0, 70.0 });
            TestSupport.AddTable(Source, "Density", "ImgHandle,Label,BMD", new object[] { "IMG2", 19, 1.05 }, new object[] { "IMG2", 28, 1.1 });
            TestSupport.AddTable(Source, "Composition", "ImgHandle,Label,FatMass", new object[] { "IMG1", 7, 21000.0 });

            LunarPatient L1 = (LunarPatient)Assert.Single(new LunarImport(TestSupport.FormText()).BuildPatients(Source));

            Assert.Equal(2, L1.Scans.Count);
            Assert.Equal(70.5, L1.Scans[0].Weight);
            Assert.Equal(21000.0, Assert.Single(L1.Scans[0].Composition).FatMass);
            Assert.Empty(L1.Scans[0].Regions);
            // Regions keep the row order of the Density table.
            Assert.Equal(new[] { 19, 28 }, L1.Scans[1].Regions.ConvertAll(Region => Region.Label));
            Assert.Equal(1.1, L1.Scans[1].Regions[1].BMD);
        }

        [Fact]
        public void FindMatchingIDAndScanCount()
        {
            using (FbConnection Conn = TestSupport.NewElralin())
            using (MismatchForm Search = new MismatchForm(TestSupport.FormText()))
            {
                // The stored name DOE^JANE^M differs from the imported DOE^JANE^MARY, yet the
                // match below is full.
                AddElralinPatient(Conn, 5, "P1", "DOE^JANE^M", Born, ElralinSex.Female, "{\"Q1\":\"yes\"}");
                // QNO 5 has two studies, one with an SCD object and one with an RPT object. The
                // scan count below is 1, so only the SCD object is counted.
                TestSupport.Execute(Conn, "INSERT INTO CAT1D (SNO, QNO) VALUES (1, 5)");
                TestSupport.Execute(Conn, "INSERT INTO CAT1D (SNO, QNO) VALUES (2, 5)");
                TestSupport.Execute(Conn, "INSERT INTO CAT1I (SNO, OBJECTID, OBJECTTYPE) VALUES (1, 'A', 'SCD')");
                TestSupport.Execute(Conn, "INSERT INTO CAT1I (SNO, OBJECTID, OBJECTTYPE) VALUES (2, 'B', 'RPT')");
                PatientBase Imported = new PatientBase { PatientID = "P9", Last_Name = "DOE^JANE^MARY", BirthDate = Born, Sex = ElralinSex.Female };
                PatientBase Elralin = new PatientBase();
                int Qno;
                string Existing;

                // Name, birth date and sex are the same but the ID is P9, and no record is found,
                // so the ID decides the lookup.
                Assert.Equal(MatchResult.DoesNotExist, Search.FindMatchingID(Conn, Imported, ref Elralin, out Qno, out Existing));

                Imported.PatientID = "P1";
                Assert.Equal(MatchResult.FullMatch, Search.FindMatchingID(Conn, Imported, ref Elralin, out Qno, out Existing));
                Assert.Equal(5, Qno);
                Assert.Equal("{\"Q1\":\"yes\"}", Existing);

                // A different birth date for the same ID turns the result into a partial mismatch
                // and fills Elralin with the stored birth date.
                Imported.BirthDate = Born.AddDays(1);
                Assert.Equal(MatchResult.PartialMismatch, Search.FindMatchingID(Conn, Imported, ref Elralin, out Qno, out Existing));
                Assert.Equal(Born, Elralin.BirthDate);
                Assert.Equal(1, Search.GetScanCountFromQno(Conn, 5));
                // the count leaves no reader open: only the transaction of this query is left
                Assert.Equal(1, Convert.ToInt32(TestSupport.Execute(Conn, "SELECT COUNT(*) FROM MON$TRANSACTIONS WHERE MON$ATTACHMENT_ID = CURRENT_CONNECTION")));

                // With the connection closed, both queries report failure as ErrorState and a
                // count of -1 instead of throwing.
                Conn.Close();
                Assert.Equal(MatchResult.ErrorState, Search.FindMatchingID(Conn, Imported, ref Elralin, out Qno, out Existing));
                Assert.Equal(-1, Search.GetScanCountFromQno(Conn, 5));
            }
        }

        [Theory]
        [InlineData("ButtonSkip", ImportAction.DoNothing)]
        [InlineData("ButtonMerge", ImportAction.MergeRecord)]
        [InlineData("ButtonNewPat", ImportAction.SaveAsNew)]
        [InlineData("ButtonCancel", ImportAction.UserCancel)]
        public void MismatchButtonsGiveTheirActions(string ButtonName, ImportAction Expected)
        {
            // The same patient is on both sides, so the result depends only on the button pressed.
            PatientBase Patient = new PatientBase { PatientID = "P1", Last_Name = "DOE", BirthDate = Born };
            using (MismatchForm Dialog = new MismatchForm(TestSupport.FormText()))
            using (new DialogAnswers(ButtonName))
            {
                Dialog.SetPatientData(Patient, Patient, 1, 2);
                Dialog.ShowDialog();
                Assert.Equal(Expected, Dialog.GetUserAction());
            }
        }

        [Theory]
        [InlineData("ButtonSave", ImportAction.MergeRecord)]
        [InlineData("ButtonSkip", ImportAction.DoNothing)]
        [InlineData("ButtonSaveAll", ImportAction.SaveAll)]
        [InlineData("ButtonCancel", ImportAction.UserCancel)]
        public void PatientDetailsButtonsGiveTheirActions(string ButtonName, ImportAction Expected)
        {
            using (PatientDetails Dialog = new PatientDetails(TestSupport.FormText()))
            using (new DialogAnswers(ButtonName))
            {
                // With MergeRecord proposed, Save returns MergeRecord, as the first InlineData
                // expects.
                Dialog.SetPatientData(ImportAction.MergeRecord, new PatientBase { PatientID = "P1", Last_Name = "DOE" }, 1);
                Dialog.ShowDialog();
                Assert.Equal(Expected, Dialog.GetUserAction());
            }
        }
    }
}
