/*
 * Turns a source database with five scan tables into HologicPatient objects for the shared import
 * flow. The base window reads the tables named in the constructor into one DataSet. BuildPatients
 * then attaches each patient's scan rows to that patient by PatientID, and ScanCount adds up the
 * five lists for the dialogs.
 */
using System.Collections.Generic;
using System.Data;

namespace Data_Import
{
    /// <summary>
    /// Imports patients and their scans from a Hologic (APEX) database.
    /// </summary>
    public class HologicImport : ImportWindow
    {
        public HologicImport(Dictionary<string, string> TextDict)
            : base(TextDict, "HologicTitle", new string[] { "Patient", "Hip", "Spine", "WB", "Forearm", "Lateral" })
        {
        }

        internal override List<PatientBase> BuildPatients(DataSet Source)
        {
            List<PatientBase> Patients = new List<PatientBase>();
            foreach (DataRow Row in Source.Tables["Patient"].Rows)
            {
                HologicPatient Patient = ReadPatient<HologicPatient>(Row);
                // Scan rows are matched to the patient by the text of their PatientID column. A
                // scan table that is not in the DataSet gives an empty list, not null.
                Patient.HipScans = ReadRows<HologicHip>(Source, "Hip", "PatientID", Patient.PatientID);
                Patient.SpineScans = ReadRows<HologicSpine>(Source, "Spine", "PatientID", Patient.PatientID);
                Patient.WBScans = ReadRows<HologicWB>(Source, "WB", "PatientID", Patient.PatientID);
                Patient.ForearmScans = ReadRows<HologicForearm>(Source, "Forearm", "PatientID", Patient.PatientID);
                Patient.LateralScans = ReadRows<HologicLateral>(Source, "Lateral", "PatientID", Patient.PatientID);
                Patients.Add(Patient);
            }
            return Patients;
        }

        internal override int ScanCount(PatientBase Patient)
        {
            HologicPatient Hologic = (HologicPatient)Patient;
            return Hologic.HipScans.Count + Hologic.SpineScans.Count + Hologic.WBScans.Count +
                   Hologic.ForearmScans.Count + Hologic.LateralScans.Count;
        }
    }
}
