/*
 * Parses text command lines of the form #Device,num,sender,num,receiver,num,command#name=value,...
 * and keeps their parts for later lookup. The same class holds a large table of protocol name
 * strings, error codes and bit masks. parsingCommand splits the line on '#', walks the seven
 * comma-separated header fields into instance fields and checks the device name, then stores up to
 * 32 comma-separated data items; the get methods read those results back. All splitting goes
 * through strtok, which keeps one shared token array between calls: a call with a string starts a
 * new split, and a call with null continues the last one. The private per-command checkers split
 * each name=value item and report whether any name falls outside their accepted list.
 */
using System;
using System.Linq;

namespace FENTADOR
{
    /// <summary>
    /// One instance carries one parse result plus the strtok cursor, so it should parse one line at
    /// a time; calls from two threads would interleave the shared token array and header fields.
    /// </summary>
    public class ParsingData
    {
        /// <summary>
        /// Device names; CheckDeviceName accepts only DEVICE_NAME_WASABI as the first header field,
        /// so a line naming any of the others fails parsingCommand.
        /// </summary>
        public const string DEVICE_NAME_PANTERA = "Pantera";
        public const string DEVICE_NAME_CHEETAH = "Cheetah";
        public const string DEVICE_NAME_WASABI = "Wasabi";
        public const string DEVICE_NAME_SERVER = "Server";
        /// <summary>
        /// Kept as a string like the numeric header fields, which parsingCommand stores as raw text
        /// without converting them to numbers.
        /// </summary>
        public const string DEVICE_ADDRESS = "0";
        public const string NAME_WAVEFORM = "Waveform";

        /// <summary>
        /// Command words; parsingCommand stores the seventh header field, where these are expected,
        /// verbatim in m_strRxDeviceCMD without checking it against this list.
        /// </summary>
        public const string CMD_SET_DEVICE = "set_device";
        public const string CMD_MOVE = "move";
        public const string CMD_STOP = "stop";
        public const string CMD_SET = "set";
        public const string CMD_GET = "get";
        public const string CMD_PRINT = "print";
        public const string CMD_RETURN = "return";
        public const string CMD_ERROR = "error";
        public const string CMD_DEBUG = "debug";
        public const string CMD_MESSAGE = "msg";
        public const string CMD_INFO = "info";
        public const string CMD_WAVEFORM_SET = "wset";
        public const string CMD_WAVEFORM_APPLY = "waveform_apply";

        /// <summary>
        /// These match the separators the parser uses, but parsingCommand, strtok callers and the
        /// checkers pass literal characters, so changing a constant here does not change parsing.
        /// </summary>
        public const char CMD_DELIMITER_COMMA = ',';
        public const char CMD_DELIMITER_EQUAL = '=';
        public const char CMD_DELIMITER_DOT = '.';
        public const char CMD_DELIMITER_SHARP = '#';

        /// <summary>
        /// Board name strings; no code in this class compares against them.
        /// </summary>
        public const string BOARD_NAME_PMB = "PMB";
        public const string BOARD_NAME_HDB = "HDB";
        public const string BOARD_NAME_MCB_AC = "MCB-AC";
        public const string BOARD_NAME_MCB_DC = "MCB-DC";
        public const string BOARD_NAME_ISB_M = "ISB-M";
        public const string BOARD_NAME_ISB_S = "ISB-S";
        public const string BOARD_NAME_WASABI = "WASABI";
        public const string BOARD_NAME_LOCAL = "LOCAL";
        public const string BOARD_NAME_TEST = "TEST";

        /// <summary>
        /// The parameter names below are matched exactly, with case, by the switch statements in
        /// the checker methods; a name differing in any character counts as unknown there.
        /// </summary>
        public const string PARAMETER_FILE = "file";

        public const string PARAMETER_DEVICE = "device";
        public const string PARAMETER_X = "x";
        public const string PARAMETER_Y = "y";
        public const string PARAMETER_Z = "z";
        public const string PARAMETER_B = "b";
        public const string PARAMETER_Z1 = "z1";
        public const string PARAMETER_Z2 = "z2";
        public const string PARAMETER_B1 = "b1";
        public const string PARAMETER_B2 = "b2";
        /// <summary>
        /// Encoder parameter names; none of the checker switch lists include them, so a checker
        /// sees them as unknown.
        /// </summary>
        public const string PARAMETER_X_ENCODER = "xe";
        public const string PARAMETER_B1_ENCODER = "b1e";
        public const string PARAMETER_B2_ENCODER = "b2e";
        /// <summary>
        /// Of these, parsingMove accepts all but b_r, while parsingSet, parsingGet and
        /// responseReturn accept only x_r and y_r.
        /// </summary>
        public const string PARAMETER_X_R = "x_r";
        public const string PARAMETER_Y_R = "y_r";
        public const string PARAMETER_Z_R = "z_r";
        public const string PARAMETER_Z1_R = "z1_r";
        public const string PARAMETER_Z2_R = "z2_r";
        public const string PARAMETER_B_R = "b_r";
        public const string PARAMETER_B1_R = "b1_r";
        public const string PARAMETER_B2_R = "b2_r";
        /// <summary>
        /// cap and wiper are accepted by every checker except parsingPrint.
        /// </summary>
        public const string PARAMETER_CAP = "cap";
        public const string PARAMETER_WIPER = "wiper";
        public const string PARAMETER_OUTPUT = "output";
        public const string PARAMETER_SENSOR = "sensor";

        //Sensor comminication
        public const string PARAMETER_SENSOR_X = "sensor_x";
        /// <summary>
        /// Like sensor_x above, these are absent from every checker list.
        /// </summary>
        public const string PARAMETER_SENSOR_B1 = "sensor_b1";
        public const string PARAMETER_SENSOR_B2 = "sensor_b2";
        public const string PARAMETER_SENSOR_CAP = "sensor_cap";
        public const string PARAMETER_SENSOR_WIPER = "sensor_wiper";

        /// <summary>
        /// Accepted by parsingSet, parsingGet and responseReturn but not by parsingMove or
        /// parsingStop.
        /// </summary>
        public const string PARAMETER_EX = "ex";
        public const string PARAMETER_EY = "ey";
        public const string PARAMETER_EZ = "ez";
        public const string PARAMETER_EB = "eb";
        public const string PARAMETER_EZ1 = "ez1";
        public const string PARAMETER_EZ2 = "ez2";
        public const string PARAMETER_EB1 = "eb1";
        public const string PARAMETER_EB2 = "eb2";

        /// <summary>
        /// Checkers accept only part of this block: b_acc, b_dec, b_vel, b1_start and b2_start
        /// appear in none of their lists, so they make a checker return true.
        /// </summary>
        public const string PARAMETER_X_START = "x_start";
        public const string PARAMETER_X_END = "x_end";
        public const string PARAMETER_X_ACC = "x_acc";
        public const string PARAMETER_Y_ACC = "y_acc";
        public const string PARAMETER_B_ACC = "b_acc";
        public const string PARAMETER_Z_ACC = "z_acc";
        public const string PARAMETER_Z1_ACC = "z1_acc";
        public const string PARAMETER_Z2_ACC = "z2_acc";
        public const string PARAMETER_B1_START = "b1_start";
        public const string PARAMETER_B1_ACC = "b1_acc";
        public const string PARAMETER_B2_ACC = "b2_acc";
        public const string PARAMETER_X_DEC = "x_dec";
        public const string PARAMETER_Y_DEC = "y_dec";
        public const string PARAMETER_B_DEC = "b_dec";
        public const string PARAMETER_Z_DEC = "z_dec";
        public const string PARAMETER_B2_START = "b2_start";
        public const string PARAMETER_B1_DEC = "b1_dec";
        public const string PARAMETER_B2_DEC = "b2_dec";
        public const string PARAMETER_X_VEL = "x_vel";
        public const string PARAMETER_Y_VEL = "y_vel";
        public const string PARAMETER_B_VEL = "b_vel";
        public const string PARAMETER_Z_VEL = "z_vel";
        /// <summary>
        /// The _pw names sit among the motion limits and are accepted by the same three checkers.
        /// </summary>
        public const string PARAMETER_Z1_PW = "z1_pw";
        public const string PARAMETER_Z2_PW = "z2_pw";
        public const string PARAMETER_B1_VEL = "b1_vel";
        public const string PARAMETER_B2_VEL = "b2_vel";
        public const string PARAMETER_CAP_PW = "cap_pw";
        public const string PARAMETER_WIPER_PW = "wiper_pw";
        //For PUMP REQUESTED
        public const string PARAMETER_CIR_PUMP_W1 = "cir_pump_w1";
        /// <summary>
        /// Four numbered families with _time, _pw and _int variants; parsingSet, parsingGet and
        /// responseReturn list all sixteen.
        /// </summary>
        public const string PARAMETER_CIR_PUMP_W2 = "cir_pump_w2";
        public const string PARAMETER_CIR_PUMP_W3 = "cir_pump_w3";
        public const string PARAMETER_CIR_PUMP_W4 = "cir_pump_w4";
        public const string PARAMETER_CIR_PUMP_W1_TIME = "cir_pump_w1_time";
        public const string PARAMETER_CIR_PUMP_W2_TIME = "cir_pump_w2_time";
        public const string PARAMETER_CIR_PUMP_W3_TIME = "cir_pump_w3_time";
        public const string PARAMETER_CIR_PUMP_W4_TIME = "cir_pump_w4_time";
        public const string PARAMETER_CIR_PUMP_W1_PW = "cir_pump_w1_pw";
        public const string PARAMETER_CIR_PUMP_W2_PW = "cir_pump_w2_pw";
        public const string PARAMETER_CIR_PUMP_W3_PW = "cir_pump_w3_pw";
        public const string PARAMETER_CIR_PUMP_W4_PW = "cir_pump_w4_pw";
        public const string PARAMETER_CIR_PUMP_W1_INT = "cir_pump_w1_int";
        public const string PARAMETER_CIR_PUMP_W2_INT = "cir_pump_w2_int";
        public const string PARAMETER_CIR_PUMP_W3_INT = "cir_pump_w3_int";
        public const string PARAMETER_CIR_PUMP_W4_INT = "cir_pump_w4_int";
        /// <summary>
        /// Suction pump names with _time and _pw variants, accepted by the same three checkers as
        /// the circulation pump family above.
        /// </summary>
        public const string PARAMETER_SUC_PUMP_1 = "suc_pump_1";
        public const string PARAMETER_SUC_PUMP_2 = "suc_pump_2";
        public const string PARAMETER_SUC_PUMP_3 = "suc_pump_3";
        public const string PARAMETER_SUC_PUMP_4 = "suc_pump_4";
        public const string PARAMETER_SUC_PUMP_1_TIME = "suc_pump_1_time";
        public const string PARAMETER_SUC_PUMP_2_TIME = "suc_pump_2_time";
        public const string PARAMETER_SUC_PUMP_3_TIME = "suc_pump_3_time";
        public const string PARAMETER_SUC_PUMP_4_TIME = "suc_pump_4_time";
        public const string PARAMETER_SUC_PUMP_1_PW = "suc_pump_1_pw";
        public const string PARAMETER_SUC_PUMP_2_PW = "suc_pump_2_pw";
        public const string PARAMETER_SUC_PUMP_3_PW = "suc_pump_3_pw";
        public const string PARAMETER_SUC_PUMP_4_PW = "suc_pump_4_pw";
        /// <summary>
        /// spit_time, buzzer_time and buzzer are accepted by parsingSet, parsingGet and
        /// responseReturn.
        /// </summary>
        public const string PARAMETER_SPIT_TIME = "spit_time";
        public const string PARAMETER_BUZZER_TIME = "buzzer_time";
        public const string PARAMETER_BUZZER = "buzzer";

        /// <summary>
        /// Same text as CMD_PRINT; a switch containing both constants would not compile because C#
        /// rejects two case labels with equal values.
        /// </summary>
        public const string PARAMETER_PRINT = "print";
        public const string PARAMETER_LAYER = "layer";
        public const string PARAMETER_COPY = "copy";
        /// <summary>
        /// print_mode is checked by set, get and return; table_mode, layer_mode and job_num are in
        /// none of the lists.
        /// </summary>
        public const string PARAMETER_PRINT_MODE = "print_mode";
        public const string PARAMETER_TABLE_MODE = "table_mode";
        public const string PARAMETER_LAYER_MODE = "layer_mode";
        public const string PARAMETER_JOB_NUM = "job_num";

        /* UV */
        public const string PARAMETER_VERSION = "version";
        /// <summary>
        /// Only version from this block is accepted by the checkers; the valve and pump names are
        /// not.
        /// </summary>
        public const string PARAMETER_SERIAL = "serial";
        public const string PARAMETER_SUB_VALVE = "sub_valve";
        /// <summary>
        /// The seven suffix letters repeat across the sub valve, main valve, main pump and purge
        /// valve names, and the same letters name the bit masks further down.
        /// </summary>
        public const string PARAMETER_SUB_VALVE_O = "sub_valve_o";
        public const string PARAMETER_SUB_VALVE_G = "sub_valve_g";
        public const string PARAMETER_SUB_VALVE_K = "sub_valve_k";
        public const string PARAMETER_SUB_VALVE_C = "sub_valve_c";
        public const string PARAMETER_SUB_VALVE_M = "sub_valve_m";
        public const string PARAMETER_SUB_VALVE_Y = "sub_valve_y";
        public const string PARAMETER_SUB_VALVE_W = "sub_valve_w";
        public const string PARAMETER_MAIN_VALVE = "main_valve";
        public const string PARAMETER_MAIN_VALVE_O = "main_valve_o";
        public const string PARAMETER_MAIN_VALVE_G = "main_valve_g";
        public const string PARAMETER_MAIN_VALVE_K = "main_valve_k";
        public const string PARAMETER_MAIN_VALVE_C = "main_valve_c";
        public const string PARAMETER_MAIN_VALVE_M = "main_valve_m";
        public const string PARAMETER_MAIN_VALVE_Y = "main_valve_y";
        public const string PARAMETER_MAIN_VALVE_W = "main_valve_w";
        public const string PARAMETER_MAIN_PUMP = "main_pump";
        public const string PARAMETER_MAIN_PUMP_O = "main_pump_o";
        public const string PARAMETER_MAIN_PUMP_G = "main_pump_g";
        public const string PARAMETER_MAIN_PUMP_K = "main_pump_k";
        public const string PARAMETER_MAIN_PUMP_C = "main_pump_c";
        public const string PARAMETER_MAIN_PUMP_M = "main_pump_m";
        public const string PARAMETER_MAIN_PUMP_Y = "main_pump_y";
        public const string PARAMETER_MAIN_PUMP_W = "main_pump_w";
        public const string PARAMETER_PURGE_VALVE_O = "purge_valve_o";
        public const string PARAMETER_PURGE_VALVE_G = "purge_valve_g";
        public const string PARAMETER_PURGE_VALVE_K = "purge_valve_k";
        public const string PARAMETER_PURGE_VALVE_C = "purge_valve_c";
        public const string PARAMETER_PURGE_VALVE_M = "purge_valve_m";
        public const string PARAMETER_PURGE_VALVE_Y = "purge_valve_y";
        public const string PARAMETER_PURGE_VALVE_W = "purge_valve_w";
        /// <summary>
        /// Names from here to the ink level block are plain protocol strings with no parsing logic
        /// attached in this class.
        /// </summary>
        public const string PARAMETER_ISB_IO = "isb_io";
        public const string PARAMETER_ISB_MODE = "isb_mode";
        public const string PARAMETER_MAIN_INK_PUMP = "main_ink_pump";
        public const string PARAMETER_PURGE_VALVE = "purge_valve";
        public const string PARAMETER_PURGE = "purge";
        public const string PARAMETER_PURGE_TIME = "purge_time";

        /* 읽기 */
        public const string PARAMETER_SUB_INK_LEVEL = "sub_ink_level";
        /// <summary>
        /// Level names; the matching bit masks are SUB_INK_LEVEL_* and MAIN_INK_LEVEL_* below.
        /// </summary>
        public const string PARAMETER_MAIN_INK_LEVEL = "main_ink_level";
        public const string PARAMETER_VACUUM_PUMP = "vacuum_pump";
        public const string PARAMETER_PURGE_PUMP = "purge_pump";
        public const string PARAMETER_DEGASS_PUMP = "degass_pump";
        //For PUMP REQUESTED
        public const string PARAMETER_CIRCULATION_PUMP = "cir_pump";
        /// <summary>
        /// Holds the same text as PARAMETER_CIR_PUMP_TIME, and PARAMETER_CIRCULATION_PUMP holds the
        /// same text as PARAMETER_CIR_PUMP, so either name matches the same wire string.
        /// </summary>
        public const string PARAMETER_CIRCULATION_PUMP_TIME = "cir_pump_time";
        public const string PARAMETER_EMERGENCY = "emg";
        public const string PARAMETER_SUCTION = "suction";
        public const string PARAMETER_VACUUM_GAGE = "vacuum_gage";
        public const string PARAMETER_PURGE_GAGE = "purge_gage";

        /// <summary>
        /// IO and encoder names for boards; none of them appear in the checker lists.
        /// </summary>
        public const string PARAMETER_MCB_AC_IO = "mcb_ac_io";
        public const string PARAMETER_MCB_DC_IO = "mcb_dc_io";
        public const string PARAMETER_PMB_ENCODER = "pmb_encoder";
        public const string PARAMETER_STIRRER = "stirrer";
        public const string PARAMETER_STIRRER_INT = "stirrer_int";
        public const string PARAMETER_STIRRER_TIME = "stirrer_time";
        //For PUMP REQUESTED
        public const string PARAMETER_CIR_PUMP = "cir_pump";
        /// <summary>
        /// Duplicates of the circulation pump strings declared above; both names compile to equal
        /// constants.
        /// </summary>
        public const string PARAMETER_CIR_PUMP_INT = "cir_pump_int";
        public const string PARAMETER_CIR_PUMP_TIME = "cir_pump_time";
        public const string PARAMETER_WASTE_TANK_LEVEL = "waste_tank_level";

        /// <summary>
        /// pass_num is accepted only by parsingSet among the checkers.
        /// </summary>
        public const string PARAMETER_PASS_NUM = "pass_num";
        /// <summary>
        /// parsingPrint accepts start, stop, pause and restart from this group; resume, mem and
        /// pause_done make it return true.
        /// </summary>
        public const string PARAMETER_START = "start";
        public const string PARAMETER_STOP = "stop";
        public const string PARAMETER_PAUSE = "pause";
        public const string PARAMETER_RESTART = "restart";
        public const string PARAMETER_RESUME = "resume";
        public const string PARAMETER_MEM = "mem";
        public const string PARAMETER_PAUSE_DONE = "pause_done";
        /// <summary>
        /// CMD_JOB and CMD_STATUS_PRINTING are command words declared among the print parameters.
        /// </summary>
        public const string CMD_JOB = "job";
        public const string CMD_STATUS_PRINTING = "printing";

        /// <summary>
        /// Image geometry parameter names; no checker lists them.
        /// </summary>
        public const string PARAMETER_X_ROW_DISTANCE = "xrowdis";
        public const string PARAMETER_X_DOT_NUM = "xdotnum";
        public const string PARAMETER_Y_DOT_NUM = "ydotnum";
        public const string PARAMETER_FORWARD_POS = "fspos";
        public const string PARAMETER_REVERSE_POS = "rspos";
        public const string PARAMETER_X_RESOLUTION = "xdpi";
        public const string PARAMETER_HEAD = "head";
        public const string PARAMETER_ROW_NUM = "row_num";
        public const string PARAMETER_OFFSET = "offset";
        public const string PARAMETER_BI_OFFSET = "bi_offset";
        /// <summary>
        /// Four numbered spit zone names, not listed by any checker.
        /// </summary>
        public const string PARAMETER_SPITZONE_1 = "spit_zone_1";
        public const string PARAMETER_SPITZONE_2 = "spit_zone_2";
        public const string PARAMETER_SPITZONE_3 = "spit_zone_3";
        public const string PARAMETER_SPITZONE_4 = "spit_zone_4";
        public const string PARAMETER_STATUS = "status";
        /// <summary>
        /// auto is also one of the values the checkers treat as a word rather than a number when
        /// logging.
        /// </summary>
        public const string PARAMETER_AUTO = "auto";
        public const string PARAMETER_MANUAL = "manual";

        /// <summary>
        /// Per-axis servo names plus an all_servo form; the homechecked and home offset groups
        /// below follow the same per-axis pattern.
        /// </summary>
        public const string PARAMETER_X_SERVO = "x_servo";
        public const string PARAMETER_Y_SERVO = "y_servo";
        public const string PARAMETER_B_SERVO = "b_servo";
        public const string PARAMETER_B1_SERVO = "b1_servo";
        public const string PARAMETER_B2_SERVO = "b2_servo";
        public const string PARAMETER_ALL_SERVO = "all_servo";

        public const string PARAMETER_X_HOMECHECKED = "x_homechecked";
        public const string PARAMETER_Y_HOMECHECKED = "y_homechecked";
        public const string PARAMETER_B_HOMECHECKED = "b_homechecked";
        public const string PARAMETER_B1_HOMECHECKED = "b1_homechecked";
        public const string PARAMETER_B2_HOMECHECKED = "b2_homechecked";
        public const string PARAMETER_ALL_HOMECHECKED = "all_homechecked";
        /// <summary>
        /// The Y1 and Y2 constants carry the b1 and b2 text, so code must use these constant names
        /// to produce b1_h_offset and b2_h_offset.
        /// </summary>
        public const string PARAMETER_X_HOME_OFFSET = "x_h_offset";
        public const string PARAMETER_Y_HOME_OFFSET = "y_h_offset";
        public const string PARAMETER_B_HOME_OFFSET = "b_h_offset";
        public const string PARAMETER_Y1_HOME_OFFSET = "b1_h_offset";
        public const string PARAMETER_Y2_HOME_OFFSET = "b2_h_offset";
        public const string PARAMETER_W_HOME_OFFSET = "w_h_offset";
        public const string PARAMETER_AUTOSCAN = "autoscan";

        /// <summary>
        /// code, task and msg; PARAMETER_MESSAGE has the same text as CMD_MESSAGE.
        /// </summary>
        public const string PARAMETER_CODE = "code";
        public const string PARAMETER_TASK = "task";
        public const string PARAMETER_MESSAGE = "msg";

        /// <summary>
        /// Board identity fields: the wire names are name and ver, not the longer constant names.
        /// </summary>
        public const string PARAMETER_BOARD_NAME = "name";
        public const string PARAMETER_BOARD_VERSION = "ver";
        public const string PARAMETER_SYSTEM = "system";
        public const string PARAMETER_USB_30 = "usb30";

        //USB RESET ERROR
        public const string VALUE_USB_RESET = "reset";
        /// <summary>
        /// Values rather than parameter names, as the VALUE_ prefix and the on/off values below
        /// show.
        /// </summary>
        public const string VALUE_TRANS_ERROR = "trans_err";

        /// <summary>
        /// Waveform parameter names; the waveform commands that carry them are CMD_WAVEFORM_SET and
        /// CMD_WAVEFORM_APPLY.
        /// </summary>
        public const string PARAMETER_WAVEFORM_HEAD = "whead";
        public const string PARAMETER_WAVEFORM_ROW = "wrow";
        public const string PARAMETER_WAVEFORM_REST_VOLT = "wrestvolt";
        public const string PARAMETER_WAVEFORM_DROPT = "wdropt";
        public const string PARAMETER_WAVEFORM_SECTION = "wsection";
        public const string PARAMETER_WAVEFORM_TIME = "wtime";
        public const string PARAMETER_WAVEFORM_VOLT = "wvolt";
        public const string PARAMETER_WAVEFORM_CAL = "wcal";
        public const string PARAMETER_WAVEFORM_ROW_COPY = "wcopy_row";
        public const string PARAMETER_WAVEFORM_HEAD_COPY = "wcopy_head";
        public const string PARAMETER_WAVEFORM_CAL_VOLT = "wcalvolt";

        /// <summary>
        /// Spit parameters, none of which any checker accepts except spit_time above.
        /// </summary>
        public const string PARAMETER_SPIT = "spit";
        public const string PARAMETER_SPIT_HEAD = "spit_head";
        public const string PARAMETER_SPIT_ROW = "spit_row";
        public const string PARAMETER_SPIT_FREQUENCY = "spit_freq";
        public const string PARAMETER_SPIT_COUNT = "spit_cnt";
        public const string PARAMETER_PRE_SPIT_TIME = "pre_spit_time";
        public const string PARAMETER_HOME_SPIT = "home_spit";

        /// <summary>
        /// amp names with head and row variants, following the same head/row pattern as the spit
        /// and waveform groups.
        /// </summary>
        public const string PARAMETER_AMP = "amp";
        public const string PARAMETER_AMP_HEAD = "amp_head";
        public const string PARAMETER_AMP_ROW = "amp_row";

        /// <summary>
        /// topsensor, left and top appear in no checker list.
        /// </summary>
        public const string PARAMETER_TOP_SENSOR = "topsensor";
        public const string PARAMETER_LEFT = "left";
        public const string PARAMETER_TOP = "top";

        /// <summary>
        /// Print progress command words with no handling in this class.
        /// </summary>
        public const string CMD_PRINT_STATUS = "printing_status";
        public const string CMD_PRINT_DONE = "print_done";
        public const string CMD_PRINT_STOP = "print_stop";
        public const string CMD_PRINT_FAIL = "print_fail";
        public const string CMD_ELAPSED_TIME = "elapsed_time";

        /// <summary>
        /// home and end are two of the values the checkers log as words; the jog forms are not
        /// among them.
        /// </summary>
        public const string CMD_HOME = "home";
        public const string CMD_END = "end";
        public const string CMD_JOG_HOME = "joghome";
        public const string CMD_JOG_END = "jogend";
        public const string CMD_JOG_STOP = "jogstop";

        public const string CMD_TIME = "time";

        /// <summary>
        /// Cleaning command and its row and suction parameter names.
        /// </summary>
        public const string CMD_CLEAN = "clean";
        public const string PARAMETER_ROW1 = "row1";
        public const string PARAMETER_ROW2 = "row2";
        public const string PARAMETER_SUCTION1 = "suction1";
        public const string PARAMETER_SUCTION2 = "suction2";
        public const string PARAMETER_SUCTION3 = "suction3";
        public const string PARAMETER_SUCTION4 = "suction4";


        /// <summary>
        /// on and off are not among the word values the checkers recognise, so a value of on is
        /// logged as Integer because it contains no dot.
        /// </summary>
        public const string VALUE_ON = "on";
        public const string VALUE_OFF = "off";
        public const string VALUE_HOMING = "homing";

        /// <summary>
        /// Servo error codes as strings; ERROR_SERVO_NONE is the only zero value, and the rest are
        /// compared as text, not as numbers.
        /// </summary>
        public const string ERROR_SERVO_NONE = "0";
        public const string ERROR_SERVO_OUTOFTIME = "100";
        public const string ERROR_SERVO_BUSY = "101";
        public const string ERROR_SERVO_DISTANCE_BELOW_ZERO = "102";
        public const string ERROR_SERVO_OUTOFVELOCITY = "103";
        public const string ERROR_SERVO_PARAMETER_VALUE_ZERO = "104";

        /// <summary>
        /// Command error codes that a board puts in the status field of its reply.
        /// </summary>
        public const string kCMD_ERROR_ERRORDATA = "1";
        /// <summary>
        /// Compare these as strings; "1" and "01" do not match.
        /// </summary>
        public const string kCMD_ERROR_NOTSUPPORTED = "2";
        public const string kCMD_ERROR_OUTOFRANGE = "3";
        public const string kCMD_ERROR_NOTSUPPORTEDCMD = "4";
        public const string kCMD_ERROR_INVALIDSTATUS = "5";

        /// <summary>
        /// Parse error codes in the same string form; this class returns bool results and never
        /// produces these codes itself.
        /// </summary>
        public const string ERROR_ETH_PARSING_UNKNOWN_DEVICE_NAME = "201";
        public const string ERROR_ETH_PARSING_UNKNOWN_COMMAND = "202";
        public const string ERROR_ETH_PARSING_UNKNOWN_PARAMETER = "203";
        public const string ERROR_ETH_PARSING_NON_DATA_PACKET = "204";

        /// <summary>
        /// Single-bit masks, one bit per name, so several can be ORed into one value and tested
        /// with &amp; against a received level word.
        /// </summary>
        public const short SUB_INK_LEVEL_OVF_C = (short)0x01;
        public const short SUB_INK_LEVEL_W = (short)0x02;
        public const short SUB_INK_LEVEL_O = (short)0x04;
        public const short SUB_INK_LEVEL_G = (short)0x08;
        public const short SUB_INK_LEVEL_K = (short)0x10;
        public const short SUB_INK_LEVEL_C = (short)0x20;
        public const short SUB_INK_LEVEL_M = (short)0x40;
        public const short SUB_INK_LEVEL_Y = (short)0x80;

        /// <summary>
        /// Same bit layout as the sub ink masks, with bit 0x01 named NC here instead of an overflow
        /// flag.
        /// </summary>
        public const short PURGE_VALVE_NC = (short)0x01;
        public const short PURGE_VALVE_W = (short)0x02;
        public const short PURGE_VALVE_O = (short)0x04;
        public const short PURGE_VALVE_G = (short)0x08;
        public const short PURGE_VALVE_K = (short)0x10;
        public const short PURGE_VALVE_C = (short)0x20;
        public const short PURGE_VALVE_M = (short)0x40;
        public const short PURGE_VALVE_Y = (short)0x80;

        /// <summary>
        /// Nine masks, so the waste flag at 0x100 needs more than 8 bits; that is why these
        /// constants are short rather than byte.
        /// </summary>
        public const short MAIN_INK_LEVEL_OVF_W = (short)0x01;
        public const short MAIN_INK_LEVEL_W = (short)0x02;
        public const short MAIN_INK_LEVEL_O = (short)0x04;
        public const short MAIN_INK_LEVEL_G = (short)0x08;
        public const short MAIN_INK_LEVEL_K = (short)0x10;
        public const short MAIN_INK_LEVEL_C = (short)0x20;
        public const short MAIN_INK_LEVEL_M = (short)0x40;
        public const short MAIN_INK_LEVEL_Y = (short)0x80;
        public const short MAIN_INK_LEVEL_WASTE = (short)0x100;

        /// <summary>
        /// Eight single-bit masks in the same colour order as the purge valve group.
        /// </summary>
        public const short MAIN_SOL_VALVE_NC = (short)0x01;
        public const short MAIN_SOL_VALVE_W = (short)0x02;
        public const short MAIN_SOL_VALVE_O = (short)0x04;
        public const short MAIN_SOL_VALVE_G = (short)0x08;
        public const short MAIN_SOL_VALVE_K = (short)0x10;
        public const short MAIN_SOL_VALVE_C = (short)0x20;
        public const short MAIN_SOL_VALVE_M = (short)0x40;
        public const short MAIN_SOL_VALVE_Y = (short)0x80;

        /// <summary>
        /// Same eight-bit layout as the main solenoid valve masks.
        /// </summary>
        public const short MAIN_INK_PUMP_NC = (short)0x01;
        public const short MAIN_INK_PUMP_W = (short)0x02;
        public const short MAIN_INK_PUMP_O = (short)0x04;
        public const short MAIN_INK_PUMP_G = (short)0x08;
        public const short MAIN_INK_PUMP_K = (short)0x10;
        public const short MAIN_INK_PUMP_C = (short)0x20;
        public const short MAIN_INK_PUMP_M = (short)0x40;
        public const short MAIN_INK_PUMP_Y = (short)0x80;


        /// <summary>
        /// Three groups of eight masks reuse the same bit values 0x01 to 0x80, so a mask from one
        /// group cannot be told apart from another group's mask once values are merged; each group
        /// has to be tested against its own value.
        /// </summary>
        public const short SENSOR_FRONT_WIPER = (short)0x0001;
        public const short SENSOR_HOME_WIPER = (short)0x0002;
        public const short SENSOR_DOWN_CAP = (short)0x0004;
        public const short SENSOR_UP_CAP = (short)0x0008;
        public const short SENSOR_END_LIMIT_X = (short)0x0010;
        public const short SENSOR_HOME_X = (short)0x0020;
        public const short SENSOR_HOME_LIMIT_X = (short)0x0040;
        public const short SENSOR_SERVO_ALM_X = (short)0x0080;
        /// <summary>
        /// The Y1/Z1 group starts over at bit 0x0001, matching the wiper/cap/X group bit for bit.
        /// </summary>
        public const short SENSOR_LASER_Y1 = (short)0x0001;
        public const short SENSOR_DOWN_Z1 = (short)0x0002;
        public const short SENSOR_UP_Z1 = (short)0x0004;
        public const short SENSOR_STANDBY_Y1 = (short)0x0008;
        public const short SENSOR_END_LIMIT_Y1 = (short)0x0010;
        public const short SENSOR_HOME_Y1 = (short)0x0020;
        public const short SENSOR_HOME_LIMIT_Y1 = (short)0x0040;
        public const short SENSOR_SERVO_ALM_Y1 = (short)0x0080;
        /// <summary>
        /// The Y2/Z2 group repeats the Y1/Z1 layout exactly, one bit per position.
        /// </summary>
        public const short SENSOR_LASER_Y2 = (short)0x0001;
        public const short SENSOR_DOWN_Z2 = (short)0x0002;
        public const short SENSOR_UP_Z2 = (short)0x0004;
        public const short SENSOR_STANDBY_Y2 = (short)0x0008;
        public const short SENSOR_END_LIMIT_Y2 = (short)0x0010;
        public const short SENSOR_HOME_Y2 = (short)0x0020;
        public const short SENSOR_HOME_LIMIT_Y2 = (short)0x0040;
        public const short SENSOR_SERVO_ALM_Y2 = (short)0x0080;

        /// <summary>
        /// Connection status words; nothing in this class reads them.
        /// </summary>
        public const string STATUS_SEND = "send";
        public const string STATUS_RECEIVE = "receive";
        public const string STATUS_CONNECT = "connect";
        public const string STATUS_DISCONNECT = "disconnect";


        /// <summary>
        /// Remaining tokens of the last strtok split; each strtok call removes the first element,
        /// and a call with a non-null string replaces the whole array.
        /// </summary>
        private string[] m_strtokArray;

        /// <summary>
        /// Header fields from the most recent parse; a parse that stops early or has fewer than
        /// seven fields leaves the later fields with their previous values.
        /// </summary>
        private string m_strRxDeviceName;
        private string m_strRxDeviceNum;
        private string m_strRxDeviceCMD;
        private string m_strRxSenderName;
        private string m_strRxSenderNum;
        private string m_strRxReceiverName;
        private string m_strRxReceiverNum;

        /// <summary>
        /// Data items from the most recent parse; parsingCommand allocates a new array on every
        /// call and shrinks it to the number of items actually read.
        /// </summary>
        private string[] m_dataArray;

        /// <summary>
        /// Returns true when the line has a second '#' piece, the first header field names the
        /// accepted device and the header has at most seven fields. For
        /// "#Wasabi,0,Console,0,Server,0,set#x=10,y=2.5" it stores Wasabi, 0, Console, 0, Server, 0
        /// and set, and the data array becomes ["x=10", "y=2.5"]. The data items themselves are not
        /// validated here.
        /// </summary>
        public bool parsingCommand(string strMessage)
        {
            // Starts true so a line that passes all checks, including one with no data items,
            // returns true.
            bool bResult = true;
            int nTokenCount = 0;
            int nDataAddress = 0;

            // Capacity 32 is the upper limit on stored data items; on a false return before the
            // resize the caller sees this array of 32 nulls.
            m_dataArray = new string[32];

            // Splits the whole line on '#'; the remaining pieces stay in m_strtokArray for the
            // strtok(null, '#') calls that follow.
            string strHeader = strtok(strMessage, '#');                    //#0,Console,[0],Server,[0], set_device,pWeaver=PMB.0
            if (strHeader.Length == 0)
            {
                // A leading '#' is the line's prefix character, so the header is the next piece.
                strHeader = "#" + strtok(null, '#');
            }
            // The data piece must be taken now because the next strtok call, on the header,
            // replaces the token array; any '#' pieces after this one are dropped. For "#H#D#E",
            // strData is "D" and "E" is lost.
            string strData = strtok(null, '#');

            // When the line holds no '#' (besides a leading one), the header piece is the whole
            // line, so equality with the input is the "no separator" test.
            if (strHeader.CompareTo(strMessage) == 0)
            {
                // Example: "#Wasabi,0,A,0,B,0,cmd" has no second '#', so strData is null, the
                // rebuilt header equals the input, and the parse fails before any header field is
                // stored.
                bResult = false;
            }
            else
            {
                // The header text is the first '#' piece, or the second one after a leading '#'; it
                // starts with the prefix character and then the device name.
                string strToken = strtok(strHeader, ',');

                // Walks the header fields in order; strtok returns null once the split is used up,
                // which ends the loop.
                while (strToken != null)
                {
                    switch (nTokenCount)
                    {
                        // Field positions: 0 device name with its prefix character, 1 device
                        // number, 2 sender name, 3 sender number, 4 receiver name, 5 receiver
                        // number, 6 command.
                        case 0:
                            // Substring(1) drops the first character whatever it is, so a line
                            // without the leading '#' loses the first letter of the device name
                            // and fails the name check. An empty first field, as in a header
                            // starting with ',', makes Substring(1) throw
                            // ArgumentOutOfRangeException.
                            m_strRxDeviceName = strToken.Substring(1);
                            // Only this case can turn bResult false before the default case, and
                            // the check after the switch returns at once.
                            bResult = CheckDeviceName(m_strRxDeviceName);
                            break;
                        case 1:
                            m_strRxDeviceNum = strToken;
                            break;
                        case 2:
                            m_strRxSenderName = strToken;
                            break;
                        case 3:
                            m_strRxSenderNum = strToken;
                            break;
                        case 4:
                            m_strRxReceiverName = strToken;
                            break;
                        case 5:
                            m_strRxReceiverNum = strToken;
                            break;
                        case 6:
                            m_strRxDeviceCMD = strToken;
                            break;
                        // An eighth header field makes the line invalid, even when the first seven
                        // were accepted.
                        default:
                            bResult = false;
                            break;
                    }

                    // The early return skips the data loop and the resize, so m_dataArray stays 32
                    // nulls and the header fields not yet reached keep their earlier values.
                    if (!bResult)
                    {
                        return bResult;
                    }

                    // Continues the header split; the '#' split was already replaced by the strtok
                    // call on strHeader.
                    strToken = strtok(null, ',');
                    nTokenCount++;
                }

                // When strData is null, strtok continues with the header split, which the loop
                // above has used up, so it returns null and no data items are stored.
                strToken = strtok(strData, ',');

                while (strToken != null)
                {
                    // Items are stored as raw name=value text; splitting them on '=' is left to
                    // the checker methods.
                    m_dataArray[nDataAddress] = strToken;
                    strToken = strtok(null, ',');
                    nTokenCount++;
                    nDataAddress++;

                    // Stops once all 32 slots are filled; with 40 items, the first 32 are kept and
                    // the rest are ignored without any error.
                    if (nDataAddress >= m_dataArray.Count())
                    {
                        break;
                    }
                }

                // Shrinks the array to the items read, so Length equals the item count: two items
                // give length 2, and empty data after the second '#' gives one empty string.
                Array.Resize(ref m_dataArray, nDataAddress);
            }

            // Reached with true on every path that stores data, because a false bResult inside the
            // header loop returns earlier.
            return bResult;
        }

        /// <summary>
        /// Returns the field itself, so changes a caller makes to the array are seen by later calls
        /// to this getter until the next parse replaces the reference.
        /// </summary>
        public string[] getDataArray()
        {
            return m_dataArray;
        }


        /// <summary>
        /// The getters return whatever the most recent parse stored, even when that parse returned
        /// false, and null before any parse has set the field.
        /// </summary>
        public string getDeviceName()
        {
            return m_strRxDeviceName;
        }

        public string getDeviceNum()
        {
            return m_strRxDeviceNum;
        }

        public string getDeviceCMD()
        {
            return m_strRxDeviceCMD;
        }

        public string getSenderName()
        {
            return m_strRxSenderName;
        }

        public string getSenderNum()
        {
            return m_strRxSenderNum;
        }

        public string getReceiverName()
        {
            return m_strRxReceiverName;
        }

        public string getReceiverNum()
        {
            return m_strRxReceiverNum;
        }




        /// <summary>
        /// Returns true when any item's name is not an accepted move parameter, and false when all
        /// names are accepted or the array is empty; true here means an unknown name, the reverse
        /// of parsingCommand's meaning.
        /// </summary>
        private bool parsingMove(string[] dataArray)
        {
            bool bResult = false;

            if (dataArray.Count() > 0)
            {
                for (int i = 0; i < dataArray.Length; i++)
                {
                    // Each item is expected as name=value; strValue is the text after the first
                    // '=' and before any second one, so "x=1=2" gives "1".
                    string strParameter = strtok(dataArray[i], '=');
                    string strValue = strtok(null, '=');
                    // Starts a new split, so strValueParse is the part of the value before the
                    // first '.'. An item without '=' leaves strValue null, and the CompareTo call
                    // on it below throws NullReferenceException.
                    string strValueParse = strtok(strValue, '.');

                    System.Console.WriteLine("strParameter = " + strParameter + ", strValue = " + strValue + ", strValueParse = " + strValueParse);


                    // Logging only: the result does not depend on it. Word values home, end, down,
                    // auto and stop print "string"; otherwise a value with no '.' equals its first
                    // dot piece, so "x=12" prints Integer and "x=12.5" (piece "12") prints Float.
                    if (strValue.CompareTo(CMD_HOME) == 0 || strValue.CompareTo(CMD_END) == 0 || strValue.CompareTo("down") == 0 || strValue.CompareTo(PARAMETER_AUTO) == 0 || strValue.CompareTo("stop") == 0)
                    {
                        System.Console.WriteLine("string");
                    }
                    else if (strValueParse.CompareTo(strValue) == 0)
                    {
                        System.Console.WriteLine("Integer");
                    }
                    else
                    {
                        System.Console.WriteLine("Float");
                    }

                    // One unknown name is enough to make the result true; the loop still visits
                    // and logs every remaining item.
                    switch (strParameter)
                    {
                        case PARAMETER_X:
                        case PARAMETER_Y:
                        case PARAMETER_Z:
                        case PARAMETER_B:
                        case PARAMETER_Z1:
                        case PARAMETER_Z2:
                        case PARAMETER_B1:
                        case PARAMETER_B2:
                        case PARAMETER_X_R:
                        case PARAMETER_Y_R:
                        case PARAMETER_Z_R:
                        case PARAMETER_Z1_R:
                        case PARAMETER_Z2_R:
                        case PARAMETER_B1_R:
                        case PARAMETER_B2_R:
                        case PARAMETER_CAP:
                        case PARAMETER_WIPER:
                            break;
                        default:
                            bResult = true;
                            break;
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Same checks as parsingMove with a shorter list: the _r names are not accepted here.
        /// </summary>
        private bool parsingStop(string[] dataArray)
        {
            bool bResult = false;

            if (dataArray.Count() > 0)
            {
                for (int i = 0; i < dataArray.Length; i++)
                {
                    string strParameter = strtok(dataArray[i], '=');
                    string strValue = strtok(null, '=');
                    string strValueParse = strtok(strValue, '.');

                    System.Console.WriteLine("strParameter = " + strParameter + ", strValue = " + strValue + ", strValueParse = " + strValueParse);


                    if (strValue.CompareTo(CMD_HOME) == 0 || strValue.CompareTo(CMD_END) == 0 || strValue.CompareTo("down") == 0 || strValue.CompareTo(PARAMETER_AUTO) == 0 || strValue.CompareTo("stop") == 0)
                    {
                        System.Console.WriteLine("string");
                    }
                    else if (strValueParse.CompareTo(strValue) == 0)
                    {
                        System.Console.WriteLine("Integer");
                    }
                    else
                    {
                        System.Console.WriteLine("Float");
                    }

                    switch (strParameter)
                    {
                        case PARAMETER_X:
                        case PARAMETER_Y:
                        case PARAMETER_Z:
                        case PARAMETER_B:
                        case PARAMETER_Z1:
                        case PARAMETER_Z2:
                        case PARAMETER_B1:
                        case PARAMETER_B2:
                        case PARAMETER_CAP:
                        case PARAMETER_WIPER:
                            break;
                        default:
                            bResult = true;
                            break;
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Same item handling as parsingMove with the widest accepted list, including output, the
        /// e-prefixed names, the pump families, pass_num and version.
        /// </summary>
        private bool parsingSet(string[] dataArray)
        {
            bool bResult = false;

            if (dataArray.Count() > 0)
            {
                for (int i = 0; i < dataArray.Length; i++)
                {
                    string strParameter = strtok(dataArray[i], '=');
                    string strValue = strtok(null, '=');
                    string strValueParse = strtok(strValue, '.');

                    System.Console.WriteLine("strParameter = " + strParameter + ", strValue = " + strValue + ", strValueParse = " + strValueParse);


                    if (strValue.CompareTo(CMD_HOME) == 0 || strValue.CompareTo(CMD_END) == 0 || strValue.CompareTo("down") == 0 || strValue.CompareTo(PARAMETER_AUTO) == 0 || strValue.CompareTo("stop") == 0)
                    {
                        System.Console.WriteLine("string");
                    }
                    else if (strValueParse.CompareTo(strValue) == 0)
                    {
                        System.Console.WriteLine("Integer");
                    }
                    else
                    {
                        System.Console.WriteLine("Float");
                    }
                    // Only the parameter name decides the result; the value is not checked against
                    // its name, so "x=abc" passes as long as x is listed.
                    switch (strParameter)
                    {
                        case PARAMETER_OUTPUT:
                        case PARAMETER_EX:
                        case PARAMETER_EY:
                        case PARAMETER_EZ:
                        case PARAMETER_EB:
                        case PARAMETER_EZ1:
                        case PARAMETER_EZ2:
                        case PARAMETER_EB1:
                        case PARAMETER_EB2:
                        case PARAMETER_X:
                        case PARAMETER_Y:
                        case PARAMETER_Z:
                        case PARAMETER_B:
                        case PARAMETER_Z1:
                        case PARAMETER_Z2:
                        case PARAMETER_B1:
                        case PARAMETER_B2:
                        case PARAMETER_X_R:
                        case PARAMETER_Y_R:
                        case PARAMETER_X_START:
                        case PARAMETER_X_END:
                        case PARAMETER_X_ACC:
                        case PARAMETER_Y_ACC:
                        case PARAMETER_Z_ACC:
                        case PARAMETER_Z1_ACC:
                        case PARAMETER_Z2_ACC:
                        case PARAMETER_B1_ACC:
                        case PARAMETER_B2_ACC:
                        case PARAMETER_X_DEC:
                        case PARAMETER_Y_DEC:
                        case PARAMETER_Z_DEC:
                        case PARAMETER_B1_DEC:
                        case PARAMETER_B2_DEC:
                        case PARAMETER_X_VEL:
                        case PARAMETER_Y_VEL:
                        case PARAMETER_Z_VEL:
                        case PARAMETER_Z1_PW:
                        case PARAMETER_Z2_PW:
                        case PARAMETER_B1_VEL:
                        case PARAMETER_B2_VEL:
                        case PARAMETER_CAP:
                        case PARAMETER_CAP_PW:
                        case PARAMETER_WIPER:
                        case PARAMETER_WIPER_PW:
                        case PARAMETER_CIR_PUMP_W1:
                        case PARAMETER_CIR_PUMP_W2:
                        case PARAMETER_CIR_PUMP_W3:
                        case PARAMETER_CIR_PUMP_W4:
                        case PARAMETER_CIR_PUMP_W1_TIME:
                        case PARAMETER_CIR_PUMP_W2_TIME:
                        case PARAMETER_CIR_PUMP_W3_TIME:
                        case PARAMETER_CIR_PUMP_W4_TIME:
                        case PARAMETER_CIR_PUMP_W1_PW:
                        case PARAMETER_CIR_PUMP_W2_PW:
                        case PARAMETER_CIR_PUMP_W3_PW:
                        case PARAMETER_CIR_PUMP_W4_PW:
                        case PARAMETER_CIR_PUMP_W1_INT:
                        case PARAMETER_CIR_PUMP_W2_INT:
                        case PARAMETER_CIR_PUMP_W3_INT:
                        case PARAMETER_CIR_PUMP_W4_INT:
                        case PARAMETER_SUC_PUMP_1:
                        case PARAMETER_SUC_PUMP_2:
                        case PARAMETER_SUC_PUMP_3:
                        case PARAMETER_SUC_PUMP_4:
                        case PARAMETER_SUC_PUMP_1_TIME:
                        case PARAMETER_SUC_PUMP_2_TIME:
                        case PARAMETER_SUC_PUMP_3_TIME:
                        case PARAMETER_SUC_PUMP_4_TIME:
                        case PARAMETER_SUC_PUMP_1_PW:
                        case PARAMETER_SUC_PUMP_2_PW:
                        case PARAMETER_SUC_PUMP_3_PW:
                        case PARAMETER_SUC_PUMP_4_PW:
                        case PARAMETER_SPIT_TIME:
                        case PARAMETER_BUZZER_TIME:
                        case PARAMETER_BUZZER:
                        case PARAMETER_PRINT:
                        case PARAMETER_LAYER:
                        case PARAMETER_COPY:
                        case PARAMETER_PRINT_MODE:
                        // pass_num appears in this list only; parsingGet and responseReturn return
                        // true for it.
                        case PARAMETER_PASS_NUM:
                        case PARAMETER_VERSION:
                            break;
                        default:
                            bResult = true;
                            break;
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Same as parsingSet except that sensor replaces output and pass_num is not accepted.
        /// </summary>
        private bool parsingGet(string[] dataArray)
        {
            bool bResult = false;

            if (dataArray.Count() > 0)
            {
                for (int i = 0; i < dataArray.Length; i++)
                {
                    string strParameter = strtok(dataArray[i], '=');
                    string strValue = strtok(null, '=');
                    string strValueParse = strtok(strValue, '.');

                    System.Console.WriteLine("strParameter = " + strParameter + ", strValue = " + strValue + ", strValueParse = " + strValueParse);


                    if (strValue.CompareTo(CMD_HOME) == 0 || strValue.CompareTo(CMD_END) == 0 || strValue.CompareTo("down") == 0 || strValue.CompareTo(PARAMETER_AUTO) == 0 || strValue.CompareTo("stop") == 0)
                    {
                        System.Console.WriteLine("string");
                    }
                    else if (strValueParse.CompareTo(strValue) == 0)
                    {
                        System.Console.WriteLine("Integer");
                    }
                    else
                    {
                        System.Console.WriteLine("Float");
                    }

                    switch (strParameter)
                    {
                        // sensor is accepted here and in responseReturn but not in parsingSet,
                        // which lists output instead.
                        case PARAMETER_SENSOR:
                        case PARAMETER_EX:
                        case PARAMETER_EY:
                        case PARAMETER_EZ:
                        case PARAMETER_EB:
                        case PARAMETER_EZ1:
                        case PARAMETER_EZ2:
                        case PARAMETER_EB1:
                        case PARAMETER_EB2:
                        case PARAMETER_X:
                        case PARAMETER_Y:
                        case PARAMETER_Z:
                        case PARAMETER_B:
                        case PARAMETER_Z1:
                        case PARAMETER_Z2:
                        case PARAMETER_B1:
                        case PARAMETER_B2:
                        case PARAMETER_X_R:
                        case PARAMETER_Y_R:
                        case PARAMETER_X_START:
                        case PARAMETER_X_END:
                        case PARAMETER_X_ACC:
                        case PARAMETER_Y_ACC:
                        case PARAMETER_Z_ACC:
                        case PARAMETER_Z1_ACC:
                        case PARAMETER_Z2_ACC:
                        case PARAMETER_B1_ACC:
                        case PARAMETER_B2_ACC:
                        case PARAMETER_X_DEC:
                        case PARAMETER_Y_DEC:
                        case PARAMETER_Z_DEC:
                        case PARAMETER_B1_DEC:
                        case PARAMETER_B2_DEC:
                        case PARAMETER_X_VEL:
                        case PARAMETER_Y_VEL:
                        case PARAMETER_Z_VEL:
                        case PARAMETER_Z1_PW:
                        case PARAMETER_Z2_PW:
                        case PARAMETER_B1_VEL:
                        case PARAMETER_B2_VEL:
                        case PARAMETER_CAP:
                        case PARAMETER_CAP_PW:
                        case PARAMETER_WIPER:
                        case PARAMETER_WIPER_PW:
                        case PARAMETER_CIR_PUMP_W1:
                        case PARAMETER_CIR_PUMP_W2:
                        case PARAMETER_CIR_PUMP_W3:
                        case PARAMETER_CIR_PUMP_W4:
                        case PARAMETER_CIR_PUMP_W1_TIME:
                        case PARAMETER_CIR_PUMP_W2_TIME:
                        case PARAMETER_CIR_PUMP_W3_TIME:
                        case PARAMETER_CIR_PUMP_W4_TIME:
                        case PARAMETER_CIR_PUMP_W1_PW:
                        case PARAMETER_CIR_PUMP_W2_PW:
                        case PARAMETER_CIR_PUMP_W3_PW:
                        case PARAMETER_CIR_PUMP_W4_PW:
                        case PARAMETER_CIR_PUMP_W1_INT:
                        case PARAMETER_CIR_PUMP_W2_INT:
                        case PARAMETER_CIR_PUMP_W3_INT:
                        case PARAMETER_CIR_PUMP_W4_INT:
                        case PARAMETER_SUC_PUMP_1:
                        case PARAMETER_SUC_PUMP_2:
                        case PARAMETER_SUC_PUMP_3:
                        case PARAMETER_SUC_PUMP_4:
                        case PARAMETER_SUC_PUMP_1_TIME:
                        case PARAMETER_SUC_PUMP_2_TIME:
                        case PARAMETER_SUC_PUMP_3_TIME:
                        case PARAMETER_SUC_PUMP_4_TIME:
                        case PARAMETER_SUC_PUMP_1_PW:
                        case PARAMETER_SUC_PUMP_2_PW:
                        case PARAMETER_SUC_PUMP_3_PW:
                        case PARAMETER_SUC_PUMP_4_PW:
                        case PARAMETER_SPIT_TIME:
                        case PARAMETER_BUZZER_TIME:
                        case PARAMETER_BUZZER:
                        case PARAMETER_PRINT:
                        case PARAMETER_LAYER:
                        case PARAMETER_COPY:
                        case PARAMETER_PRINT_MODE:
                        case PARAMETER_VERSION:
                            break;
                        default:
                            bResult = true;
                            break;
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Accepts only start, stop, pause and restart as names and skips the value classification
        /// the other checkers log.
        /// </summary>
        private bool parsingPrint(string[] dataArray)
        {
            bool bResult = false;

            if (dataArray.Count() > 0)
            {
                for (int i = 0; i < dataArray.Length; i++)
                {
                    string strParameter = strtok(dataArray[i], '=');
                    string strValue = strtok(null, '=');
                    string strValueParse = strtok(strValue, '.');

                    System.Console.WriteLine("strParameter = " + strParameter + ", strValue = " + strValue + ", strValueParse = " + strValueParse);

                    // The value is split but never examined, so "start=anything" is accepted.
                    switch (strParameter)
                    {
                        case PARAMETER_START:
                        case PARAMETER_STOP:
                        case PARAMETER_PAUSE:
                        case PARAMETER_RESTART:
                            break;
                        default:
                            bResult = true;
                            break;
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Applies the same accepted list as parsingGet to the data of a returned reply, and
        /// returns true on any unknown name.
        /// </summary>
        private bool responseReturn(string[] dataArray)
        {
            bool bResult = false;

            if (dataArray.Count() > 0)
            {
                for (int i = 0; i < dataArray.Length; i++)
                {
                    string strParameter = strtok(dataArray[i], '=');
                    string strValue = strtok(null, '=');
                    string strValueParse = strtok(strValue, '.');

                    System.Console.WriteLine("strParameter = " + strParameter + ", strValue = " + strValue + ", strValueParse = " + strValueParse);


                    if (strValue.CompareTo(CMD_HOME) == 0 || strValue.CompareTo(CMD_END) == 0 || strValue.CompareTo("down") == 0 || strValue.CompareTo(PARAMETER_AUTO) == 0 || strValue.CompareTo("stop") == 0)
                    {
                        System.Console.WriteLine("string");
                    }
                    else if (strValueParse.CompareTo(strValue) == 0)
                    {
                        System.Console.WriteLine("Integer");
                    }
                    else
                    {
                        System.Console.WriteLine("Float");
                    }

                    switch (strParameter)
                    {
                        case PARAMETER_SENSOR:
                        case PARAMETER_EX:
                        case PARAMETER_EY:
                        case PARAMETER_EZ:
                        case PARAMETER_EB:
                        case PARAMETER_EZ1:
                        case PARAMETER_EZ2:
                        case PARAMETER_EB1:
                        case PARAMETER_EB2:
                        case PARAMETER_X:
                        case PARAMETER_Y:
                        case PARAMETER_Z:
                        case PARAMETER_B:
                        case PARAMETER_Z1:
                        case PARAMETER_Z2:
                        case PARAMETER_B1:
                        case PARAMETER_B2:
                        case PARAMETER_X_R:
                        case PARAMETER_Y_R:
                        case PARAMETER_X_START:
                        case PARAMETER_X_END:
                        case PARAMETER_X_ACC:
                        case PARAMETER_Y_ACC:
                        case PARAMETER_Z_ACC:
                        case PARAMETER_Z1_ACC:
                        case PARAMETER_Z2_ACC:
                        case PARAMETER_B1_ACC:
                        case PARAMETER_B2_ACC:
                        case PARAMETER_X_DEC:
                        case PARAMETER_Y_DEC:
                        case PARAMETER_Z_DEC:
                        case PARAMETER_B1_DEC:
                        case PARAMETER_B2_DEC:
                        case PARAMETER_X_VEL:
                        case PARAMETER_Y_VEL:
                        case PARAMETER_Z_VEL:
                        case PARAMETER_Z1_PW:
                        case PARAMETER_Z2_PW:
                        case PARAMETER_B1_VEL:
                        case PARAMETER_B2_VEL:
                        case PARAMETER_CAP:
                        case PARAMETER_CAP_PW:
                        case PARAMETER_WIPER:
                        case PARAMETER_WIPER_PW:
                        case PARAMETER_CIR_PUMP_W1:
                        case PARAMETER_CIR_PUMP_W2:
                        case PARAMETER_CIR_PUMP_W3:
                        case PARAMETER_CIR_PUMP_W4:
                        case PARAMETER_CIR_PUMP_W1_TIME:
                        case PARAMETER_CIR_PUMP_W2_TIME:
                        case PARAMETER_CIR_PUMP_W3_TIME:
                        case PARAMETER_CIR_PUMP_W4_TIME:
                        case PARAMETER_CIR_PUMP_W1_PW:
                        case PARAMETER_CIR_PUMP_W2_PW:
                        case PARAMETER_CIR_PUMP_W3_PW:
                        case PARAMETER_CIR_PUMP_W4_PW:
                        case PARAMETER_CIR_PUMP_W1_INT:
                        case PARAMETER_CIR_PUMP_W2_INT:
                        case PARAMETER_CIR_PUMP_W3_INT:
                        case PARAMETER_CIR_PUMP_W4_INT:
                        case PARAMETER_SUC_PUMP_1:
                        case PARAMETER_SUC_PUMP_2:
                        case PARAMETER_SUC_PUMP_3:
                        case PARAMETER_SUC_PUMP_4:
                        case PARAMETER_SUC_PUMP_1_TIME:
                        case PARAMETER_SUC_PUMP_2_TIME:
                        case PARAMETER_SUC_PUMP_3_TIME:
                        case PARAMETER_SUC_PUMP_4_TIME:
                        case PARAMETER_SUC_PUMP_1_PW:
                        case PARAMETER_SUC_PUMP_2_PW:
                        case PARAMETER_SUC_PUMP_3_PW:
                        case PARAMETER_SUC_PUMP_4_PW:
                        case PARAMETER_SPIT_TIME:
                        case PARAMETER_BUZZER_TIME:
                        case PARAMETER_BUZZER:
                        case PARAMETER_PRINT:
                        case PARAMETER_LAYER:
                        case PARAMETER_COPY:
                        case PARAMETER_PRINT_MODE:
                        case PARAMETER_VERSION:
                            break;
                        default:
                            bResult = true;
                            break;
                    }
                }
            }
            return bResult;
        }


        /// <summary>
        /// Accepts exactly the text DEVICE_NAME_WASABI and no other case or spelling; the other
        /// device name constants are rejected.
        /// </summary>
        private bool CheckDeviceName(string strDeviceName)
        {
            bool bResult = false;
            if (strDeviceName.CompareTo(DEVICE_NAME_WASABI) == 0)
            {
                bResult = true;
            }

            return bResult;
        }


        /// <summary>
        /// Tokenizer that keeps state between calls: a non-null string is split fully on the
        /// delimiter and its first piece returned, and each null call returns the next piece until
        /// none remain, then null. Unlike C strtok, empty pieces are kept, so "a,,b" yields "a",
        /// "", "b". Any call with a string discards pieces left from an earlier split, so nested
        /// use ends the outer sequence.
        /// </summary>
        public string strtok(string strString, char chDelimiter)
        {
            string strRet = null;

            // A null argument keeps the current array, which is how the continuing calls resume;
            // the delimiter passed then is ignored, because the array was already split with the
            // earlier one.
            if (strString != null)
            {
                m_strtokArray = strString.Split(chDelimiter);
            }
            // Split always yields at least one piece for a non-null string, so the first call
            // never returns null. Before any non-null call the array is null, and Count() on it
            // throws ArgumentNullException.
            if (m_strtokArray.Count() > 0)
            {
                strRet = m_strtokArray[0];
                // Skip(1).ToArray() builds a new array for each token, so reading n tokens copies
                // the remaining pieces n times.
                m_strtokArray = m_strtokArray.Skip(1).ToArray();
            }

            return strRet;
        }
    }
}
