/*
 * Shared enumerations for the import tool: outcomes of an import decision and of record matching,
 * the source database type, sex codes, and numeric codes for body side, scan type, site and region
 * labels. They hold no logic. Many values are set explicitly and leave gaps, so casting an integer
 * to one of these enums depends on those exact numbers.
 */
namespace Data_Import {

    /// <summary>
    /// Negative members are outcomes where nothing is imported: UserCancel (-2) and ErrorState
    /// (-1). Zero and above are actions.
    /// </summary>
    public enum ImportAction {
        UserCancel = -2,
        ErrorState = -1,
        DoNothing = 0,
        MergeRecord = 1,
        SaveAsNew = 2,
        SaveAll = 3
    }

    public enum ImportDbType {
        Invalid = 0,
        GeLunar = 1,
        Hologic = 2
    }

    public enum LunarBodySideNumber {
        Central = 0,
        Left,
        Right
    }

    public enum LunarLabel_Forearm {
        FA_Radius_UD = 1,
        FA_Ulna_UD = 2,
        FA_Radius_33 = 3,
        FA_Ulna_33 = 4,
        FA_Both_UD = 25,
        FA_Both_33 = 26,
        FA_Rad_Total = 27,
        FA_Ulna_Total = 28,
        FA_Both_Total = 29
    };

    /// <summary>
    /// Three blocks share one order: single-hip regions from 0, dual-hip means from 100 and
    /// dual-hip differences from 200. A region's mean and difference codes are its single code plus
    /// 100 or 200; for example Hip_Troch is 2, DualHip_Troch_Mean is 102 and DualHip_Troch_Diff is
    /// 202.
    /// </summary>
    public enum LunarLabel_Hip {
        Hip_Neck = 0,
        Hip_Wards,
        Hip_Troch,
        Hip_Shaft,
        Hip_Total,
        Hip_UpperNeck,
        Hip_LowerNeck,
        DualHip_Neck_Mean = 100,
        DualHip_Wards_Mean,
        DualHip_Troch_Mean,
        DualHip_Shaft_Mean,
        DualHip_Total_Mean,
        DualHip_UNeck_Mean,
        DualHip_LNeck_Mean,
        DualHip_Neck_Diff = 200,
        DualHip_Wards_Diff,
        DualHip_Troch_Diff,
        DualHip_Shaft_Diff,
        DualHip_Total_Diff,
        DualHip_UNeck_Diff,
        DualHip_LNeck_Diff
    }

    /// <summary>
    /// Implicit numbering runs from Spine_T4 = 10 to Spine_L4 = 22; the combined ranges restart at
    /// 26, so 23 to 25 have no member.
    /// </summary>
    public enum LunarLabel_Spine {
        Spine_T4 = 10,
        Spine_T5,
        Spine_T6,
        Spine_T7,
        Spine_T8,
        Spine_T9,
        Spine_T10,
        Spine_T11,
        Spine_T12,
        Spine_L1,
        Spine_L2,
        Spine_L3,
        Spine_L4,
        Spine_L1to2 = 26,
        Spine_L1to3,
        Spine_L1to4,
        Spine_L2to3,
        Spine_L2to4,
        Spine_L3to4
    }

    public enum LunarLabel_TotalBody {
        TB_Head = 0,
        TB_Arms,
        TB_Legs,
        TB_Trunk,
        TB_Ribs,
        TB_Pelvis,
        TB_Spine,
        TB_Total,
        TB_Android = 59,
        TB_Gynoid,
        TB_Comp500 = 500,
        TB_Comp505 = 505,
        TB_Comp510 = 510,
        TB_Comp515 = 515,
        TB_Comp520 = 520,
        TB_Comp525 = 525,
        TB_Comp530 = 530,
        TB_Comp535 = 535
    }

    public enum LunarScanTypeNumber {
        APSpine = 0,
        Hip_Right,
        Hip_Left,
        Lateral_Spine = 9,
        TotalBody,
        Forearm_Right,
        Forearm_Left
    };

    public enum LunarSiteNumber {
        APSpine = 0,
        Hips = 1,
        TotalBody = 3,
        Forearm = 5,
        LateralSpine = 8
    };

    public enum MatchResult {
        ErrorState = -1,
        DoesNotExist = 0,
        FullMatch = 1,
        PartialMismatch = 2
    }

    public enum ElralinSex {
        Female = 0,
        Male = 1,
        None = 2
    }
}
