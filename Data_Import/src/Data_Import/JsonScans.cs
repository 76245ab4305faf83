/*
 * Declares plain data holders for imported scan results. A Lunar scan carries flat acquisition
 * fields plus LRegion density and LComposition composition entries, whose lists are created empty
 * with each scan. Hologic scans share the patient, scan ID, date, body size and device fields
 * through HScanBase. Each Hologic scan kind then adds named region objects built from HBoneRegion,
 * HBoneRegionFlag, HBoneSoftRegion, HSoftRegion or HBoneRegionLateral. No constructor sets these
 * region fields, so as reference types they stay null until they are assigned.
 */
using System;
using System.Collections.Generic;
using TelroTor;

namespace Data_Import
{
    /// <summary>
    /// ScanType, ScannerID, Site, Side and ScanMode are kept as raw integers, and nothing in these
    /// classes maps them to meanings.
    /// </summary>
    class LunarScan			// Visit
    {
        public string ImgHandle;
        public DateTime AcqTime;
        public double ScanLength;
        public double ScanWidth;
        public double Height;
        public double Weight;
        public int ScanType;
        public int ScannerID;
        public int Site;
        public int Side;
        public int ScanMode;

        /// <summary>
        /// These lists are initialised inline, so entries can be appended to a new scan without
        /// first checking for null.
        /// </summary>
        public List<LRegion> Regions = new List<LRegion>();
        public List<LComposition> Composition = new List<LComposition>();
    }

    class LRegion       // Density
    {
        public string DensHandle;
        public int Label;
        public int Method;
        public double BMD;
        public double BMC;
        public double Area;
        public double AvgWidth;
        public double AvgHeight;
    }

    class LComposition      // Composition
    {
        public string CompHandle;
        public int Label;
        public int Method;
        public double BoneMass;
        public double FatMass;
        public double LeanMass;
    }

    /// <summary>
    /// Holds the fields common to every Hologic scan class. This PatientID is separate from the one
    /// in PatientBase, and nothing here keeps the two equal.
    /// </summary>
    class HScanBase
    {
        public string PatientID;
        public string ScanID;
        public DateTime ScanDate;
        public double Height;
        public double Weight;
        public string SerialNumber;     // serial number is actually model number and serial number concatenated
        public int ScanType;
        public int ScanMode;
    }

    // Whole Body Specific
    class HBoneSoftRegion
    {
        public double Area;
        public double BMC;
        public double BMD;
        public double Fat;
        public double Lean;
        public double Mass;
        public double PctFat;
    }

    // Other two-region scans
    class HBoneRegion
    {
        public double Area;
        public double BMC;
        public double BMD;
    }

    /// <summary>
    /// Adds an Included flag. HologicSpine uses this type for L1 to L5, while its Total stays a
    /// plain HBoneRegion without the flag.
    /// </summary>
    class HBoneRegionFlag : HBoneRegion
    {
        public bool Included;
    }

    // For dual region lateral vertebra scans
    class HBoneRegionLateral
    {
        // Full scan
        public bool Included;       // data copy without morphometry mangles this field
        /// <summary>
        /// These are the full-scan values; the Mid_ and PA_ fields below hold the morphometry
        /// results separately.
        /// </summary>
        public double Area;
        public double BMC;
        public double BMD;
        public double VBMD;
        public double Width;
        // Morphometry Results
        public double Mid_Area;
        public double Mid_BMC;
        public double Mid_BMD;
        public double Mid_VMBD;
        public double PA_Area;
        public double PA_BMC;
    }

    class HSoftRegion
    {
        public double Fat;
        public double Lean;
        public double Mass;
        public double PctFat;
    }

    /// <summary>
    /// Holds five named bone regions plus a single double, Std_Total_BMD, that is not part of any
    /// region object.
    /// </summary>
    class HologicHip : HScanBase
    {
        public HBoneRegion Total;
        public HBoneRegion Troch;
        public HBoneRegion Inter;
        public HBoneRegion Neck;
        public HBoneRegion Wards;
        public double Std_Total_BMD;
    }

    /// <summary>
    /// Uses flagged regions for each vertebra level, but its Total has no Included flag.
    /// </summary>
    class HologicSpine : HScanBase
    {
        public HBoneRegionFlag L1;
        public HBoneRegionFlag L2;
        public HBoneRegionFlag L3;
        public HBoneRegionFlag L4;
        public HBoneRegionFlag L5;
        public HBoneRegion Total;
        public double Std_Total_BMD;
    }

    /// <summary>
    /// Mixes three region shapes: Total, Subtotal, Head and the four limbs carry bone and soft
    /// values, LeftRib, RightRib, T_S, L_S and Pelvis carry bone values only, and Trunk carries
    /// soft values only.
    /// </summary>
    class HologicWB : HScanBase
    {
        public HBoneSoftRegion Total;
        public HBoneSoftRegion Subtotal;
        public HBoneSoftRegion Head;
        public HBoneSoftRegion LeftArm;
        public HBoneSoftRegion RightArm;
        public HBoneSoftRegion LeftLeg;
        public HBoneSoftRegion RightLeg;
        public HBoneRegion LeftRib;
        public HBoneRegion RightRib;
        public HBoneRegion T_S;
        public HBoneRegion L_S;
        public HBoneRegion Pelvis;
        public HSoftRegion Trunk;
        public double Fat_Std;
        public double Lean_Std;
        public double Brain_Fat;
        public double Water_LBM;    // hydrated lean body mass
    }

    /// <summary>
    /// Holds twelve separate HBoneRegion fields plus an integer Arm_Length; none are grouped, so
    /// each one has to be assigned on its own.
    /// </summary>
    class HologicForearm : HScanBase
    {
        public HBoneRegion R_13;
        public HBoneRegion R_Mid;
        public HBoneRegion R_UD;
        public HBoneRegion R_Tot;
        public HBoneRegion U_13;
        public HBoneRegion U_Mid;
        public HBoneRegion U_UD;
        public HBoneRegion U_Tot;
        public HBoneRegion RU13_Tot;
        public HBoneRegion RUMid_Tot;
        public HBoneRegion RUUD_Tot;
        public HBoneRegion RU_Tot;
        public int Arm_Length;
    }

    /// <summary>
    /// Uses the same level names as HologicSpine, but every level and Total are HBoneRegionLateral,
    /// so the total also carries an Included flag and the morphometry fields.
    /// </summary>
    class HologicLateral : HScanBase
    {
        public HBoneRegionLateral L1;
        public HBoneRegionLateral L2;
        public HBoneRegionLateral L3;
        public HBoneRegionLateral L4;
        public HBoneRegionLateral L5;
        public HBoneRegionLateral Total;
    }

}
