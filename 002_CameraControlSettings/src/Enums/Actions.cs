using System.ComponentModel.DataAnnotations;

namespace Camera_Control.Enums
{
    [System.Flags]
    public enum Actions
    {
        /// <summary>Select Room.</summary>
        [Display(Name = "SELECT ROOM")]
        SELECT_ROOM = 0,
        /// <summary>Select Camera.</summary>
        [Display(Name = "SELECT CAMERA")]
        SELECT_CAMERA = 1,
        /// <summary>Select KVM.</summary>
        [Display(Name = "SELECT KVM")]
        SELECT_KVM = 2,
        /// <summary>Select Video Mixer.</summary>
        [Display(Name = "SELECT VIDEO MIXER")]
        SELECT_VIDEO_MIXER = 3,
        /// <summary>Select BQ Contact.</summary>
        [Display(Name = "SELECT BQ CONTACT")]
        SELECT_BQ_CONTACT = 4,
        /// <summary>Select First Camera.</summary>
        [Display(Name = "FIRST CAMERA")]
        FIRST_CAMERA = 5,
        /// <summary>Select Second Camera.</summary>
        [Display(Name = "SECOND CAMERA")]
        SECOND_CAMERA = 6,
        /// <summary>Select Third Camera.</summary>
        [Display(Name = "THIRD CAMERA")]
        THIRD_CAMERA = 7,
        /// <summary>Select Fourth Camera.</summary>
        [Display(Name = "FOURTH CAMERA")]
        FOURTH_CAMERA = 8,
        /// <summary>Select Fifth Camera.</summary>
        [Display(Name = "FIFTH CAMERA")]
        FIFTH_CAMERA = 9,
        /// <summary>Select Sixth Camera.</summary>
        [Display(Name = "SIXTH CAMERA")]
        SIXTH_CAMERA = 10,
        /// <summary>Automatic Infrared mode ON.</summary>
        [Display(Name = "AUTOMATIC INFRARED ON")]
        AUTO_IR_ON = 11,
        /// <summary>Automatic Infrared mode OFF.</summary>
        [Display(Name = "AUTOMATIC INFRARED OFF")]
        AUTO_IR_OFF = 12,
        /// <summary>Manual Infrared mode ON.</summary>
        [Display(Name = "MANUAL INFRARED ON")]
        MAN_IR_ON = 13,
        /// <summary>Manual Infrared mode OFF.</summary>
        [Display(Name = "MANUAL INFRARED OFF")]
        MAN_IR_OFF = 14,
        /// <summary>Automatic Infrared mode ON for all cameras.</summary>
        [Display(Name = "BROADCAST AUTOMATIC INFRARED ON")]
        BRDCST_AUTO_IR_ON = 15,
        /// <summary>Automatic Infrared mode OFF for all cameras.</summary>
        [Display(Name = "BROADCAST AUTOMATIC INFRARED OFF")]
        BRDCST_AUTO_IR_OFF = 16,
        /// <summary>Manual Infrared mode ON for all cameras.</summary>
        [Display(Name = "BROADCAST MANUAL INFRARED ON")]
        BRDCST_MAN_IR_ON = 17,
        /// <summary>Manual Infrared mode OFF for all cameras.</summary>
        [Display(Name = "BROADCAST MANUAL INFRARED OFF")]
        BRDCST_MAN_IR_OFF = 18,
        /// <summary>Manual Focus +.</summary>
        [Display(Name = "MANUAL FOCUS +")]
        MAN_FCS_HIGHER = 19,
        /// <summary>Manual Focus -.</summary>
        [Display(Name = "MANUAL FOCUS -")]
        MAN_FCS_LOWER = 20,
        /// <summary>Automatic Focus ON.</summary>
        [Display(Name = "AUTOMATIC FOCUS ON")]
        AUTO_FCS_ON = 21,
        /// <summary>Set Position 1.</summary>
        [Display(Name = "SET POSITION 1")]
        SET_POS_1 = 22,
        /// <summary>Set Position 2.</summary>
        [Display(Name = "SET POSITION 2")]
        SET_POS_2 = 23,
        /// <summary>Set Position 3.</summary>
        [Display(Name = "SET POSITION 3")]
        SET_POS_3 = 24,
        /// <summary>Set Position 4.</summary>
        [Display(Name = "SET POSITION 4")]
        SET_POS_4 = 25,
        /// <summary>Set Position 5.</summary>
        [Display(Name = "SET POSITION 5")]
        SET_POS_5 = 26,
        /// <summary>Set Position 6.</summary>
        [Display(Name = "SET POSITION 6")]
        SET_POS_6 = 27,
        /// <summary>Go to Position 1.</summary>
        [Display(Name = "GO TO POSITION 1")]
        GO_POS_1 = 28,
        /// <summary>Go to Position 2.</summary>
        [Display(Name = "GO TO POSITION 2")]
        GO_POS_2 = 29,
        /// <summary>Go to Position 3.</summary>
        [Display(Name = "GO TO POSITION 3")]
        GO_POS_3 = 30,
        /// <summary>Go to Position 4.</summary>
        [Display(Name = "GO TO POSITION 4")]
        GO_POS_4 = 31,
        /// <summary>Go to Position 5.</summary>
        [Display(Name = "GO TO POSITION 5")]
        GO_POS_5 = 32,
        /// <summary>Go to Position 6.</summary>
        [Display(Name = "GO TO POSITION 6")]
        GO_POS_6 = 33,
        /// <summary>Go to Position 1 for all cameras.</summary>
        [Display(Name = "BROADCAST GO TO POSITION 1")]
        BRDCST_GO_POS_1 = 34,
        /// <summary>Go to Position 2 for all cameras.</summary>
        [Display(Name = "BROADCAST GO TO POSITION 2")]
        BRDCST_GO_POS_2 = 35,
        /// <summary>Go to Position 3 for all cameras.</summary>
        [Display(Name = "BROADCAST GO TO POSITION 3")]
        BRDCST_GO_POS_3 = 36,
        /// <summary>Go to Position 4 for all cameras.</summary>
        [Display(Name = "BROADCAST GO TO POSITION 4")]
        BRDCST_GO_POS_4 = 37,
        /// <summary>Go to Position 5 for all cameras.</summary>
        [Display(Name = "BROADCAST GO TO POSITION 5")]
        BRDCST_GO_POS_5 = 38,
        /// <summary>Go to Position 6 for all cameras.</summary>
        [Display(Name = "BROADCAST GO TO POSITION 6")]
        BRDCST_GO_POS_6 = 39,
        /// <summary>Cycle White Balance Modes.</summary>
        [Display(Name = "CYCLE WHITE BALANCE MODES")]
        CYCLE_WB_MODES = 40,
        /// <summary>Set auto to White Balance.</summary>
        [Display(Name = "AUTOMATIC WHITE BALANCE MODE")]
        AUTO_WB_MODE = 41,
        /// <summary>Red Gain +.</summary>
        [Display(Name = "RED GAIN + (VISCA only)")]
        RED_GAIN_HIGHER = 42,
        /// <summary>Red Gain -.</summary>
        [Display(Name = "RED GAIN - (VISCA only)")]
        RED_GAIN_LOWER = 43,
        /// <summary>Blue Gain +.</summary>
        [Display(Name = "BLUE GAIN + (VISCA only)")]
        BLUE_GAIN_HIGHER = 44,
        /// <summary>Blue Gain -.</summary>
        [Display(Name = "BLUE GAIN - (VISCA only)")]
        BLUE_GAIN_LOWER = 45,
        /// <summary>Full Automatic Exposure Mode ON.</summary>
        [Display(Name = "EXPOSURE MODE FULL AUTO (VISCA only)")]
        EXP_MODE_AUTO = 46,
        /// <summary>Shutter +.</summary>
        [Display(Name = "SHUTTER + (VISCA only)")]
        SHTR_HIGHER = 47,
        /// <summary>Shutter -.</summary>
        [Display(Name = "SHUTTER - (VISCA only)")]
        SHTR_LOWER = 48,
        /// <summary>Iris Automatic.</summary>
        [Display(Name = "IRIS AUTO (AXIS only)")]
        IRIS_AUTO = 49,
        /// <summary>Iris Open.</summary>
        [Display(Name = "IRIS OPEN")]
        IRIS_OPEN = 50,
        /// <summary>Iris Close.</summary>
        [Display(Name = "IRIS CLOSE")]
        IRIS_CLOSE = 51,
        /// <summary>Brightness +.</summary>
        [Display(Name = "BRIGHTNESS +")]
        BRGHT_HIGHER = 52,
        /// <summary>Brightness -.</summary>
        [Display(Name = "BRIGHTNESS -")]
        BRGHT_LOWER = 53,
        /// <summary>KVM IN/OUT</summary>
        [Display(Name = "KVM IN/OUT")]
        KVM_IN_OUT = 54,
        /// <summary>Video Mixer Preset 1</summary>
        [Display(Name = "VIDEO MIXER PRESET 1")]
        VIDEO_MIXER_PRESET_1 = 55,
        /// <summary>Video Mixer Preset 2</summary>
        [Display(Name = "VIDEO MIXER PRESET 2")]
        VIDEO_MIXER_PRESET_2 = 56,
        /// <summary>Video Mixer Preset 3</summary>
        [Display(Name = "VIDEO MIXER PRESET 3")]
        VIDEO_MIXER_PRESET_3 = 57,
        /// <summary>Video Mixer Preset 4</summary>
        [Display(Name = "VIDEO MIXER PRESET 4")]
        VIDEO_MIXER_PRESET_4 = 58,
        /// <summary>Video Mixer Preset 5</summary>
        [Display(Name = "VIDEO MIXER PRESET 5")]
        VIDEO_MIXER_PRESET_5 = 59,
        /// <summary>Video Mixer Preset 6</summary>
        [Display(Name = "VIDEO MIXER PRESET 6")]
        VIDEO_MIXER_PRESET_6 = 60,
        /// <summary>Video Mixer Preset 7</summary>
        [Display(Name = "VIDEO MIXER PRESET 7")]
        VIDEO_MIXER_PRESET_7 = 61,
        /// <summary>Video Mixer Preset 8</summary>
        [Display(Name = "VIDEO MIXER PRESET 8")]
        VIDEO_MIXER_PRESET_8 = 62,
        /// <summary>Video Mixer Preset 9</summary>
        [Display(Name = "VIDEO MIXER PRESET 9")]
        VIDEO_MIXER_PRESET_9 = 63,
        /// <summary>Video Mixer Preset 10</summary>
        [Display(Name = "VIDEO MIXER PRESET 10")]
        VIDEO_MIXER_PRESET_10 = 64,
        /// <summary>Set Digital Output 00 ON</summary>
        [Display(Name = "BQ CONTACT DO-00 ON")]
        BQ_CONTACT_DO_00_ON = 65,
        /// <summary>Set Digital Output 00 OFF</summary>
        [Display(Name = "BQ CONTACT DO-00 OFF")]
        BQ_CONTACT_DO_00_OFF = 66,
        /// <summary>Set Digital Output 01 ON</summary>
        [Display(Name = "BQ CONTACT DO-01 ON")]
        BQ_CONTACT_DO_01_ON = 67,
        /// <summary>Set Digital Output 01 OFF</summary>
        [Display(Name = "BQ CONTACT DO-01 OFF")]
        BQ_CONTACT_DO_01_OFF = 68,
        /// <summary>Set Digital Output 02 ON</summary>
        [Display(Name = "BQ CONTACT DO-02 ON")]
        BQ_CONTACT_DO_02_ON = 69,
        /// <summary>Set Digital Output 02 OFF</summary>
        [Display(Name = "BQ CONTACT DO-02 OFF")]
        BQ_CONTACT_DO_02_OFF = 70,
        /// <summary>Set Digital Output 03 ON</summary>
        [Display(Name = "BQ CONTACT DO-03 ON")]
        BQ_CONTACT_DO_03_ON = 71,
        /// <summary>Set Digital Output 03 OFF</summary>
        [Display(Name = "BQ CONTACT DO-03 OFF")]
        BQ_CONTACT_DO_03_OFF = 72,
        /// <summary>Set Digital Output 04 ON</summary>
        [Display(Name = "BQ CONTACT DO-04 ON")]
        BQ_CONTACT_DO_04_ON = 73,
        /// <summary>Set Digital Output 04 OFF</summary>
        [Display(Name = "BQ CONTACT DO-04 OFF")]
        BQ_CONTACT_DO_04_OFF = 74,
        /// <summary>Set Digital Output 05 ON</summary>
        [Display(Name = "BQ CONTACT DO-05 ON")]
        BQ_CONTACT_DO_05_ON = 75,
        /// <summary>Set Digital Output 05 OFF</summary>
        [Display(Name = "BQ CONTACT DO-05 OFF")]
        BQ_CONTACT_DO_05_OFF = 76,
        /// <summary>Auto Select KVM 1</summary>
        [Display(Name = "AUTO SELECT KVM 1")]
        AUTO_SELECT_KVM_1 = 77,
        /// <summary>Auto Select KVM 2</summary>
        [Display(Name = "AUTO SELECT KVM 2")]
        AUTO_SELECT_KVM_2 = 78,
        /// <summary>Auto Select KVM 3</summary>
        [Display(Name = "AUTO SELECT KVM 3")]
        AUTO_SELECT_KVM_3 = 79,
        /// <summary>Auto Select KVM 4</summary>
        [Display(Name = "AUTO SELECT KVM 4")]
        AUTO_SELECT_KVM_4 = 80,
        /// <summary>Switch to Camera 1</summary>
        [Display(Name = "SWITCH CAMERA 1")]
        SWITCH_CAMERA_1 = 81,
        /// <summary>Switch to Camera 2</summary>
        [Display(Name = "SWITCH CAMERA 2")]
        SWITCH_CAMERA_2 = 82,
        /// <summary>Switch to Camera 3</summary>
        [Display(Name = "SWITCH CAMERA 3")]
        SWITCH_CAMERA_3 = 83,
        /// <summary>Switch to Camera 4</summary>
        [Display(Name = "SWITCH CAMERA 4")]
        SWITCH_CAMERA_4 = 84,
    }
}
