/*
 * Declares the managed side of a native bootloader library: byte-valued status codes and P/Invoke
 * entry points, all using the cdecl calling convention. SetCOMSettings creates a connection handle
 * through its out parameter, and most other calls take that handle as hCOM. Every import but
 * Interface_is_Open returns a Byte, which is meant to be compared against the status constants
 * here, with SUCCESS as zero. Two sequential structs, Commands and DeviceNameInfo, mirror native
 * layouts that the library fills through out parameters, so their field order and sizes must match
 * the native side.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Permissions;

namespace RenvaTix
{
/// <summary>
/// Holds only constants, extern declarations and a nested struct, with no state of its own, so the
/// handle returned by SetCOMSettings is the only thing tying calls together and the caller must
/// keep it.
/// </summary>
public static class ATBLLIB
{
	 /// <summary>
	 /// Both limits equal 0xFF, that is 255, the largest value of an unsigned byte.
	 /// </summary>
	 public const int MAX_INTERFACE_NUMS = 0xFF;
	 public const int MAX_SERIALNAME_NUMS = 0xff;

/*=========================== Success Status =========================*/
	public const int SUCCESS =0x00;

/*=========================== Error offset Status =========================*/
	public const int ERROR_OFFSET =0x00;
	
/*=========================== COM Error offset Status =========================*/
	public const int COM_ERROR_OFFSET	=ERROR_OFFSET+0x00;

	/// <summary>
	/// Each group adds a small index to its own offset so codes from different groups do not
	/// overlap. COM_ERROR_OFFSET is zero, so these codes run from 0x01 to 0x09, and 0 stays
	/// reserved for SUCCESS.
	/// </summary>
	public const int NO_COM_AVAILABLE 	=COM_ERROR_OFFSET+0x01;
	public const int COM_ALREADY_OPENED =COM_ERROR_OFFSET+0x02;
	public const int CANT_OPEN_COM 	=COM_ERROR_OFFSET+0x03;
	public const int SEND_FAIL 	=COM_ERROR_OFFSET+0x04;
	public const int READ_FAIL 	=COM_ERROR_OFFSET+0x05;
	public const int I2C_UNRECOGNIZED_CMD =COM_ERROR_OFFSET+0x06;
	public const int I2C_INVALID_DATA_PARAM =COM_ERROR_OFFSET+0x07;
	public const int I2C_DEVICE_BUSY =COM_ERROR_OFFSET+0x08;
	public const int I2C_CMD_EXEC_ERROR =COM_ERROR_OFFSET+0x09;

/*=========================== DFU Error offset Status =========================*/
	public const int DFU_ERROR_OFFSET	=ERROR_OFFSET+0x50;

	/// <summary>
	/// DFU codes run from 0x51 (0x50 + 0x01) to 0x5A.
	/// </summary>
	public const int NO_DFU_AVAILABLE 	=DFU_ERROR_OFFSET+0x01;
	public const int DFU_ALREADY_OPENED =DFU_ERROR_OFFSET+0x02;
	public const int CANT_OPEN_DFU 	=DFU_ERROR_OFFSET+0x03;
	public const int DFU_SEND_FAIL 	=DFU_ERROR_OFFSET+0x04;
	public const int DFU_READ_FAIL 	=DFU_ERROR_OFFSET+0x05;
	public const int DFU_ACCESS_PROTECT=DFU_ERROR_OFFSET+0x06;
	public const int DFU_COMMUNICATION_FAIL =DFU_ERROR_OFFSET+0x07;
	public const int DFU_NOT_DFUMODE	=DFU_ERROR_OFFSET+0x08;
	public const int DFU_TRANSFER_SIZE_ERROR	=DFU_ERROR_OFFSET+0x09;
	public const int DFU_STATUS_STATE_DFU_ERROR	=DFU_ERROR_OFFSET+0x0a;

	/// <summary>
	/// This offset is stacked on DFU_ERROR_OFFSET, so it is 0x50 + 0x50 = 0xA0. The status codes
	/// below therefore run from 0xA1 to 0xAF, for example DFU_STATUS_ERROR_STALLEDPKT = 0xA0 + 0x0F
	/// = 0xAF, and all still fit in the Byte result.
	/// </summary>
	public const int DFU_STATUS_ERROR_OFFSET =DFU_ERROR_OFFSET+0x50;
	public const int DFU_STATUS_ERROR_TARGET =DFU_STATUS_ERROR_OFFSET+0x01;
	public const int DFU_STATUS_ERROR_FILE =DFU_STATUS_ERROR_OFFSET+0x02;
	public const int DFU_STATUS_ERROR_WRITE =DFU_STATUS_ERROR_OFFSET+0x03;
	public const int DFU_STATUS_ERROR_ERASE =DFU_STATUS_ERROR_OFFSET+0x04;
	public const int DFU_STATUS_ERROR_CHECK_ERASED =DFU_STATUS_ERROR_OFFSET+0x05;
	public const int DFU_STATUS_ERROR_PROG =DFU_STATUS_ERROR_OFFSET+0x06;
	public const int DFU_STATUS_ERROR_VERIFY =DFU_STATUS_ERROR_OFFSET+0x07;
	public const int DFU_STATUS_ERROR_ADDRESS =DFU_STATUS_ERROR_OFFSET+0x08;
	public const int DFU_STATUS_ERROR_NOTDONE =DFU_STATUS_ERROR_OFFSET+0x09;
	public const int DFU_STATUS_ERROR_FIRMWARE =DFU_STATUS_ERROR_OFFSET+0x0a;
	public const int DFU_STATUS_ERROR_VENDOR =DFU_STATUS_ERROR_OFFSET+0x0b;
	public const int DFU_STATUS_ERROR_USBR =DFU_STATUS_ERROR_OFFSET+0x0c;
	public const int DFU_STATUS_ERROR_POR =DFU_STATUS_ERROR_OFFSET+0x0d;
	public const int DFU_STATUS_ERROR_UNKNOWN =DFU_STATUS_ERROR_OFFSET+0x0e;
	public const int DFU_STATUS_ERROR_STALLEDPKT =DFU_STATUS_ERROR_OFFSET+0x0f;	

/*=========================== Sytem Memory Error offset Status =========================*/
	public const int SYS_MEM_ERROR_OFFSET	=ERROR_OFFSET+0x10;
	
	/// <summary>
	/// Codes 0x11 to 0x14, lying between the COM group and the programming group.
	/// </summary>
	public const int CANT_INIT_BL 		=SYS_MEM_ERROR_OFFSET+0x01;
	public const int UNREOGNIZED_DEVICE 	=SYS_MEM_ERROR_OFFSET+0x02;
	public const int CMD_NOT_ALLOWED 	=SYS_MEM_ERROR_OFFSET+0x03;
	public const int CMD_FAIL 		=SYS_MEM_ERROR_OFFSET+0x04;

	
/*=========================== Programming Error offset Status =========================*/
	public const int PROGRAM_ERROR_OFFSET	=ERROR_OFFSET+0x20;

	
	/// <summary>
	/// Codes 0x21 to 0x23.
	/// </summary>
	public const int INPUT_PARAMS_ERROR 	=PROGRAM_ERROR_OFFSET+0x01;
	public const int INPUT_PARAMS_MEMORY_ALLOCATION_ERROR 	=PROGRAM_ERROR_OFFSET+0x02;
	public const int LIB_LOADING_ERROR =PROGRAM_ERROR_OFFSET+0x03;

/*=========================== Slib Enable Error offset Status =========================*/
	public const int SLIBENABLE_ERROR_OFFSET	=ERROR_OFFSET+0x30;

	/// <summary>
	/// Codes 0x31 to 0x35; the disable group starts at 0x40, so SLIB_DISABLE_PASSWORD_ERROR below
	/// is 0x41.
	/// </summary>
	public const int SLIB_HASBEEN_ENABLE_ERROR       =SLIBENABLE_ERROR_OFFSET+0x01;
	public const int SLIB_STARTSECTOR_ERROR	      =SLIBENABLE_ERROR_OFFSET+0x02;
	public const int SLIB_STARTDATASECTOR_ERROR   =SLIBENABLE_ERROR_OFFSET+0x03;
	public const int SLIB_ENDSECTOR_ERROR	      =SLIBENABLE_ERROR_OFFSET+0x04;
	public const int SLIB_PASSWORD_ERROR	      =SLIBENABLE_ERROR_OFFSET+0x05;
	

/*=========================== Slib Disable Error offset Status =========================*/
	public const int SLIBDISABLE_ERROR_OFFSET	=ERROR_OFFSET+0x40;

	public const int SLIB_DISABLE_PASSWORD_ERROR	=SLIBDISABLE_ERROR_OFFSET+0x01;

    /// <summary>
    /// No EntryPoint is given on any import, so each extern method name must match an export of the
    /// native library exactly.
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte TARGET_SetComIntType(Byte com_int_type);

    /// <summary>
    /// The port number, baud rate, data bits, parity and stop bits describe the connection, and
    /// stop bits is a float so fractional values can be passed. The handle comes back through phCOM
    /// and is the hCOM argument of the calls below.
    /// </summary>
    [DllImport("HTBLLIB.dll",CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte SetCOMSettings(out IntPtr phCOM,int numPort,int speedInBaud,int nbBit,int parity,float nbStopBit);

    /// <summary>
    /// Open and Close take the handle produced by SetCOMSettings.
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte Interface_Open(IntPtr hCOM);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte Interface_Close(IntPtr hCOM);

    /// <summary>
    /// The only import returning Int32 instead of a status byte.
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Int32 Interface_is_Open( IntPtr hCOM);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte SetTimeOut( IntPtr hCOM,UInt32 vms);

    /// <summary>
    /// The three trailing parameters default to zero in C#, and the compiler supplies those values
    /// at each call site, so callers may pass just the handle.
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_Init_BL(IntPtr hCOM, UInt32 p1 = 0, UInt64 p2 = 0, byte p3 = 0);

    /// <summary>
    /// Version and the Commands struct come back through out parameters; the native side writes
    /// Commands in field order, so that order decides which value lands in which field.
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_GET(IntPtr hCOM,out Byte Version, out Commands pCmds);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_GET_VER_ROPS(IntPtr hCOM,out Byte Version, out Byte ROPEnabled, out Byte ROPDisabled);

    /// <summary>
    /// The caller allocates the pID array; size is reported separately through an out byte.
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_GET_ID(IntPtr hCOM,out Byte size,byte[] pID);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte TARGET_GetFlashSize(IntPtr hCOM,UInt32 Addr,out Int32 val);

    /// <summary>
    /// NbSectors is a UInt16 here but a Byte in ATBL_ERASEPROGRAM_PROTECT, so the two calls accept
    /// different maximum counts (65535 versus 255).
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_ERASE(IntPtr hCOM,UInt16 NbSectors,Byte[] pSectors, UInt32 sectorSize);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_BLOCK_ERASE(IntPtr hCOM, UInt16 cmdNum, UInt32 Adress);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_ERASEPROGRAM_PROTECT(IntPtr hCOM,Byte NbSectors, Byte[] pSectors);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_ERASEPROGRAM_PERM_UNPROTECT(IntPtr hCOM);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_ACCESS_PROTECT(IntPtr hCOM);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_ACCESS_PERM_UNPROTECT(IntPtr hCOM);

    /// <summary>
    /// pData is raw unmanaged memory, so Length bytes at that address must stay valid for the whole
    /// call.
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_UPLOAD(IntPtr hCOM, UInt32 Address, IntPtr pData, UInt32 Length);

    /// <summary>
    /// Each of download and verify has two overloads: one takes unmanaged memory as an IntPtr, and
    /// the other takes a managed array marked [In], declaring it as input only.
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_DNLOAD(IntPtr hCOM, UInt32 Address, IntPtr pData, UInt32 Length, int bTruncateLeadFFForDnLoad);
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_DNLOAD(IntPtr hCOM, UInt32 Address, [In] byte[] pData, UInt32 Length, int bTruncateLeadFFForDnLoad);

    /// <summary>
    /// Takes the same parameters as ATBL_DNLOAD, including the flag passed as a C-style int rather
    /// than a bool.
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_VERIFY(IntPtr hCOM, UInt32 Address, IntPtr pData, UInt32 Length, int bTruncateLeadFFForDnLoad);
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_VERIFY(IntPtr hCOM, UInt32 Address, [In] byte[] pData, UInt32 Length, int bTruncateLeadFFForDnLoad);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_GO(IntPtr hCOM, UInt32 Address);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte SetPaketSize( IntPtr hCOM, byte WORD);

    /// <summary>
    /// FAP comes back as a single byte, while EPP is returned as four separate out bytes.
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte TARGET_GetFAPUserSystemData(IntPtr hCOM, out byte FAP);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte TARGET_GetEPPUserSystemData(IntPtr hCOM, out byte EPP0,out byte EPP1,out byte EPP2,out byte EPP3);

    /// <summary>
    /// Set passes its data as an [In] array and Get passes an unmarked array for the native side to
    /// fill; both take an explicit Int32 Length.
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte TARGET_SetUserSystemData(IntPtr hCOM, UInt32 Addr, [In] byte[] UserSystemData,Int32 Length);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte TARGET_GetUserSystemData(IntPtr hCOM, UInt32 Addr, byte[] UserSystemData, Int32 Length);

    /// <summary>
    /// RTS, DTR and flow control are each set from a single byte on the open handle.
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_SetRts(IntPtr hCOM, Byte Val);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_SetDtr(IntPtr hCOM, Byte Val);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_SetFlowControl(IntPtr hCOM,Byte val);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_GetFirmwareCRC(IntPtr hCOM, UInt32 Address, UInt16 SectorNum, Byte[] pData);

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_EnableBank3(IntPtr hCOM, Byte FlashType, UInt32 FlashSize, UInt32 FlashDA);

    /// <summary>
    /// Takes no handle. num comes back through an out byte, vidlist and pidlist are ushort arrays
    /// allocated by the caller, and seriallist is filled as one DeviceNameInfo struct with its
    /// fixed 9801-element buffer.
    /// </summary>
    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern byte ATBL_GetATDeviceList(out byte num,ushort[] vidlist, ushort[]pidlist,out DeviceNameInfo seriallist);
	/// <summary>
	/// Takes no arguments, so it works on state held inside the library rather than on a handle.
	/// </summary>
	[DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_FreeDevicesList();

    [DllImport("HTBLLIB.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_AT32ISP_TOOL(IntPtr hCOM);

	/// <summary>
	/// Enable takes a 32-bit password and three UInt16 sector numbers; disable needs only the
	/// password.
	/// </summary>
	[DllImport("HTBLLIB.dll",CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_EnableSlib(IntPtr hCOM, UInt32 Password, UInt16 StartSector, UInt16 StartDataSector, UInt16 EndSector);

	[DllImport("HTBLLIB.dll",CallingConvention = CallingConvention.Cdecl)]
    public static extern Byte ATBL_DisableSlib(IntPtr hCOM, UInt32 Password);

	[DllImport("HTBLLIB.dll",CallingConvention = CallingConvention.Cdecl)]
	public static extern Byte ATBL_GetSlibStatus(IntPtr hCOM, out UInt32 SlibStatus, out UInt32 SectorStatus, out UInt32 PasswordStatus);

	/// <summary>
	/// The _Ex variant returns sector status as two UInt32 values instead of one.
	/// </summary>
	[DllImport("HTBLLIB.dll",CallingConvention = CallingConvention.Cdecl)]
	public static extern Byte ATBL_GetSlibStatus_Ex(IntPtr hCOM, out UInt32 SlibStatus, out UInt32 SectorStatus1, out UInt32 SectorStatus2, out UInt32 PasswordStatus);

	[DllImport("HTBLLIB.dll",CallingConvention = CallingConvention.Cdecl)]
	public static extern Byte ATBL_SPIMREMAP(IntPtr hCOM, Byte Flag);	
	
	[DllImport("HTBLLIB.dll",CallingConvention = CallingConvention.Cdecl)]
	public static extern Byte ATBL_ResetMCU(IntPtr hCOM);

	/// <summary>
	/// Takes a protection Level byte, unlike ATBL_ACCESS_PROTECT, which takes only the handle.
	/// </summary>
	[DllImport("HTBLLIB.dll",CallingConvention = CallingConvention.Cdecl)]
	public static extern Byte ATBL_ACCESS_PROTECT_LEVEL(IntPtr hCOM, Byte Level);

/// <summary>
/// Twenty-four int fields in sequential layout, written by ATBL_GET. Adding, removing or reordering
/// a field shifts every later field out of line with the native layout.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct Commands
	{
	    
		public int GET_CMD;
		public int GET_VER_ROPS_CMD;
		public int GET_ID_CMD;
	    public int SET_SPEED_CMD;
		public int READ_CMD;
		public int GO_CMD;
		public int WRITE_CMD;
		public int ERASE_CMD;	
		public int ERASE_EXT_CMD;
		public int ERASEPROGRAM_PROTECT_CMD;
		public int ERASEPROGRAM_TEMP_UNPROTECT_CMD;
		public int ERASEPROGRAM_PERM_UNPROTECT_CMD;
		public int ACCESS_PROTECT_CMD;
		public int ACCESS_TEMP_UNPROTECT_CMD;
		public int ACCESS_PERM_UNPROTECT_CMD;
		public int FIRMWARE_CRC_CMD;
		public int ENABLE_BANK3_CMD;
		public int AT32_ISP_CMD;
		public int ENABLE_SLIB_CMD;
		public int DISABLE_SLIB_CMD;
		public int GET_SLIB_STATUS_CMD;
		public int REMAP_ENABLE_CMD;
		public int RESET_MCU_CMD;
		public int ACCESS_LEVEL_PROTECT_CMD;
	};

}

/// <summary>
/// Declared outside ATBLLIB but in the same namespace, and passed to ATBL_GetATDeviceList as an out
/// parameter.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct DeviceNameInfo
    {

    	/// <summary>
    	/// ByValArray with SizeConst 9801 embeds a fixed inline array of exactly that many elements
    	/// in the struct, so the native side must write within that size.
    	/// </summary>
    	[MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 9801)]

		public char[] deviceInfo;
	};

}
