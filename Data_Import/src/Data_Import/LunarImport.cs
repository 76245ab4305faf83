/*
 * Reads GE Lunar source tables into LunarPatient objects on two levels. Visits belong to a patient
 * through PatientID. Density regions and composition rows belong to a visit through its ImgHandle.
 */
using System.Collections.Generic;
using System.Data;

namespace Data_Import
{
    /// <summary>
    /// Imports patients and their scans from a GE Lunar (enCORE) database.
    /// </summary>
    public class LunarImport : ImportWindow
    {
        public LunarImport(Dictionary<string, string> TextDict)
            : base(TextDict, "LunarTitle", new string[] { "Patient", "Visit", "Density", "Composition" })
        {
        }

        internal override List<PatientBase> BuildPatients(DataSet Source)
        {
            List<PatientBase> Patients = new List<PatientBase>();
            foreach (DataRow Row in Source.Tables["Patient"].Rows)
            {
                LunarPatient Patient = ReadPatient<LunarPatient>(Row);
                Patient.Scans = ReadRows<LunarScan>(Source, "Visit", "PatientID", Patient.PatientID);
                foreach (LunarScan Scan in Patient.Scans)
                {
                    // Each scan searches the whole Density and Composition tables, so a scan with
                    // no rows there gets empty lists.
                    Scan.Regions = ReadRows<LRegion>(Source, "Density", "ImgHandle", Scan.ImgHandle);
                    Scan.Composition = ReadRows<LComposition>(Source, "Composition", "ImgHandle", Scan.ImgHandle);
                }
                Patients.Add(Patient);
            }
            return Patients;
        }

        internal override int ScanCount(PatientBase Patient)
        {
            // Counts visits only; regions and composition rows do not count as scans.
            return ((LunarPatient)Patient).Scans.Count;
        }
    }
}
