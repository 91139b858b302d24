/*
 * Turns a raw field from a measurement record into display text by mapping a DataRecType code to a
 * decoder object that implements IfRecordType. Interpret has two overloads, one taking a BitArray
 * and one taking a byte array, and each handles a disjoint set of codes. A code the chosen
 * overload does not know yields an empty string rather than an exception. Every call creates a
 * fresh decoder, so no state carries over between calls. The min and max strings reach the decoder
 * untouched, and their meaning depends on it: LANTELIN_Type_Res_Eval, for one, reads min as a bit
 * shift. FuncType lists the function codes that MeasurementTypeDataTemplateSelector switches on to
 * pick a view.
 */
using System;
using System.Collections;

namespace PelviRen.RecordTypes {
    /// <summary>
    /// Interpreter of measured data
    /// </summary>
    public class FactoryRecordType {
        /// <summary>
        /// Codes up to 16 and the two 0xFF values are read from bit arrays; the LANTELIN_ codes from 17
        /// on, and 0x126, are read from byte arrays. Negative codes are markers with no value
        /// decoder of their own, except GUI.
        /// </summary>
        public enum DataRecType {
            /// <summary>
            /// DATE through MEAS_VAL use 2 and then 7 to 16; 0, 1 and 3 to 6 have no name, so
            /// casting one of them to DataRecType gives an unnamed value that both overloads turn
            /// into an empty string.
            /// </summary>
            DATE = 2,
            VALID = 7,
            TEST_RES = 8,
            RISO_VOL = 9,
            REL_SIGN = 10,
            RCD_TEST = 11,
            CABLE_VAL = 12,
            DUT_TYPE = 13,
            RCD_MEAS_VAL = 14,
            REC_NUM = 15,
            MEAS_VAL = 16,
            /// <summary>
            /// 0xFF13 and 0xFF11 sit far above every other code, so they cannot collide with the
            /// 17-to-51 byte-array range; only the BitArray overload maps them to decoders.
            /// </summary>
            MEAS_VAL_13 = 0xFF13,
            MEAS_VAL_11 = 0xFF11,

            /// <summary>
            /// DNU is matched explicitly in the BitArray overload but given no decoder, so it
            /// always interprets to an empty string; in the byte-array overload it reaches the
            /// default branch with the same result.
            /// </summary>
            DNU = -1,
            GUI = -2,
            /// <summary>
            /// LANTELIN_FUNC_TYPE has no case in either overload, so Interpret always returns an
            /// empty string for it, despite the LANTELIN_ prefix.
            /// </summary>
            LANTELIN_FUNC_TYPE = -3,
            /// <summary>
            /// From here the LANTELIN_ codes run without gaps from 17 to 51, and each has exactly
            /// one decoder in the byte-array overload; passed to the BitArray overload they return
            /// an empty string, because its switch has no case for them.
            /// </summary>
            LANTELIN_UINT16 = 17,
            LANTELIN_DATE = 18,
            LANTELIN_TIME = 19,
            LANTELIN_FUNCTION = 20,
            LANTELIN_RPE_SUBFUNCTION = 21,
            LANTELIN_CONT_SUBFUNCTION = 22,
            LANTELIN_FLOAT8_1 = 23,
            LANTELIN_RISO_TEST_V = 24,
            LANTELIN_RISO_LIMIT = 25,
            LANTELIN_STRING4 = 26,
            LANTELIN_UINT8 = 27,
            LANTELIN_FLOAT16_1 = 28,
            LANTELIN_LOOP_SUBFUNCTION = 29,
            LANTELIN_RCD_SUBFUNCTION = 30,
            LANTELIN_RCD_CURRENT = 31,
            LANTELIN_RCD_TYPE = 32,
            LANTELIN_RCD_POLARITY = 33,
            LANTELIN_RCD_FACTOR = 34,
            LANTELIN_RCD_ULIMIT = 35,
            /// <summary>
            /// Its decoder parses min as a bit offset with Convert.ToByte, so callers must pass a
            /// numeric string for this code.
            /// </summary>
            LANTELIN_RES_EVAL = 36,
            LANTELIN_FLOAT16_N = 37,
            LANTELIN_FLOAT16_NK = 38,
            LANTELIN_FLOAT16_012 = 39,
            LANTELIN_FLOAT16_1G = 40,
            LANTELIN_FLOAT16_1GH = 41,
            LANTELIN_FLOAT16_01 = 42,
            LANTELIN_UINT16_G = 43,
            LANTELIN_FLOAT16_NE = 44,
            LANTELIN_UINT16_OL = 45,
            LANTELIN_FLOAT16_1FR = 46,
            LANTELIN_ROTATION = 47,
            LANTELIN_VOLT_SYS = 48,
            LANTELIN_LINE_SUBFUNCTION = 49,
            LANTELIN_RCD_EVTYPE = 50,
            LANTELIN_FLOAT16_U = 51,
            /// <summary>
            /// 0x126 (294) falls outside the 17-to-51 run but is still routed to its decoder by the
            /// byte-array overload.
            /// </summary>
            LANTELIN_FLOAT16_NK_TEMP_PATCH = 0x126,
        };
    
        /// <summary>
        /// Function codes 0x7f to 0x85 in sequence; MeasurementTypeDataTemplateSelector maps each
        /// of these seven to its own template and any other value to no template.
        /// </summary>
        public enum FuncType {
            LANTELIN_EARTH_RES = 0x7f,
            LANTELIN_CONT = 0x80,
            LANTELIN_RISO = 0x81,
            LANTELIN_LINE = 0x82,
            LANTELIN_LOOP = 0x83,
            LANTELIN_RCD = 0x84,
            LANTELIN_VOLTAGE = 0x85
        }

        /// <summary>
        /// Converts data in bytes to ASCII which is vissible
        /// </summary>
        /// <param name="type">type of data</param>
        /// <param name="data">BitArray type of data</param>
        /// <param name="pos">relative possition in the array</param>
        public static string Interpret(FactoryRecordType.DataRecType type, BitArray data, int pos, string min, string max) {
            // rec stays null for any code without a case, and s keeps its empty default, so the
            // fallback result is "" rather than null.
            IfRecordType rec = null;
            string s = "";
            // Each case only picks a decoder class; the decoding itself happens once, after the
            // switch, through the IfRecordType interface.
            switch (type) {
                case FactoryRecordType.DataRecType.REC_NUM:
                    rec = new Type_RecNum();
                    break;
                case FactoryRecordType.DataRecType.MEAS_VAL:
                    rec = new Type_MeasVal();
                    break;
                case FactoryRecordType.DataRecType.RCD_MEAS_VAL:
                    rec = new Type_RcdMeasVal();
                    break;
                case FactoryRecordType.DataRecType.DUT_TYPE:
                    rec = new Type_DutType();
                    break;
                case FactoryRecordType.DataRecType.CABLE_VAL:
                    rec = new Type_CableVal();
                    break;
                case FactoryRecordType.DataRecType.RCD_TEST:
                    rec = new Type_RcdTest();
                    break;
                case FactoryRecordType.DataRecType.REL_SIGN:
                    rec = new Type_RelSign();
                    break;
                case FactoryRecordType.DataRecType.RISO_VOL:
                    rec = new Type_RisoVol();
                    break;
                case FactoryRecordType.DataRecType.TEST_RES:
                    rec = new Type_TestRes();
                    break;
                case FactoryRecordType.DataRecType.VALID:
                    rec = new Type_Valid();
                    break;
                case FactoryRecordType.DataRecType.MEAS_VAL_13:
                    rec = new Type_MeasVal13();
                    break;
                case FactoryRecordType.DataRecType.MEAS_VAL_11:
                    rec = new Type_MeasVal11();
                    break;
                case FactoryRecordType.DataRecType.GUI:
                    rec = new Type_GUI();
                    break;
                case FactoryRecordType.DataRecType.DATE:
                    rec = new Type_Date();
                    break;
                // DNU leaves rec null, giving the same empty result as the default branch.
                case FactoryRecordType.DataRecType.DNU:
                    break;
                default:
                    break;
            }

            // The null check turns an unknown code into "" instead of a NullReferenceException.
            if (rec != null) {
                // Only non-LANTELIN decoders are created in this overload, which matters because
                // the LANTELIN decoders throw NotSupportedException from their BitArray method;
                // exceptions from the decoder are not caught and reach the caller.
                s = rec.ToStringRealData(data, pos, min, max);
            }

            return s;
        }

        /// <summary>
        /// Converts data in bytes to ASCII which is vissible
        /// </summary>
        /// <param name="type">type of data</param>
        /// <param name="data">byte type of data</param>
        /// <param name="pos">Index where to start</param>
        /// <returns>String representation of data</returns>
        public static string Interpret(FactoryRecordType.DataRecType type, byte[] data, int pos, string min, string max) {
            // This overload handles only the byte-array LANTELIN_ codes; bit-array codes reaching it
            // give an empty string.
            IfRecordType rec = null;
            string s = "";
            // Every LANTELIN_ code from 17 to 51, plus 0x126, has exactly one case below, and the
            // order of the cases has no effect.
            switch (type) {
                case FactoryRecordType.DataRecType.LANTELIN_DATE:
                    rec = new LANTELIN_Type_Date();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_UINT16:
                    rec = new LANTELIN_Type_Uint16();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_TIME:
                    rec = new LANTELIN_Type_Time();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_FUNCTION:
                    rec = new LANTELIN_Type_Function();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_RPE_SUBFUNCTION:
                    rec = new LANTELIN_Type_RpeSubfunction();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_CONT_SUBFUNCTION:
                    rec = new LANTELIN_Type_ContSubfunction();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_FLOAT8_1:
                    rec = new LANTELIN_Type_Float8_1();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_RISO_TEST_V:
                    rec = new LANTELIN_Type_Riso_Test_V();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_RISO_LIMIT:
                    rec = new LANTELIN_Type_Riso_Limit();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_STRING4:
                    rec = new LANTELIN_Type_String4();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_UINT8:
                    rec = new LANTELIN_Type_Uint8();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_FLOAT16_1:
                    rec = new LANTELIN_Type_Float16_1();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_LOOP_SUBFUNCTION:
                    rec = new LANTELIN_Type_Loop_Subfunction();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_RCD_SUBFUNCTION:
                    rec = new LANTELIN_Type_RCD_Subfunction();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_RCD_CURRENT:
                    rec = new LANTELIN_Type_RCD_Current();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_RCD_TYPE:
                    rec = new LANTELIN_Type_RCD_Type();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_RCD_POLARITY:
                    rec = new LANTELIN_Type_RCD_Polarity();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_RCD_FACTOR:
                    rec = new LANTELIN_Type_RCD_Factor();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_RCD_ULIMIT:
                    rec = new LANTELIN_Type_RCD_ULimit();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_FLOAT16_N:
                    rec = new LANTELIN_Type_Float16_N();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_FLOAT16_NK:
                    rec = new LANTELIN_Type_Float16_NK();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_FLOAT16_012:
                    rec = new LANTELIN_Type_Float16_012();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_FLOAT16_1G:
                    rec = new LANTELIN_Type_Float16_1G();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_FLOAT16_1GH:
                    rec = new LANTELIN_Type_Float16_1GH();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_FLOAT16_01:
                    rec = new LANTELIN_Type_Float16_01();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_UINT16_G:
                    rec = new LANTELIN_Type_Uint16_G();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_UINT16_OL:
                    rec = new LANTELIN_Type_Uint16_OL();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_FLOAT16_NE:
                    rec = new LANTELIN_Type_Float16_NE();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_FLOAT16_1FR:
                    rec = new LANTELIN_Type_Float16_1FR();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_VOLT_SYS:
                    rec = new LANTELIN_Type_Volt_Sys();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_ROTATION:
                    rec = new LANTELIN_Type_Rotation();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_LINE_SUBFUNCTION:
                    rec = new LANTELIN_Type_LineSubfunction();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_RES_EVAL:
                    rec = new LANTELIN_Type_Res_Eval();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_FLOAT16_NK_TEMP_PATCH:
                    rec = new LANTELIN_Type_Float16_NK_TEMP_PATCH();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_RCD_EVTYPE:
                    rec = new LANTELIN_Type_RCD_EvType();
                    break;
                case FactoryRecordType.DataRecType.LANTELIN_FLOAT16_U:
                    rec = new LANTELIN_Type_Float16_U();
                    break;
                // The default branch covers the bit-array codes (DATE to MEAS_VAL and the two 0xFF
                // codes), DNU, GUI and LANTELIN_FUNC_TYPE, all of which end up as "".
                default:
                    break;
            }

            if (rec != null) {
                // Decoders such as LANTELIN_Type_Float16_NK read data[pos + 2] with no bounds
                // check, so a pos too near the end of the array throws out of this call instead of
                // returning "".
                s = rec.ToStringRealData(data, pos, min, max);
            }

            return s;
        }
    }
}
