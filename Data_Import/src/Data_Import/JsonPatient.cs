/*
 * Defines the patient records that imported data is loaded into. PatientBase carries the shared
 * demographics, and HologicPatient and LunarPatient each add a fixed Source label, an ImportDate
 * taken at construction and scan lists that start empty. Hologic scans are kept in one list per
 * scan kind, while Lunar scans share a single list.
 */
using System;
using System.Collections.Generic;

namespace Data_Import
{
    /// <summary>
    /// MismatchForm.FindMatchingID also fills an instance of this type for the patient stored in
    /// the database, setting PatientID, Last_Name, BirthDate and Sex; StrSex, First_Name and
    /// Mid_Initial play no part in that match.
    /// </summary>
    public class PatientBase
    {
        public string PatientID;
        public string Last_Name;
        public string First_Name;
        public string Mid_Initial;
        public DateTime BirthDate;
        public ElralinSex Sex;
        public string StrSex;
    }

    class HologicPatient : PatientBase
    {
        public readonly string Source;
        public readonly DateTime ImportDate;
        public List<HologicForearm> ForearmScans;
        public List<HologicHip> HipScans;
        public List<HologicLateral> LateralScans;
        public List<HologicSpine> SpineScans;
        public List<HologicWB> WBScans;

        /// <summary>
        /// Source and ImportDate are readonly, so they can only be set here; ImportDate is the
        /// moment of construction, not a scan date.
        /// </summary>
        public HologicPatient()
        {
            Source = "Hologic";
            ImportDate = DateTime.Now;
            ForearmScans = new List<HologicForearm>();
            HipScans = new List<HologicHip>();
            LateralScans = new List<HologicLateral>();
            SpineScans = new List<HologicSpine>();
            WBScans = new List<HologicWB>();
        }

    }

    class LunarPatient : PatientBase
    {
        public readonly string Source;
        public readonly DateTime ImportDate;
        public List<LunarScan> Scans;

        /// <summary>
        /// Scans starts empty and, unlike the Hologic record, holds every scan kind in one list.
        /// </summary>
        public LunarPatient()
        {
            Source = "GELunar";
            ImportDate = DateTime.Now;
            Scans = new List<LunarScan>();
        }
    }
}
