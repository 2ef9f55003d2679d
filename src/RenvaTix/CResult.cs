/*
 * Maps an ATBLLIB result code to the name of its message string in the resources. That name is
 * then passed to CInfoStringName.GetInfoString, which returns the name itself when no resource
 * matches. Every name is "Result_" followed by the constant's own name, so the mapping and the
 * resource keys follow one pattern.
 */
using System;

namespace RenvaTix
{
    /// <summary>
    /// ATBLLIB 返回值 -> MainResource 字符串名："Result_" + 返回值常量名，未知返回值为 "Result_UNKNOWN_ERROR"
    /// </summary>
    public static class CResult
    {
        /// <summary>
        /// Every ATBLLIB value used as a case label must be a distinct constant, or the switch does
        /// not compile. For example, ATBLLIB.SEND_FAIL gives "Result_SEND_FAIL", and looking that
        /// up yields the translated text for the current language.
        /// </summary>
        public static string GetInfoStringName(int nResult)
        {
            switch (nResult)
            {
                // Success maps to a string as well, so callers can show one message path for every
                // outcome.
                case ATBLLIB.SUCCESS: return "Result_SUCCESS";
                case ATBLLIB.NO_COM_AVAILABLE: return "Result_NO_COM_AVAILABLE";
                case ATBLLIB.COM_ALREADY_OPENED: return "Result_COM_ALREADY_OPENED";
                case ATBLLIB.CANT_OPEN_COM: return "Result_CANT_OPEN_COM";
                case ATBLLIB.SEND_FAIL: return "Result_SEND_FAIL";
                case ATBLLIB.READ_FAIL: return "Result_READ_FAIL";
                case ATBLLIB.I2C_UNRECOGNIZED_CMD: return "Result_I2C_UNRECOGNIZED_CMD";
                case ATBLLIB.I2C_INVALID_DATA_PARAM: return "Result_I2C_INVALID_DATA_PARAM";
                case ATBLLIB.I2C_DEVICE_BUSY: return "Result_I2C_DEVICE_BUSY";
                case ATBLLIB.I2C_CMD_EXEC_ERROR: return "Result_I2C_CMD_EXEC_ERROR";
                // The USB DFU codes follow the same "Result_" plus constant name rule as the
                // serial and I2C ones above.
                case ATBLLIB.NO_DFU_AVAILABLE: return "Result_NO_DFU_AVAILABLE";
                case ATBLLIB.DFU_ALREADY_OPENED: return "Result_DFU_ALREADY_OPENED";
                case ATBLLIB.CANT_OPEN_DFU: return "Result_CANT_OPEN_DFU";
                case ATBLLIB.DFU_SEND_FAIL: return "Result_DFU_SEND_FAIL";
                case ATBLLIB.DFU_READ_FAIL: return "Result_DFU_READ_FAIL";
                case ATBLLIB.DFU_ACCESS_PROTECT: return "Result_DFU_ACCESS_PROTECT";
                case ATBLLIB.DFU_COMMUNICATION_FAIL: return "Result_DFU_COMMUNICATION_FAIL";
                case ATBLLIB.DFU_NOT_DFUMODE: return "Result_DFU_NOT_DFUMODE";
                case ATBLLIB.DFU_TRANSFER_SIZE_ERROR: return "Result_DFU_TRANSFER_SIZE_ERROR";
                case ATBLLIB.DFU_STATUS_STATE_DFU_ERROR: return "Result_DFU_STATUS_STATE_DFU_ERROR";
                case ATBLLIB.DFU_STATUS_ERROR_TARGET: return "Result_DFU_STATUS_ERROR_TARGET";
                case ATBLLIB.DFU_STATUS_ERROR_FILE: return "Result_DFU_STATUS_ERROR_FILE";
                case ATBLLIB.DFU_STATUS_ERROR_WRITE: return "Result_DFU_STATUS_ERROR_WRITE";
                case ATBLLIB.DFU_STATUS_ERROR_ERASE: return "Result_DFU_STATUS_ERROR_ERASE";
                case ATBLLIB.DFU_STATUS_ERROR_CHECK_ERASED: return "Result_DFU_STATUS_ERROR_CHECK_ERASED";
                case ATBLLIB.DFU_STATUS_ERROR_PROG: return "Result_DFU_STATUS_ERROR_PROG";
                case ATBLLIB.DFU_STATUS_ERROR_VERIFY: return "Result_DFU_STATUS_ERROR_VERIFY";
                case ATBLLIB.DFU_STATUS_ERROR_ADDRESS: return "Result_DFU_STATUS_ERROR_ADDRESS";
                case ATBLLIB.DFU_STATUS_ERROR_NOTDONE: return "Result_DFU_STATUS_ERROR_NOTDONE";
                case ATBLLIB.DFU_STATUS_ERROR_FIRMWARE: return "Result_DFU_STATUS_ERROR_FIRMWARE";
                case ATBLLIB.DFU_STATUS_ERROR_VENDOR: return "Result_DFU_STATUS_ERROR_VENDOR";
                case ATBLLIB.DFU_STATUS_ERROR_USBR: return "Result_DFU_STATUS_ERROR_USBR";
                case ATBLLIB.DFU_STATUS_ERROR_POR: return "Result_DFU_STATUS_ERROR_POR";
                case ATBLLIB.DFU_STATUS_ERROR_UNKNOWN: return "Result_DFU_STATUS_ERROR_UNKNOWN";
                case ATBLLIB.DFU_STATUS_ERROR_STALLEDPKT: return "Result_DFU_STATUS_ERROR_STALLEDPKT";
                case ATBLLIB.CANT_INIT_BL: return "Result_CANT_INIT_BL";
                // The string keeps the constant's spelling, UNREOGNIZED, so the resource entry has
                // to use that spelling too, or the raw name is shown.
                case ATBLLIB.UNREOGNIZED_DEVICE: return "Result_UNREOGNIZED_DEVICE";
                case ATBLLIB.CMD_NOT_ALLOWED: return "Result_CMD_NOT_ALLOWED";
                case ATBLLIB.CMD_FAIL: return "Result_CMD_FAIL";
                case ATBLLIB.INPUT_PARAMS_ERROR: return "Result_INPUT_PARAMS_ERROR";
                case ATBLLIB.INPUT_PARAMS_MEMORY_ALLOCATION_ERROR: return "Result_INPUT_PARAMS_MEMORY_ALLOCATION_ERROR";
                case ATBLLIB.LIB_LOADING_ERROR: return "Result_LIB_LOADING_ERROR";
                case ATBLLIB.SLIB_HASBEEN_ENABLE_ERROR: return "Result_SLIB_HASBEEN_ENABLE_ERROR";
                case ATBLLIB.SLIB_STARTSECTOR_ERROR: return "Result_SLIB_STARTSECTOR_ERROR";
                case ATBLLIB.SLIB_STARTDATASECTOR_ERROR: return "Result_SLIB_STARTDATASECTOR_ERROR";
                case ATBLLIB.SLIB_ENDSECTOR_ERROR: return "Result_SLIB_ENDSECTOR_ERROR";
                case ATBLLIB.SLIB_PASSWORD_ERROR: return "Result_SLIB_PASSWORD_ERROR";
                case ATBLLIB.SLIB_DISABLE_PASSWORD_ERROR: return "Result_SLIB_DISABLE_PASSWORD_ERROR";
                // Any code without a case lands here, including any the library adds later.
                // Showing a specific message for a new code needs both a case here and a matching
                // resource entry.
                default: return "Result_UNKNOWN_ERROR";
            }
        }
    }
}
