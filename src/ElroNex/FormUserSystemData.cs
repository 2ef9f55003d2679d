/*
 * Shows and edits a device's user system data through a boot loader held by a CCom object. The
 * data covers the read-protection byte (FAP), the user/system byte (SSB) and its option flags, the
 * SRAM-size byte (EOPB0), the erase/program protection bits (EPP), an eight-byte bank key and a
 * free-form DATA byte area shown in a grid. The constructor takes the boot loader from the CCom
 * and then runs Init. Init picks a per-series layout from m_MCUSerials and fills every control
 * from the boot loader's CUserSystemData. Check boxes, combo boxes and the EPP list write straight
 * into that shared object, while the grid and the key text boxes are copied into it only when
 * Apply or Save runs. m_EOPB0_Value keeps the EOPB0 byte last read from or written to the device,
 * so Apply can tell whether the SRAM choice changed before it checks the SLIB status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using RenvaTix;
using System.IO;

namespace ElroNex
{
    /// <summary>
    /// A borderless page with no control box that FormMain hosts as a child form and swaps in and
    /// out with SetChildForm.
    /// </summary>
    public class FormUserSystemData : Form
    {
        /// <summary>
        /// Host form, used for the panel height at construction and for page switching and closing;
        /// the parameterless constructor leaves it null, which buttonBack and the Apply and Save
        /// handlers check for.
        /// </summary>
        private FormMain m_obMainForm = null;
        /// <summary>
        /// Source of the boot loader; the Apply and Save button handlers read m_ObBootLoader from
        /// it again on each click instead of using m_obBootLoader.
        /// </summary>
        private CCom m_obCCom = null;
        /// <summary>
        /// Taken once in the constructor; every device read, device write and file load or save of
        /// the whole data block goes through it, and most methods skip their work when it is null.
        /// </summary>
        private CBootLoader m_obBootLoader = null;
        /// <summary>
        /// Set by Init from the boot loader; its series, name, flash size and sector size choose
        /// the branches almost everywhere, and those reads are not null-checked, so the form needs
        /// a non-null boot loader at construction.
        /// </summary>
        private CDevice m_obDevice = null;
        /// <summary>
        /// The boot loader's data object, edited in place by the controls; Load and Load-from-file
        /// assign the boot loader's current object to it again after a successful read.
        /// </summary>
        private CUserSystemData m_obUserSystemData = null;
        /// <summary>
        /// The text box that edits the current grid cell, kept so the hex-only key filter can be
        /// attached to it.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxEditingControl m_DGVTxt;
        /// <summary>
        /// Grid columns: a row label followed by eight byte columns for offsets 0 to 7 within each
        /// row.
        /// </summary>
        private string[] header0 = { "Date", "0", "1", "2", "3", "4", "5", "6", "7" };
        /// <summary>
        /// Bank-3 size taken from the device when it reports a bank 3, else 0; the EPP list gets it
        /// as a size, and elsewhere it only serves as a flag (non-zero means bank 3 is included).
        /// </summary>
        private int m_Bank3Szie = 0;
        /// <summary>
        /// Used only for the F413 series: bits 4 to 6 of UID byte 9, or 1 when the UID read fails.
        /// It selects which of two EOPB0 encodings InitEOPB0 and the EOPB0 combo handler use.
        /// </summary>
        private byte m_413MCUMashVersion = 1;
        /// <summary>
        /// Starts at 0xFF and holds the EOPB0 byte last read from or written to the device for
        /// F403A, F407, F435 and F437. Apply compares the combo choice with it, and the EOPB0
        /// handler copies it back when the choice keeps the current setting.
        /// </summary>
        private byte m_EOPB0_Value = 0xFF;

        /// <summary>
        /// Lets Set_table re-invoke itself on the UI thread when the grid is touched from another
        /// thread.
        /// </summary>
        private delegate void SetGradViewCallback(System.Data.DataTable DT);
        
        /// <summary>
        /// Builds the controls only; no boot loader or device is attached and Init is not run.
        /// </summary>
        public FormUserSystemData()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Main constructor: keeps the host and CCom, fits the page height, reads the bank-3 size,
        /// then fills all controls through Init.
        /// </summary>
        public FormUserSystemData(FormMain obMainForm, CCom obCCom)
        {
            InitializeComponent();
            m_obMainForm = obMainForm;
            m_obCCom = obCCom;

            // The page height is cut down to the host panel height so it fits inside FormMain; a
            // shorter page keeps its own height.
            int screenHeight = m_obMainForm.PannelHeight;
            if (this.Height > screenHeight)
            {
                this.Height = screenHeight;
            }
            // Init reads the device and data from this same boot loader later, so it has to be
            // assigned before Init runs.
            m_obBootLoader = m_obCCom.m_ObBootLoader;
            if (m_obBootLoader != null)
            {
                // A device without bank 3 gets size 0, and any exception while reading or casting
                // the size also falls back to 0, so later code can treat non-zero as "bank 3
                // present".
                if (m_obBootLoader.m_ObDevice.m_haveBank3 == true)
                {
                    try
                    {
                        m_Bank3Szie = (int)m_obBootLoader.m_ObDevice.m_Bank3Szie;
                    }
                    catch
                    {
                        m_Bank3Szie = 0;
                    }

                }
                else
                {
                    m_Bank3Szie = 0;
                }

            }
            // Runs last because it needs m_obBootLoader and m_Bank3Szie already set.
            Init();
        }
        /// <summary>
        /// Layout for the F403, F403A and F407 series and for any series Init does not list: FAP
        /// has two entries (disabled, enabled), EOPB0 offers two SRAM sizes where index 0 is 224KB
        /// and index 1 is 96KB, the key group gets the SPIM caption and four EPP bytes are shown.
        /// </summary>
        private void InitOTP2UIandParam_F403_F403A_F407()
        {
            comboBox_FAP.Items.Clear();
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Disable"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable"));


            groupBox_EOPB0.Visible = true;
            comboBox_EOPB0.Visible = true;
            comboBox_EOPB0.Items.Clear();
            comboBox_EOPB0.Items.Add("224KB SRAM");
            comboBox_EOPB0.Items.Add("96KB SRAM");
            // An exact name match hides the EOPB0 choice for that one part; its items are still
            // loaded, so InitEOPB0 can still set an index.
            if (m_obDevice.m_StrName == "AT32F403CBT6") 
            {
                groupBox_EOPB0.Visible = false;
                comboBox_EOPB0.Visible = false;
            }

            // The same check box is relabelled per series; F421, F423, F425, F405 and L021 call it
            // nBOOT1, and the F415 layout hides it entirely.
            checkBox_BTOPT.Text = "BTOPT";
            groupBox5.Visible = true;
            groupBox5.Text = CInfoStringName.GetInfoString("OTP2_Key_SPIM_Name_Info");
            checkBox_nWDT_DEPSLP.Visible = false;
            checkBox_nWDT_STDBY.Visible = false;
            checkBox_SRAM_Parity.Visible = false;
            EPP_4Bytes_DisplayControl();

        }
        //F413StarterKit
        private void InitOTP2UIandParam_F413()
        {

            // F413 layout: two FAP entries and three EOPB0 sizes. It also reads the UID to set
            // m_413MCUMashVersion, which must happen here because Init calls InitEOPB0 after this
            // method and InitEOPB0 branches on that value.
            comboBox_FAP.Items.Clear();
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Disable"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable"));

            groupBox_EOPB0.Visible = true;
            comboBox_EOPB0.Visible = true;
            comboBox_EOPB0.Items.Clear();
            comboBox_EOPB0.Items.Add("64KB SRAM");
            comboBox_EOPB0.Items.Add("32KB SRAM");
            comboBox_EOPB0.Items.Add("16KB SRAM");
            // These two part names hide the EOPB0 group while keeping its three items loaded.
            if (m_obDevice.m_StrName == "AT32F413C8T7" || m_obDevice.m_StrName == "AT32FEBKC8T7")
            {
                groupBox_EOPB0.Visible = false;
                comboBox_EOPB0.Visible = false;
            }

            checkBox_BTOPT.Text = "BTOPT";

            groupBox5.Visible = true;
            groupBox5.Text = CInfoStringName.GetInfoString("OTP2_Key_SPIM_Name_Info");

            byte[] uid = new byte[12];
            // A zero return from GetUID means success; any other return falls back to version 1.
            int result = m_obBootLoader.GetUID(uid);
            if (result == 0)
            {
                // Example: uid[9] = 0x25 gives (0x25 >> 4) & 0x07 = 2, a non-zero version, so the
                // second EOPB0 table applies.
                m_413MCUMashVersion = (byte)((uid[9] >> 4) & 0x07);
            }
            else
            {
                m_413MCUMashVersion = 1;
            }
            
            checkBox_nWDT_DEPSLP.Visible = false;
            checkBox_nWDT_STDBY.Visible = false;
            checkBox_SRAM_Parity.Visible = false;
            
            EPP_4Bytes_DisplayControl();
            
        }
        //F415StarterKit
        private void InitOTP2UIandParam_F415()
        {
            // F415 and WB415 layout: FAP offers three levels, EOPB0 is hidden and emptied, and the
            // boot option box and key group are hidden, so only FAP, SSB, EPP and DATA can be
            // edited.
            comboBox_FAP.Items.Clear();
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Disable"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable_Level1"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable_Level2"));
            groupBox_EOPB0.Visible = false;
            comboBox_EOPB0.Visible = false;
            comboBox_EOPB0.Items.Clear();

            checkBox_BTOPT.Visible = false;
            groupBox5.Visible = false;
            checkBox_nWDT_DEPSLP.Visible = false;
            checkBox_nWDT_STDBY.Visible = false;
            checkBox_SRAM_Parity.Visible = false;
            EPP_4Bytes_DisplayControl();
        }
        //F421StarterKit
        private void InitOTP2UIandParam_F421()
        {
            // F421 layout: three FAP levels, no EOPB0, no key group, and the boot option box shown
            // as nBOOT1.
            comboBox_FAP.Items.Clear();
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Disable"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable_Level1"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable_Level2"));
            groupBox_EOPB0.Visible = false;
            comboBox_EOPB0.Visible = false;
            comboBox_EOPB0.Items.Clear();

            checkBox_BTOPT.Text = "nBOOT1";
            groupBox5.Visible = false;
            checkBox_nWDT_DEPSLP.Visible = false;
            checkBox_nWDT_STDBY.Visible = false;
            checkBox_SRAM_Parity.Visible = false;
            EPP_4Bytes_DisplayControl();
        }
        //F425StarterKit
        private void InitOTP2UIandParam_F425()
        {
            // F425 layout: like F421, plus the two watchdog boxes for deep sleep and standby,
            // which InitUSER and checkBoxUSER_MouseClick handle for this series.
            comboBox_FAP.Items.Clear();
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Disable"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable_Level1"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable_Level2"));
            groupBox_EOPB0.Visible = false;
            comboBox_EOPB0.Visible = false;
            comboBox_EOPB0.Items.Clear();

            checkBox_BTOPT.Text = "nBOOT1";
            groupBox5.Visible = false;
            checkBox_nWDT_DEPSLP.Visible = true;
            checkBox_nWDT_STDBY.Visible = true;
            checkBox_SRAM_Parity.Visible = false;
            EPP_4Bytes_DisplayControl();
        }

        //F423StarterKit
        private void InitOTP2UIandParam_F423()
        {
            // F423 layout, the same as F425: three FAP levels, nBOOT1 and both extra watchdog
            // boxes.
            comboBox_FAP.Items.Clear();
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Disable"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable_Level1"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable_Level2"));
            groupBox_EOPB0.Visible = false;
            comboBox_EOPB0.Visible = false;
            comboBox_EOPB0.Items.Clear();

            checkBox_BTOPT.Text = "nBOOT1";
            groupBox5.Visible = false;
            checkBox_nWDT_DEPSLP.Visible = true;
            checkBox_nWDT_STDBY.Visible = true;
            checkBox_SRAM_Parity.Visible = false;
            EPP_4Bytes_DisplayControl();
        }

        //F405StarterKit
        private void InitOTP2UIandParam_F405()
        {
            // F405 layout, the same as F423 and F425.
            comboBox_FAP.Items.Clear();
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Disable"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable_Level1"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable_Level2"));
            groupBox_EOPB0.Visible = false;
            comboBox_EOPB0.Visible = false;
            comboBox_EOPB0.Items.Clear();

            checkBox_BTOPT.Text = "nBOOT1";
            groupBox5.Visible = false;
            checkBox_nWDT_DEPSLP.Visible = true;
            checkBox_nWDT_STDBY.Visible = true;
            checkBox_SRAM_Parity.Visible = false;
            EPP_4Bytes_DisplayControl();
        }

        //L021StarterKit
        private void InitOTP2UIandParam_L021()
        {
            // L021 layout: like F425, and it also shows the SRAM parity box, the only series that
            // does; InitUSER and the check box handler read and write parity only for L021.
            comboBox_FAP.Items.Clear();
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Disable"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable_Level1"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable_Level2"));
            groupBox_EOPB0.Visible = false;
            comboBox_EOPB0.Visible = false;
            comboBox_EOPB0.Items.Clear();

            checkBox_BTOPT.Text = "nBOOT1";
            groupBox5.Visible = false;
            checkBox_nWDT_DEPSLP.Visible = true;
            checkBox_nWDT_STDBY.Visible = true;
            checkBox_SRAM_Parity.Visible = true;
            EPP_4Bytes_DisplayControl();
        }

        //F435/F437
        private void InitOTP2UIandParam_F435_F437()
        {
            // F435 and F437 layout: two FAP entries, the QSPI key caption and eight EPP bytes.
            // EOPB0 lists three sizes, and four smaller ones are added when m_IFlashSize is over
            // 256; list position equals the low bits of EOPB0 as InitEOPB0 maps them.
            comboBox_FAP.Items.Clear();
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Disable"));
            comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable"));

            groupBox_EOPB0.Visible = true;
            comboBox_EOPB0.Items.Clear();
            comboBox_EOPB0.Items.Add("512KB SRAM");
            comboBox_EOPB0.Items.Add("448KB SRAM");
            comboBox_EOPB0.Items.Add("384KB SRAM");
            // The same m_IFlashSize > 256 test picks the 3-bit or the 2-bit EOPB0 encoding in
            // InitEOPB0, SetUserSystemData and the EOPB0 combo handler, so all four places must
            // agree on it.
            if (m_obDevice.m_IFlashSize > 256)
            {
                comboBox_EOPB0.Items.Add("320KB SRAM");
                comboBox_EOPB0.Items.Add("256KB SRAM");
                comboBox_EOPB0.Items.Add("192KB SRAM");
                comboBox_EOPB0.Items.Add("128KB SRAM");
            }

            checkBox_BTOPT.Text = "BTOPT";

            groupBox5.Visible = true;
            groupBox5.Text = CInfoStringName.GetInfoString("OTP2_Key_QSPI_Name_Info");

            checkBox_nWDT_DEPSLP.Visible = true;
            checkBox_nWDT_STDBY.Visible = true;
            checkBox_SRAM_Parity.Visible = false;

            EPP_20Bytes_DisplayControl();
        }


        /// <summary>
        /// Shows label6 and EPP bytes 0 to 3 and hides label5 and bytes 4 to 7; boxes 8 to 19 are
        /// not touched here.
        /// </summary>
        private void EPP_4Bytes_DisplayControl()
        {
            label6.Visible = true;
            textBoxEPP0.Visible = true;
            textBoxEPP1.Visible = true;
            textBoxEPP2.Visible = true;
            textBoxEPP3.Visible = true;

            label5.Visible = false;
            textBoxEPP4.Visible = false;
            textBoxEPP5.Visible = false;
            textBoxEPP6.Visible = false;
            textBoxEPP7.Visible = false;
        }
        /// <summary>
        /// Shows both EPP rows, bytes 0 to 7, for the series whose code fills eight EPP text boxes.
        /// </summary>
        private void EPP_20Bytes_DisplayControl()
        {
            label6.Visible = true;
            textBoxEPP0.Visible = true;
            textBoxEPP1.Visible = true;
            textBoxEPP2.Visible = true;
            textBoxEPP3.Visible = true;

            label5.Visible = true;
            textBoxEPP4.Visible = true;
            textBoxEPP5.Visible = true;
            textBoxEPP6.Visible = true;
            textBoxEPP7.Visible = true;
        }

        /// <summary>
        /// The layout step fills the combo items before InitFAP and InitEOPB0 set SelectedIndex,
        /// because setting an index beyond the item count would throw.
        /// </summary>
        private void Init()
        {
            if (m_obBootLoader != null)
            {
                m_obDevice = m_obBootLoader.m_ObDevice;
                m_obUserSystemData = m_obBootLoader.m_ObUserSystemData;
            }

            // Cleared here as well as in each layout method, so the FAP list never keeps entries
            // from an earlier layout.
            comboBox_FAP.Items.Clear();
            switch (m_obDevice.m_MCUSerials)
            {
                case ShareParameter.MCUSERIALS.AT32F403_1:
                case ShareParameter.MCUSERIALS.AT32F403_2:
                    InitOTP2UIandParam_F403_F403A_F407();
                    break;
                case ShareParameter.MCUSERIALS.AT32F413:
                    InitOTP2UIandParam_F413();
                    break;
                case ShareParameter.MCUSERIALS.AT32F415:
                case ShareParameter.MCUSERIALS.AT32WB415:
                    InitOTP2UIandParam_F415();
                    break;
                case ShareParameter.MCUSERIALS.AT32F407:
                case ShareParameter.MCUSERIALS.AT32F403A:
                    // Only F407 and F403A take the device EOPB0 here; F403_1 and F403_2 keep the
                    // initial 0xFF, and Apply runs its EOPB0 change check only for F403A, F407,
                    // F435 and F437.
                    m_EOPB0_Value = m_obUserSystemData.EOPB0;
                    
                    InitOTP2UIandParam_F403_F403A_F407();
                    break;
                case ShareParameter.MCUSERIALS.AT32F421:
                    InitOTP2UIandParam_F421();
                    break;
                case ShareParameter.MCUSERIALS.AT32F435:
                case ShareParameter.MCUSERIALS.AT32F437:
                    m_EOPB0_Value = m_obUserSystemData.EOPB0;
                    InitOTP2UIandParam_F435_F437();
                    break;
                case ShareParameter.MCUSERIALS.AT32F425:
                    InitOTP2UIandParam_F425();
                    break;
                case ShareParameter.MCUSERIALS.AT32L021:
                    InitOTP2UIandParam_L021();
                    break;
                case ShareParameter.MCUSERIALS.AT32F423:
                    InitOTP2UIandParam_F423();
                    break;
                case ShareParameter.MCUSERIALS.AT32F405:
                    InitOTP2UIandParam_F405();
                    break;
                // Unlisted series get the F403 layout with its two FAP entries.
                default:
                    InitOTP2UIandParam_F403_F403A_F407();
                    break;
            }
            // Fills the sections from the data object; InitEPP also sets up the EPP list itself,
            // which the reload paths later only re-check.
            InitFAP();
            InitUSER();
            InitData();
            InitEPP();
            InitEOPB0();
            InitBANK3KEY();
        }
        /// <summary>
        /// Maps the stored EOPB0 byte to a combo index. For F403, F403A and F407, 0xFF selects
        /// index 1 and any other value selects index 0. F435 and F437 use the low bits, and F413
        /// uses one of two tables picked by m_413MCUMashVersion. Other series set nothing.
        /// </summary>
        private void InitEOPB0()
        {
            ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
            if (m_obUserSystemData != null)
            {
                if (mcuSerials == ShareParameter.MCUSERIALS.AT32F403_1 || mcuSerials == ShareParameter.MCUSERIALS.AT32F403_2 || mcuSerials == ShareParameter.MCUSERIALS.AT32F403A || mcuSerials == ShareParameter.MCUSERIALS.AT32F407)
                {
                    if (m_obUserSystemData.EOPB0 == 0xFF)
                    {
                        comboBox_EOPB0.SelectedIndex = 1;
                    }
                    else
                    {
                        comboBox_EOPB0.SelectedIndex = 0;
                    }
                }
                else if (mcuSerials == ShareParameter.MCUSERIALS.AT32F435 || mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
                {
                    if (m_obDevice.m_IFlashSize > 256)
                    {
                        // Example: EOPB0 = 0xFA gives 0xFA & 0x07 = 2, so "384KB SRAM" is
                        // selected; low bits 6 and 7 both land on the last entry.
                        switch (m_obUserSystemData.EOPB0 & 0x07)
                        {
                            case 0:
                                comboBox_EOPB0.SelectedIndex = 0;
                                break;
                            case 1:
                                comboBox_EOPB0.SelectedIndex = 1;
                                break;
                            case 2:
                                comboBox_EOPB0.SelectedIndex = 2;
                                break;
                            case 3:
                                comboBox_EOPB0.SelectedIndex = 3;
                                break;
                            case 4:
                                comboBox_EOPB0.SelectedIndex = 4;
                                break;
                            case 5:
                                comboBox_EOPB0.SelectedIndex = 5;
                                break;
                            case 6:
                            case 7:
                                comboBox_EOPB0.SelectedIndex = 6;
                                break;
                        }
                    }
                    else
                    {
                        // With the three-entry list only two bits count: 0 selects index 0, 1
                        // selects index 1, and 2 or 3 select index 2.
                        switch (m_obUserSystemData.EOPB0 & 0x03)
                        {
                            case 0:
                                comboBox_EOPB0.SelectedIndex = 0;
                                break;
                            case 1:
                                comboBox_EOPB0.SelectedIndex = 1;
                                break;                            
                            case 2:
                            case 3:
                                comboBox_EOPB0.SelectedIndex = 2;
                                break;
                        }
                    }
                }
                else if (mcuSerials == ShareParameter.MCUSERIALS.AT32F413)
                {
                    // Version 0 table: low bits 0, 1 and 3 select indices 0, 1 and 2; low bits 2
                    // match nothing, so the earlier index stays.
                    if (m_413MCUMashVersion == 0)
                    { 
                        if (((m_obUserSystemData.EOPB0) & 0x03) == 0)
                        {
                            comboBox_EOPB0.SelectedIndex = 0;
                        }
                        else if (((m_obUserSystemData.EOPB0) & 0x03) == 1)
                        {
                            comboBox_EOPB0.SelectedIndex = 1;
                        }
                        else if (((m_obUserSystemData.EOPB0) & 0x03) == 0x03)
                        {
                            comboBox_EOPB0.SelectedIndex = 2;
                        }
                    }
                    else
                    {
                        // Non-zero version table: low bits 0 or 2 select index 0, 3 selects index
                        // 1 and 1 selects index 2, the reverse of what the combo handler writes
                        // (0xFE, 0xFF, 0xFD).
                        if ((m_obUserSystemData.EOPB0 & 0x03) == 2 ||
                            (m_obUserSystemData.EOPB0 & 0x03) == 0)
                        {
                            comboBox_EOPB0.SelectedIndex = 0;
                        }
                        else if ((m_obUserSystemData.EOPB0 & 0x03) == 3)
                        {
                            comboBox_EOPB0.SelectedIndex = 1;
                        }
                        else if ((m_obUserSystemData.EOPB0 & 0x03) == 1)
                        {
                            comboBox_EOPB0.SelectedIndex = 2;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shows the eight bank key bytes as two hex digits each, only for the series whose layout
        /// shows the key group; other series keep whatever text the boxes already hold.
        /// </summary>
        private void InitBANK3KEY()
        {
            ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
            if (mcuSerials == ShareParameter.MCUSERIALS.AT32F403_1 ||
                mcuSerials == ShareParameter.MCUSERIALS.AT32F403_2 ||
                mcuSerials == ShareParameter.MCUSERIALS.AT32F407 ||
                mcuSerials == ShareParameter.MCUSERIALS.AT32F403A ||
                mcuSerials == ShareParameter.MCUSERIALS.AT32F413 ||
                mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
            { 
                if (m_obUserSystemData != null)
                {
                    textBox_SPIMKey0.Text = m_obUserSystemData.BANK3KEY0.ToString("X2");
                    textBox_SPIMKey1.Text = m_obUserSystemData.BANK3KEY1.ToString("X2");
                    textBox_SPIMKey2.Text = m_obUserSystemData.BANK3KEY2.ToString("X2");
                    textBox_SPIMKey3.Text = m_obUserSystemData.BANK3KEY3.ToString("X2");
                    textBox_SPIMKey4.Text = m_obUserSystemData.BANK3KEY4.ToString("X2");
                    textBox_SPIMKey5.Text = m_obUserSystemData.BANK3KEY5.ToString("X2");
                    textBox_SPIMKey6.Text = m_obUserSystemData.BANK3KEY6.ToString("X2");
                    textBox_SPIMKey7.Text = m_obUserSystemData.BANK3KEY7.ToString("X2");
                }
            }
        }
        /// <summary>
        /// Shows the raw FAP byte and maps it to a combo index: for three-level series 0xA5 gives
        /// 0, 0xCC gives 2 and any other value gives 1; for the rest 0xA5 gives 0 and anything else
        /// gives 1.
        /// </summary>
        private void InitFAP()
        {
            if (m_obUserSystemData != null)
            {
                textBoxFAP.Text = m_obUserSystemData.FAP.ToString("X2");
                //for F415StarterKit/F421StarterKit
                ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
                if (mcuSerials == ShareParameter.MCUSERIALS.AT32F415 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F421 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F425 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32L021 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32WB415 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F423 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F405)
                {
                    // Example: FAP = 0x00 on F421 matches neither 0xA5 nor 0xCC, so index 1 is
                    // selected, and the block below then disables Load and Apply.
                    if (m_obUserSystemData.FAP == 0xA5)
                    {
                        comboBox_FAP.SelectedIndex = 0;
                    }
                    else if (m_obUserSystemData.FAP == 0xCC)
                    {
                        comboBox_FAP.SelectedIndex = 2;
                    }
                    else
                    {
                        comboBox_FAP.SelectedIndex = 1;
                    }
                }
                //for The other AT32 chip
                else if (mcuSerials == ShareParameter.MCUSERIALS.AT32F403_1 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F403_2 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F403A ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F413 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F407 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
                {
                    if (m_obUserSystemData.FAP == 0xA5)
                    {
                        comboBox_FAP.SelectedIndex = 0;
                    }
                    else
                    {
                        comboBox_FAP.SelectedIndex = 1;
                    }
                }
                else
                {
                    if (m_obUserSystemData.FAP == 0xA5)
                    {
                        comboBox_FAP.SelectedIndex = 0;
                    }
                    else
                    {
                        comboBox_FAP.SelectedIndex = 1;
                    }
                }

                // Load and Apply are usable only while index 0 is selected; the FAP combo handler
                // applies the same rule after a user change.
                if (comboBox_FAP.SelectedIndex == 1 ||
                    comboBox_FAP.SelectedIndex == 2)
                {
                    buttonLoad.Enabled = false;
                    buttonApply.Enabled = false;
                }
                else
                {
                    buttonLoad.Enabled = true;
                    buttonApply.Enabled = true;
                }

            }
        }

        /// <summary>
        /// Each check box shows the inverse of its flag, so a set flag leaves its box unchecked.
        /// checkBoxUSER_MouseClick inverts again when writing back, so a read followed by a write
        /// keeps the bits.
        /// </summary>
        private void InitUSER()
        {
            if (m_obUserSystemData != null)
            {
                textBoxUSER.Text = m_obUserSystemData.SSB.ToString("X2");
                checkBox_nWDT_ATO_EN.Checked = !m_obUserSystemData.m_BnWDT_ATO_EN;
                checkBox_nDEPSLP_RST.Checked = !m_obUserSystemData.m_BnDEPSLP_RST;
                checkBox_nSTDBY_RST.Checked = !m_obUserSystemData.m_BnSTDBY_RST;
                // The boot option box, labelled BTOPT or nBOOT1 depending on the series, is driven
                // by the m_BBFB2 flag.
                checkBox_BTOPT.Checked = !m_obUserSystemData.m_BBFB2;
                ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
                // Only these series read the two watchdog sleep and standby flags; for the others
                // the boxes are hidden and keep their old state.
                if (mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F437 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F425 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32L021 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F423 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F405)
                {
                    checkBox_nWDT_DEPSLP.Checked = !m_obUserSystemData.m_BnWDT_DEPSLP;
                    checkBox_nWDT_STDBY.Checked = !m_obUserSystemData.m_BnWDT_STDBY;
                }
                if (mcuSerials == ShareParameter.MCUSERIALS.AT32L021)
                {
                    checkBox_SRAM_Parity.Checked = !m_obUserSystemData.m_SRAM_Parity;
                }
            }
        }
        /// <summary>
        /// Rebuilds the DATA grid from the data object's DATA bytes; nothing changes when there is
        /// no data object.
        /// </summary>
        private void InitData()
        {
            if (m_obUserSystemData != null)
                InitDataTable(dataGridView_W, m_obUserSystemData.DATA, header0);
        }
        /// <summary>
        /// Sets up the EPP sector list: check boxes on, a column removed, the bank-3 size, items
        /// built from the boot loader and the item-checked callback. It then checks the protected
        /// sectors. The reload paths later skip this setup and only reset and re-check the items.
        /// </summary>
        private void InitEPP()
        {
            if (m_obUserSystemData != null)
            {
                mapingListEPP.CheckBoxes = true;
                mapingListEPP.RemoveColumnR();
                mapingListEPP.SetBank3Size(m_Bank3Szie);       
                mapingListEPP.AddItems(m_obBootLoader);
                mapingListEPP.SetItemCheckedDelegate(EPPListItemChecked);
                // GetEPPMapSectorIndex receives the list's item count, so the returned indices are
                // built for the list as it now stands.
                mapingListEPP.Check(m_obUserSystemData.GetEPPMapSectorIndex(mapingListEPP.GetItemsNum()), true);
                //for F435StarterKit
                ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
                // F435 and F437 fill eight EPP boxes, matching EPP_20Bytes_DisplayControl; the
                // other series fill four.
                if (mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
                {
                    textBoxEPP0.Text = m_obUserSystemData.EPP[0].ToString("X2");
                    textBoxEPP1.Text = m_obUserSystemData.EPP[1].ToString("X2");
                    textBoxEPP2.Text = m_obUserSystemData.EPP[2].ToString("X2");
                    textBoxEPP3.Text = m_obUserSystemData.EPP[3].ToString("X2");
                    textBoxEPP4.Text = m_obUserSystemData.EPP[4].ToString("X2");
                    textBoxEPP5.Text = m_obUserSystemData.EPP[5].ToString("X2");
                    textBoxEPP6.Text = m_obUserSystemData.EPP[6].ToString("X2");
                    textBoxEPP7.Text = m_obUserSystemData.EPP[7].ToString("X2");
                }
                else
                {
                    textBoxEPP0.Text = m_obUserSystemData.EPP[0].ToString("X2");
                    textBoxEPP1.Text = m_obUserSystemData.EPP[1].ToString("X2");
                    textBoxEPP2.Text = m_obUserSystemData.EPP[2].ToString("X2");
                    textBoxEPP3.Text = m_obUserSystemData.EPP[3].ToString("X2");
                }
  
                // Select-all reflects whether every sector is protected, and bank 3 is counted
                // only when m_Bank3Szie is non-zero.
                checkBoxSelectAll.Checked = m_obUserSystemData.GetAllSectorsISEPPStatus(m_Bank3Szie != 0);
            }
        }
        /// <summary>
        /// Reads the data block from the device. When the call returns 0 it takes the boot loader's
        /// current data object, refreshes every section and reports success; any other return shows
        /// an error and leaves the controls as they were.
        /// </summary>
        private void GetUserSystemData()
        {
            if (m_obBootLoader != null)
            {
                if (m_obBootLoader.GetUserSystemData() == 0)
                {
                    m_obUserSystemData = m_obBootLoader.m_ObUserSystemData;
                    ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
                    if (mcuSerials == ShareParameter.MCUSERIALS.AT32F403A ||
                        mcuSerials == ShareParameter.MCUSERIALS.AT32F407 ||
                        mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                        mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
                    {
                        // Reloading from the device resets the EOPB0 baseline, so the next Apply
                        // compares against what the device now holds.
                        m_EOPB0_Value = m_obUserSystemData.EOPB0;
                    }
                    InitFAP();
                    InitUSER();
                    InitData();
                    InitEOPB0();
                    InitBANK3KEY();
                    // Every item is unchecked first because Check only sets the returned indices;
                    // without this, sectors that are no longer protected would stay ticked.
                    mapingListEPP.CheckAll(false);
                    mapingListEPP.Check(m_obUserSystemData.GetEPPMapSectorIndex(mapingListEPP.GetItemsNum()), true);
                    //f435
                    if (mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                        mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
                    {
                        textBoxEPP0.Text = m_obUserSystemData.EPP[0].ToString("X2");
                        textBoxEPP1.Text = m_obUserSystemData.EPP[1].ToString("X2");
                        textBoxEPP2.Text = m_obUserSystemData.EPP[2].ToString("X2");
                        textBoxEPP3.Text = m_obUserSystemData.EPP[3].ToString("X2");
                        textBoxEPP4.Text = m_obUserSystemData.EPP[4].ToString("X2");
                        textBoxEPP5.Text = m_obUserSystemData.EPP[5].ToString("X2");
                        textBoxEPP6.Text = m_obUserSystemData.EPP[6].ToString("X2");
                        textBoxEPP7.Text = m_obUserSystemData.EPP[7].ToString("X2");
                    }
                    else
                    {
                        textBoxEPP0.Text = m_obUserSystemData.EPP[0].ToString("X2");
                        textBoxEPP1.Text = m_obUserSystemData.EPP[1].ToString("X2");
                        textBoxEPP2.Text = m_obUserSystemData.EPP[2].ToString("X2");
                        textBoxEPP3.Text = m_obUserSystemData.EPP[3].ToString("X2");
                    }
                    // Runs after the check states are final, so the list's W values come from the
                    // new protection state.
                    mapingListEPP.RefreshIteamWValue();
                    MessageBox.Show(
                        CInfoStringName.GetInfoString("Info_UserSystemData_Operation_Succeed"),
                        CInfoStringName.GetInfoString("Messagebox_Confirm_Info"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                    checkBoxSelectAll.Checked = m_obUserSystemData.GetAllSectorsISEPPStatus(m_Bank3Szie != 0);
                }
                else
                {
                    MessageBox.Show(
                        CInfoStringName.GetInfoString("Info_UserSystemData_Operation_Failed"),
                        CInfoStringName.GetInfoString("Messagebox_Error_Info"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Series without a key group pass at once. The others need all eight key boxes non-empty;
        /// the first empty box stops the check and its label text, in quotes, starts the warning.
        /// </summary>
        private bool ParamCheck()
        {
            ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
            if (mcuSerials == ShareParameter.MCUSERIALS.AT32F415 ||
                mcuSerials == ShareParameter.MCUSERIALS.AT32WB415 ||
                mcuSerials == ShareParameter.MCUSERIALS.AT32F421 ||
                mcuSerials == ShareParameter.MCUSERIALS.AT32F425 ||
                mcuSerials == ShareParameter.MCUSERIALS.AT32L021 ||
                mcuSerials == ShareParameter.MCUSERIALS.AT32F423 ||
                mcuSerials == ShareParameter.MCUSERIALS.AT32F405)
            {
                return true;
            }
            if (String.IsNullOrEmpty(textBox_SPIMKey0.Text))
            {
                MessageBox.Show("\"" + label_SPIMKey0.Text + "\"" + CInfoStringName.GetInfoString("Input_Null_Info"),
                    CInfoStringName.GetInfoString("Messagebox_Warning_Info"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }
            if (String.IsNullOrEmpty(textBox_SPIMKey1.Text))
            {
                MessageBox.Show("\"" + label_SPIMKey1.Text + "\"" + CInfoStringName.GetInfoString("Input_Null_Info"),
                    CInfoStringName.GetInfoString("Messagebox_Warning_Info"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }
            if (String.IsNullOrEmpty(textBox_SPIMKey2.Text))
            {
                MessageBox.Show("\"" + label_SPIMKey2.Text + "\"" + CInfoStringName.GetInfoString("Input_Null_Info"),
                    CInfoStringName.GetInfoString("Messagebox_Warning_Info"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }
            if (String.IsNullOrEmpty(textBox_SPIMKey3.Text))
            {
                MessageBox.Show("\"" + label_SPIMKey3.Text + "\"" + CInfoStringName.GetInfoString("Input_Null_Info"),
                    CInfoStringName.GetInfoString("Messagebox_Warning_Info"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }
            if (String.IsNullOrEmpty(textBox_SPIMKey4.Text))
            {
                MessageBox.Show("\"" + label_SPIMKey4.Text + "\"" + CInfoStringName.GetInfoString("Input_Null_Info"),
                    CInfoStringName.GetInfoString("Messagebox_Warning_Info"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }
            if (String.IsNullOrEmpty(textBox_SPIMKey5.Text))
            {
                MessageBox.Show("\"" + label_SPIMKey5.Text + "\"" + CInfoStringName.GetInfoString("Input_Null_Info"),
                    CInfoStringName.GetInfoString("Messagebox_Warning_Info"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }
            if (String.IsNullOrEmpty(textBox_SPIMKey6.Text))
            {
                MessageBox.Show("\"" + label_SPIMKey6.Text + "\"" + CInfoStringName.GetInfoString("Input_Null_Info"),
                    CInfoStringName.GetInfoString("Messagebox_Warning_Info"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }
            if (String.IsNullOrEmpty(textBox_SPIMKey7.Text))
            {
                MessageBox.Show("\"" + label_SPIMKey7.Text + "\"" + CInfoStringName.GetInfoString("Input_Null_Info"),
                    CInfoStringName.GetInfoString("Messagebox_Warning_Info"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Apply path: validate the keys, copy the grid and keys into the data object, stop if the
        /// EOPB0 change is refused, then write the whole block to the device through the boot
        /// loader.
        /// </summary>
        private void SetUserSystemData()
        {
            if (!ParamCheck())
            {
                return;
            }
            ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
            if (m_obUserSystemData != null)
            {
                byte[] optionData = null;
                // Empty grid cells become 0xFF, and the byte count is a multiple of eight (see
                // GetDataTable); SetData receives that padded array.
                GetDataTable(dataGridView_W, out optionData);
                if (optionData != null)
                {
                    m_obUserSystemData.SetData(optionData);
                }

                if (mcuSerials == ShareParameter.MCUSERIALS.AT32F403_1 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F403_2 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F407 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F403A ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F413 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
                {
                    // Each box is parsed as base 16; the key filter lets only hex digits in, but
                    // more than two digits with a value above FF make Convert.ToByte throw
                    // OverflowException.
                    m_obUserSystemData.SetBANK3KEY0(Convert.ToByte(textBox_SPIMKey0.Text,16));
                    m_obUserSystemData.SetBANK3KEY1(Convert.ToByte(textBox_SPIMKey1.Text, 16));
                    m_obUserSystemData.SetBANK3KEY2(Convert.ToByte(textBox_SPIMKey2.Text, 16));
                    m_obUserSystemData.SetBANK3KEY3(Convert.ToByte(textBox_SPIMKey3.Text, 16));
                    m_obUserSystemData.SetBANK3KEY4(Convert.ToByte(textBox_SPIMKey4.Text, 16));
                    m_obUserSystemData.SetBANK3KEY5(Convert.ToByte(textBox_SPIMKey5.Text, 16));
                    m_obUserSystemData.SetBANK3KEY6(Convert.ToByte(textBox_SPIMKey6.Text, 16));
                    m_obUserSystemData.SetBANK3KEY7(Convert.ToByte(textBox_SPIMKey7.Text, 16));
                }
            }
            // A changed EOPB0 choice on F403A or F407 is allowed only when SLIB status bit 3 is
            // clear. A change means index 0 with bit 0 set, or index 1 with bit 0 clear; for
            // example m_EOPB0_Value = 0xFF with index 0 counts as a change.
            if (mcuSerials == ShareParameter.MCUSERIALS.AT32F403A ||
                mcuSerials == ShareParameter.MCUSERIALS.AT32F407)
            {
                if ((comboBox_EOPB0.SelectedIndex == 0 && (m_EOPB0_Value & 0x01) == 0x01) ||
                    (comboBox_EOPB0.SelectedIndex == 1 && ((m_EOPB0_Value & 0x01) == 0x00)))
                {
                    uint efc = 0;
                    uint result = 0;
                    uint size = 0;
                    // A non-zero status return ends Apply with no message and no write.
                    if (ATBLLIB.ATBL_GetSlibStatus(m_obBootLoader.m_hHandle, out efc, out result, out size) == 0)
                    {
                        // Example: efc = 0x08 gives (0x08 >> 3) & 0x01 = 1, so the error is shown
                        // and nothing is written.
                        efc = (efc >> 3) & 0x01;
                        if (efc == 0x01)//EFC
                        {
                            MessageBox.Show(
                            CInfoStringName.GetInfoString("AT403A_EOPB0_Notset_Info"),
                            CInfoStringName.GetInfoString("Messagebox_Error_Info"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else if (mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
            {
                // Same guard for F435 and F437: bIsNeedJudge is set when the chosen index differs
                // from the baseline's low bits, folded as InitEOPB0 folds them (6 or 7, or 2 or 3,
                // count as the last entry).
                bool bIsNeedJudge = false;
                if (m_obDevice.m_IFlashSize > 256)
                {
                    if ((comboBox_EOPB0.SelectedIndex == 0 && (m_EOPB0_Value & 0x07) != 0) ||
                        (comboBox_EOPB0.SelectedIndex == 1 && (m_EOPB0_Value & 0x07) != 1) ||
                        (comboBox_EOPB0.SelectedIndex == 2 && (m_EOPB0_Value & 0x07) != 2) ||
                        (comboBox_EOPB0.SelectedIndex == 3 && (m_EOPB0_Value & 0x07) != 3) ||
                        (comboBox_EOPB0.SelectedIndex == 4 && (m_EOPB0_Value & 0x07) != 4) ||
                        (comboBox_EOPB0.SelectedIndex == 5 && (m_EOPB0_Value & 0x07) != 5) ||
                        (comboBox_EOPB0.SelectedIndex == 6 && ((m_EOPB0_Value & 0x07) != 6 && (m_EOPB0_Value & 0x07) != 7))
                        )
                    {
                        bIsNeedJudge = true;
                    }
                }
                else
                {
                    if ((comboBox_EOPB0.SelectedIndex == 0 && (m_EOPB0_Value & 0x03) != 0) ||
                    (comboBox_EOPB0.SelectedIndex == 1 && (m_EOPB0_Value & 0x03) != 1) ||
                    (comboBox_EOPB0.SelectedIndex == 2 && ((m_EOPB0_Value & 0x03) != 2 && (m_EOPB0_Value & 0x03) != 3))
                    )
                    {
                        bIsNeedJudge = true;
                    }
                }
                if (bIsNeedJudge)
                {
                    uint efc = 0;
                    uint result = 0;
                    uint size = 0;
                    uint sram = 0;
                    // The extended status call has the same bit-3 test and stops Apply the same
                    // way, with a message when the bit is set and silently when the call fails.
                    if (ATBLLIB.ATBL_GetSlibStatus_Ex(m_obBootLoader.m_hHandle, out efc, out result, out size, out sram) == 0)
                    {
                        efc = (efc >> 3) & 0x01;
                        if (efc == 0x01)//EFC
                        {
                            MessageBox.Show(
                            CInfoStringName.GetInfoString("AT403A_EOPB0_Notset_Info"),
                            CInfoStringName.GetInfoString("Messagebox_Error_Info"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                 }
            }
            if (m_obBootLoader != null)
            {
                // A zero return means the device accepted the block; the EOPB0 baseline and the
                // EPP check states are then refreshed from the data object.
                if (m_obBootLoader.SetUserSystemData() == 0)
                {
                    if (mcuSerials == ShareParameter.MCUSERIALS.AT32F403A ||
                        mcuSerials == ShareParameter.MCUSERIALS.AT32F407 ||
                        mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                        mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
                    {
                        m_EOPB0_Value = m_obUserSystemData.EOPB0;
                    }
                    mapingListEPP.CheckAll(false);
                    mapingListEPP.Check(m_obUserSystemData.GetEPPMapSectorIndex(mapingListEPP.GetItemsNum()), true);
                    mapingListEPP.RefreshIteamWValue();
                    MessageBox.Show(
                        CInfoStringName.GetInfoString("Info_UserSystemData_Operation_Succeed"),
                        CInfoStringName.GetInfoString("Messagebox_Confirm_Info"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show(
                        CInfoStringName.GetInfoString("Info_UserSystemData_Operation_Failed"),
                        CInfoStringName.GetInfoString("Messagebox_Error_Info"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Asks for an output path with .bin as the first filter; returns null when the dialog is
        /// cancelled, and SavetoFile then stops.
        /// </summary>
        public string SaveFileDialog()
        {
            SaveFileDialog sFileDialog = new SaveFileDialog();
            sFileDialog.Filter = "Bin Files(*.bin)|*.bin|Hex Files(*.hex)|*.hex|S Files(*.s19)|*.s19|S Files(*.srec)|*.srec";
            sFileDialog.RestoreDirectory = true;
            sFileDialog.FilterIndex = 1;
            if (sFileDialog.ShowDialog() == DialogResult.OK)
            {
                return sFileDialog.FileName;
            }
            return null;
        }
        /// <summary>
        /// Asks for an input path with "All files" as the first filter; returns null when
        /// cancelled.
        /// </summary>
        public string LoadFileDialog()
        {
            OpenFileDialog dlgFile = new OpenFileDialog();
            dlgFile.Filter = "All FIles(*.*)|*.*|Bin Files(*.bin)|*.bin|Hex Files(*.hex)|*.hex|S Files(*.srec,*.s19)|*.srec;*.s19";
            dlgFile.RestoreDirectory = true;
            dlgFile.FilterIndex = 1;
            if (dlgFile.ShowDialog() == DialogResult.OK)
            {
                return dlgFile.FileName;
            }
            return null;
        }
        /// <summary>
        /// Like Apply, but the block is written to a file instead of the device: keys validated,
        /// grid and keys copied into the data object, no EOPB0 guard, and m_EOPB0_Value is left
        /// unchanged.
        /// </summary>
        private void SavetoFile()
        {
            if (!ParamCheck())
            {
                return;
            }
            string filepath = SaveFileDialog();
            if (filepath == null)
            {
                return;
            }
            ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
            if (m_obUserSystemData != null)
            {
                byte[] optionData = null;
                GetDataTable(dataGridView_W, out optionData);
                if (optionData != null)
                {
                    m_obUserSystemData.SetData(optionData);
                }

                if (mcuSerials == ShareParameter.MCUSERIALS.AT32F403_1 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F403_2 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F407 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F403A ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F413 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
                {
                    m_obUserSystemData.SetBANK3KEY0(Convert.ToByte(textBox_SPIMKey0.Text, 16));
                    m_obUserSystemData.SetBANK3KEY1(Convert.ToByte(textBox_SPIMKey1.Text, 16));
                    m_obUserSystemData.SetBANK3KEY2(Convert.ToByte(textBox_SPIMKey2.Text, 16));
                    m_obUserSystemData.SetBANK3KEY3(Convert.ToByte(textBox_SPIMKey3.Text, 16));
                    m_obUserSystemData.SetBANK3KEY4(Convert.ToByte(textBox_SPIMKey4.Text, 16));
                    m_obUserSystemData.SetBANK3KEY5(Convert.ToByte(textBox_SPIMKey5.Text, 16));
                    m_obUserSystemData.SetBANK3KEY6(Convert.ToByte(textBox_SPIMKey6.Text, 16));
                    m_obUserSystemData.SetBANK3KEY7(Convert.ToByte(textBox_SPIMKey7.Text, 16));
                }
            }
            if (m_obBootLoader != null)
            {
                if (m_obBootLoader.SaveUserSystemDatatoFile(filepath) == 0)
                {
                    // After a successful save, only the EPP check states are refreshed; the other
                    // controls already match the data object.
                    mapingListEPP.CheckAll(false);
                    mapingListEPP.Check(m_obUserSystemData.GetEPPMapSectorIndex(mapingListEPP.GetItemsNum()), true);   
                    MessageBox.Show(
                        CInfoStringName.GetInfoString("Info_UserSystemData_Save_Succeed"),
                        CInfoStringName.GetInfoString("Messagebox_Confirm_Info"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show(
                        CInfoStringName.GetInfoString("Info_UserSystemData_Save_Failed"),
                        CInfoStringName.GetInfoString("Messagebox_Error_Info"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Loads the whole block from a file and refreshes every section like a device read.
        /// m_EOPB0_Value is not updated here, so Apply still compares the EOPB0 choice with the
        /// value last taken from the device.
        /// </summary>
        private void LoadFromFile()
        {
            string filepath = LoadFileDialog();
            if (filepath == null)
            {
                return;
            }
            if (m_obBootLoader != null)
            {
                if (m_obBootLoader.LoadUserSystemDataFromFile(filepath) == 0)
                {
                    m_obUserSystemData = m_obBootLoader.m_ObUserSystemData;
                    InitFAP();
                    InitUSER();
                    InitData();
                    InitEOPB0();
                    InitBANK3KEY();
                    mapingListEPP.CheckAll(false);
                    mapingListEPP.Check(m_obUserSystemData.GetEPPMapSectorIndex(mapingListEPP.GetItemsNum()), true);   
                    ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
                    if (mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                        mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
                    {
                        textBoxEPP0.Text = m_obUserSystemData.EPP[0].ToString("X2");
                        textBoxEPP1.Text = m_obUserSystemData.EPP[1].ToString("X2");
                        textBoxEPP2.Text = m_obUserSystemData.EPP[2].ToString("X2");
                        textBoxEPP3.Text = m_obUserSystemData.EPP[3].ToString("X2");
                        textBoxEPP4.Text = m_obUserSystemData.EPP[4].ToString("X2");
                        textBoxEPP5.Text = m_obUserSystemData.EPP[5].ToString("X2");
                        textBoxEPP6.Text = m_obUserSystemData.EPP[6].ToString("X2");
                        textBoxEPP7.Text = m_obUserSystemData.EPP[7].ToString("X2");
                    }
                    else
                    {
                        textBoxEPP0.Text = m_obUserSystemData.EPP[0].ToString("X2");
                        textBoxEPP1.Text = m_obUserSystemData.EPP[1].ToString("X2");
                        textBoxEPP2.Text = m_obUserSystemData.EPP[2].ToString("X2");
                        textBoxEPP3.Text = m_obUserSystemData.EPP[3].ToString("X2");
                    }
                    checkBoxSelectAll.Checked = m_obUserSystemData.GetAllSectorsISEPPStatus(m_Bank3Szie != 0);
                    mapingListEPP.RefreshIteamWValue();
                    MessageBox.Show(
                        CInfoStringName.GetInfoString("Info_UserSystemData_Operation_Succeed"),
                        CInfoStringName.GetInfoString("Messagebox_Confirm_Info"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show(
                        CInfoStringName.GetInfoString("Info_UserSystemData_Operation_Failed"),
                        CInfoStringName.GetInfoString("Messagebox_Error_Info"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }
        /// <summary>
        /// Returns to the operation page, or to the connection page when the boot loader has jumped
        /// to the user program or reports that it needs a reconnect.
        /// </summary>
        private void buttonBack_Click(object sender, EventArgs e)
        {
            FormMain.ChildFormType intendedForm = FormMain.ChildFormType.OPERATION;
            if (m_obBootLoader != null)
            {
                if ((m_obBootLoader.m_bHasJumpToUserProgram == true) || (m_obBootLoader.IsNeedReeonnect()))
                {
                    intendedForm = FormMain.ChildFormType.CONNECTION;
                }
            }
            if (m_obMainForm != null)
            {
                m_obMainForm.SetChildForm(intendedForm);
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            m_obMainForm.CloseForm();
        }

        /// <summary>
        /// Key filter for the key boxes and grid cells: the key is upper-cased and searched in the
        /// allowed set of hex digits and backspace, and anything not found is swallowed. Example:
        /// 'g' becomes 'G', which is not found, so the key is dropped.
        /// </summary>
        private void textBoxData_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = "0123456789ABCDEFabcdef\b".IndexOf(Char.ToUpper(e.KeyChar)) < 0;
        }

        private void textBoxData_TextChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Disabled by InitFAP and the FAP handler whenever an enabled protection level is
        /// selected.
        /// </summary>
        private void buttonLoad_Click(object sender, EventArgs e)
        {
            GetUserSystemData();
        }

        /// <summary>
        /// A boot loader that needs a reconnect sends the user to the connection page after a
        /// warning, and nothing is written.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            CBootLoader obBootLoader = null;
            if (m_obCCom != null)
            {
                obBootLoader = m_obCCom.m_ObBootLoader;
            }
            else
            {
                return;
            }
            if ((obBootLoader.IsNeedReeonnect() == true) && m_obMainForm != null)
            {
                MessageBox.Show(
                    CInfoStringName.GetInfoString("Disconnect_Error_Info"),
                    CInfoStringName.GetInfoString("Messagebox_Warning_Info"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                m_obMainForm.SetChildForm(FormMain.ChildFormType.CONNECTION);
                return;
            }
            SetUserSystemData();
        }

        /// <summary>
        /// Saving to a file passes through the same reconnect check as Apply, although it writes no
        /// device data.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            CBootLoader obBootLoader = null;
            if (m_obCCom != null)
            {
                obBootLoader = m_obCCom.m_ObBootLoader;
            }
            else
            {
                return;
            }
            if ((obBootLoader.IsNeedReeonnect() == true) && m_obMainForm != null)
            {
                MessageBox.Show(
                    CInfoStringName.GetInfoString("Disconnect_Error_Info"),
                    CInfoStringName.GetInfoString("Messagebox_Warning_Info"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                m_obMainForm.SetChildForm(FormMain.ChildFormType.CONNECTION);
                return;
            }
            SavetoFile();
        }

        /// <summary>
        /// Shared by all seven option boxes: rebuilds SSB from every box, inverting each one.
        /// Series without the watchdog sleep boxes or the parity box pass true for those bits, so
        /// hidden boxes never change SSB. MouseClick is not raised when InitUSER sets Checked, so a
        /// refresh never writes back.
        /// </summary>
        private void checkBoxUSER_MouseClick(object sender, MouseEventArgs e)
        {
            if (m_obUserSystemData != null)
            {
                ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
                if (mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F437 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F425 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F423 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F405)
                {
                    m_obUserSystemData.SetSSB(!checkBox_nWDT_ATO_EN.Checked,
                        !checkBox_nDEPSLP_RST.Checked,
                        !checkBox_nSTDBY_RST.Checked,
                        !checkBox_BTOPT.Checked,
                        !checkBox_nWDT_DEPSLP.Checked,
                        !checkBox_nWDT_STDBY.Checked,
                        true);
                }
                else if (mcuSerials == ShareParameter.MCUSERIALS.AT32L021)
                {
                    m_obUserSystemData.SetSSB(!checkBox_nWDT_ATO_EN.Checked,
                        !checkBox_nDEPSLP_RST.Checked,
                        !checkBox_nSTDBY_RST.Checked,
                        !checkBox_BTOPT.Checked,
                        !checkBox_nWDT_DEPSLP.Checked,
                        !checkBox_nWDT_STDBY.Checked,
                        !checkBox_SRAM_Parity.Checked);
                }
                else
                {
                    m_obUserSystemData.SetSSB(!checkBox_nWDT_ATO_EN.Checked,
                        !checkBox_nDEPSLP_RST.Checked,
                        !checkBox_nSTDBY_RST.Checked,
                        !checkBox_BTOPT.Checked,
                        true,
                        true,true);
                }
                // Shows the SSB byte that SetSSB produced, as two hex digits.
                textBoxUSER.Text = m_obUserSystemData.SSB.ToString("X2");
            }

        }
        //EPPChanged
        public void EPPListItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Item-checked callback registered by InitEPP: sets or clears the EPP bit for the
            // item's index, then refreshes the EPP bytes, the select-all box and the list's W
            // values.
            if (m_obUserSystemData != null)
            {
                m_obUserSystemData.SetEPP(e.Item.Index, e.Item.Checked);

                //for F435StarterKit
                ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
                if (mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
                {
                    textBoxEPP0.Text = m_obUserSystemData.EPP[0].ToString("X2");
                    textBoxEPP1.Text = m_obUserSystemData.EPP[1].ToString("X2");
                    textBoxEPP2.Text = m_obUserSystemData.EPP[2].ToString("X2");
                    textBoxEPP3.Text = m_obUserSystemData.EPP[3].ToString("X2");
                    textBoxEPP4.Text = m_obUserSystemData.EPP[4].ToString("X2");
                    textBoxEPP5.Text = m_obUserSystemData.EPP[5].ToString("X2");
                    textBoxEPP6.Text = m_obUserSystemData.EPP[6].ToString("X2");
                    textBoxEPP7.Text = m_obUserSystemData.EPP[7].ToString("X2");
                }
                else
                {
                    textBoxEPP0.Text = m_obUserSystemData.EPP[0].ToString("X2");
                    textBoxEPP1.Text = m_obUserSystemData.EPP[1].ToString("X2");
                    textBoxEPP2.Text = m_obUserSystemData.EPP[2].ToString("X2");
                    textBoxEPP3.Text = m_obUserSystemData.EPP[3].ToString("X2");
                }
            }

            checkBoxSelectAll.Checked = m_obUserSystemData.GetAllSectorsISEPPStatus(m_Bank3Szie != 0);

            mapingListEPP.RefreshIteamWValue();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Applies the select-all box's state to every list item and to the data object; bank 3 is
        /// included in SetEPP only when m_Bank3Szie is non-zero.
        /// </summary>
        private void checkBoxSelectAll_MouseClick(object sender, MouseEventArgs e)
        {
            mapingListEPP.CheckAll(checkBoxSelectAll.Checked);
            if (m_obUserSystemData != null)
            {
                m_obUserSystemData.SetEPP(checkBoxSelectAll.Checked, m_Bank3Szie != 0);
                ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
                if (mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
                {
                    textBoxEPP0.Text = m_obUserSystemData.EPP[0].ToString("X2");
                    textBoxEPP1.Text = m_obUserSystemData.EPP[1].ToString("X2");
                    textBoxEPP2.Text = m_obUserSystemData.EPP[2].ToString("X2");
                    textBoxEPP3.Text = m_obUserSystemData.EPP[3].ToString("X2");
                    textBoxEPP4.Text = m_obUserSystemData.EPP[4].ToString("X2");
                    textBoxEPP5.Text = m_obUserSystemData.EPP[5].ToString("X2");
                    textBoxEPP6.Text = m_obUserSystemData.EPP[6].ToString("X2");
                    textBoxEPP7.Text = m_obUserSystemData.EPP[7].ToString("X2");
                }
                else
                {
                    textBoxEPP0.Text = m_obUserSystemData.EPP[0].ToString("X2");
                    textBoxEPP1.Text = m_obUserSystemData.EPP[1].ToString("X2");
                    textBoxEPP2.Text = m_obUserSystemData.EPP[2].ToString("X2");
                    textBoxEPP3.Text = m_obUserSystemData.EPP[3].ToString("X2");
                }
            }

            mapingListEPP.RefreshIteamWValue();
        }

        private void button_loadfile_Click(object sender, EventArgs e)
        {
            LoadFromFile();
        }

        /// <summary>
        /// Raised only by a user choice, so the indices InitEOPB0 sets do not write here. Each
        /// index is encoded so InitEOPB0 maps it back to the same index. Example: large F435, index
        /// 2 writes 0xFA, and 0xFA &amp; 0x07 = 2.
        /// </summary>
        private void comboBox_EOPB0_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_obUserSystemData != null)
            {
                ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
                if (mcuSerials == ShareParameter.MCUSERIALS.AT32F435 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F437)
                {
                    if (m_obDevice.m_IFlashSize > 256)
                    {
                        switch (comboBox_EOPB0.SelectedIndex)
                        {
                            case 0:
                                m_obUserSystemData.SetEOPB0(0xF8);
                                break;
                            case 1:
                                m_obUserSystemData.SetEOPB0(0xF9);
                                break;
                            case 2:
                                m_obUserSystemData.SetEOPB0(0xFA);
                                break;
                            case 3:
                                m_obUserSystemData.SetEOPB0(0xFB);
                                break;
                            case 4:
                                m_obUserSystemData.SetEOPB0(0xFC);
                                break;
                            case 5:
                                m_obUserSystemData.SetEOPB0(0xFD);
                                break;
                            case 6:
                                // The last entry keeps the device's own byte when its low bits are
                                // already 6 or 7, so the upper bits stay as read; otherwise 0xFF
                                // is written, whose low bits are 7.
                                if ((m_EOPB0_Value & 0x07) == 6 || (m_EOPB0_Value & 0x07) == 7)
                                {
                                    m_obUserSystemData.SetEOPB0(m_EOPB0_Value);
                                }
                                else
                                {
                                    m_obUserSystemData.SetEOPB0(0xFF);
                                }
                                break;
                            default:
                                m_obUserSystemData.SetEOPB0(0xFF);
                                break;
                        }
                    }
                    else
                    {
                        switch (comboBox_EOPB0.SelectedIndex)
                        {
                            case 0:
                                m_obUserSystemData.SetEOPB0(0xFC);
                                break;
                            case 1:
                                m_obUserSystemData.SetEOPB0(0xFD);
                                break;
                            case 2:
                                // Same rule for the two-bit encoding: low bits 2 or 3 keep the
                                // device byte, anything else writes 0xFF.
                                if ((m_EOPB0_Value & 0x03) == 2 || (m_EOPB0_Value & 0x03) == 3)
                                {
                                    m_obUserSystemData.SetEOPB0(m_EOPB0_Value);
                                }
                                else
                                {
                                    m_obUserSystemData.SetEOPB0(0xFF);
                                }
                                break;
                            default:
                                m_obUserSystemData.SetEOPB0(0xFF);
                                break;
                        }                    
                    }
                }
                else if (mcuSerials == ShareParameter.MCUSERIALS.AT32F403_1 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F403_2 ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F403A ||
                    mcuSerials == ShareParameter.MCUSERIALS.AT32F407)
                {
                        // F403 family: index 0 writes 0xFE and index 1 writes 0xFF, matching
                        // InitEOPB0, where only 0xFF selects index 1.
                        if (comboBox_EOPB0.SelectedIndex == 0)
                        {
                            m_obUserSystemData.SetEOPB0(0xFE);
                        }
                        else if (comboBox_EOPB0.SelectedIndex == 1)
                        {
                            m_obUserSystemData.SetEOPB0(0xFF);
                        }
                }
                else if(mcuSerials == ShareParameter.MCUSERIALS.AT32F413)
                {

                    // Version 0 writes 0xFC, 0xFD or 0xFF, whose low bits 0, 1 and 3 map back to
                    // indices 0, 1 and 2.
                    if (m_413MCUMashVersion == 0)
                    {                    
                        if (comboBox_EOPB0.SelectedIndex == 0)
                        {
                            m_obUserSystemData.SetEOPB0(0xFC);
                        }
                        else if (comboBox_EOPB0.SelectedIndex == 1)
                        {
                            m_obUserSystemData.SetEOPB0(0xFD);
                        }
                        else if(comboBox_EOPB0.SelectedIndex == 2)
                        {
                            m_obUserSystemData.SetEOPB0(0xFF);
                        }
                    }
                    else
                    {
                        // Other versions write 0xFE, 0xFF or 0xFD, whose low bits 2, 3 and 1 map
                        // back to indices 0, 1 and 2 in InitEOPB0.
                        if (comboBox_EOPB0.SelectedIndex == 0)
                        {
                            m_obUserSystemData.SetEOPB0(0xFE);
                        }
                        else if (comboBox_EOPB0.SelectedIndex == 1)
                        {
                            m_obUserSystemData.SetEOPB0(0xFF);
                        }
                        else if(comboBox_EOPB0.SelectedIndex == 2)
                        {
                            m_obUserSystemData.SetEOPB0(0xFD);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Turns the FAP choice into a byte. Index 0 writes 0xA5, index 2 on three-level series
        /// writes 0xCC, and any other index writes 0xFF. Each value maps back to the same index in
        /// InitFAP. The byte goes into the data object and the text box.
        /// </summary>
        private void comboBox_FAP_SelectionChangeCommitted(object sender, EventArgs e)
        {
            byte fap = 0xFF;
            if (m_obUserSystemData != null)
            {
                ShareParameter.MCUSERIALS mcuSerials = m_obDevice.m_MCUSerials;
                switch (mcuSerials)
                {
                    case ShareParameter.MCUSERIALS.AT32F415:
                    case ShareParameter.MCUSERIALS.AT32F421:
                    case ShareParameter.MCUSERIALS.AT32F425:
                    case ShareParameter.MCUSERIALS.AT32L021:
                    case ShareParameter.MCUSERIALS.AT32WB415:
                    case ShareParameter.MCUSERIALS.AT32F423:
                        if (comboBox_FAP.SelectedIndex == 0)
                        {
                            fap = 0xA5;
                        }
                        //for FAPEnableLowLevel
                        else if (comboBox_FAP.SelectedIndex == 2)
                        {
                            fap = 0xCC;
                        }
                        else
                        {
                            fap = 0xFF;
                        }
                        break;
                    case ShareParameter.MCUSERIALS.AT32F405:
                        if (comboBox_FAP.SelectedIndex == 0)
                        {
                            fap = 0xA5;
                        }
                        else if (comboBox_FAP.SelectedIndex == 2)
                        {
                            fap = 0xCC;
                        }
                        else
                        {
                            fap = 0xFF;
                        }
                        break;
                    case ShareParameter.MCUSERIALS.AT32F403_1:
                    case ShareParameter.MCUSERIALS.AT32F403_2:
                    case ShareParameter.MCUSERIALS.AT32F413:
                    case ShareParameter.MCUSERIALS.AT32F407:
                    case ShareParameter.MCUSERIALS.AT32F435:
                    case ShareParameter.MCUSERIALS.AT32F437:
                    case ShareParameter.MCUSERIALS.AT32F403A:
                        if (comboBox_FAP.SelectedIndex == 0)
                        {
                            fap = 0xA5;
                        }
                        else
                        {
                            fap = 0xFF;
                        }
                        break;
                    default:
                        comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Disable"));
                        comboBox_FAP.Items.Add(CInfoStringName.GetInfoString("Info_FAP_Enable"));
                        break;
                }
            }
            m_obUserSystemData.SetFAP(fap);
            textBoxFAP.Text = fap.ToString("X2");
            // Load and Apply stay disabled while any enabled level is chosen, the same rule
            // InitFAP uses.
            if (comboBox_FAP.SelectedIndex == 1 ||
                comboBox_FAP.SelectedIndex == 2)
            {
                buttonLoad.Enabled = false;
                buttonApply.Enabled = false;
            }
            else
            {
                buttonLoad.Enabled = true;
                buttonApply.Enabled = true;
            }
        }

        /// <summary>
        /// A tooltip appears only while the highest level (index 2) is selected, placed at the
        /// mouse position converted to the combo's client coordinates.
        /// </summary>
        private void comboBox_FAP_MouseHover(object sender, EventArgs e)
        {
            Point ptPos = comboBox_FAP.PointToClient(Control.MousePosition);
            if (comboBox_FAP.SelectedIndex == 2)
            {
                toolTip1.Show(CInfoStringName.GetInfoString("Senior_Protection_Info"), comboBox_FAP, new Point(ptPos.X, ptPos.Y));
                toolTip1.Active = true;
            }
        }

        /// <summary>
        /// Hidden on leave, and on click just below, so the tooltip does not stay over the open
        /// drop-down.
        /// </summary>
        private void comboBox_FAP_MouseLeave(object sender, EventArgs e)
        {
            toolTip1.Hide(comboBox_FAP);
        }

        private void comboBox_FAP_MouseClick(object sender, MouseEventArgs e)
        {
            toolTip1.Hide(comboBox_FAP);
        }
    
        /// <summary>
        /// Builds the table for the DATA grid: the header columns, then one row per eight bytes
        /// with a label column. Example: 20 bytes give 3 rows labelled "Data 0---7", "Data 8---15"
        /// and "Data 16---19", and cells 5 to 8 of the last row are left empty.
        /// </summary>
        private void InitDataTable(DataGridView dataGridView, byte[] optionByts_DATA,string[] tempheader)
        {
            DataTable dt = null;
            // Nine slots, one per header column; the array is reused for every row, and each slot
            // is overwritten every time.
            string[] temprow = new string[9];
           
            dt = new DataTable();
            for (int j = 0; j < tempheader.Length; j++)
            {
                dt.Columns.Add(tempheader[j]);
                temprow[j] = string.Empty;
            }

            int rowCount = 0;
            int count = 0;
            int Datalength = optionByts_DATA.Length;
            // Rounds up so a partial last row still gets a row; an empty array gives zero rows and
            // an empty grid.
            if (Datalength % 8 == 0)
                rowCount = Datalength / 8;//rows
            else
                rowCount = Datalength / 8 + 1;//rows
            count = Datalength % 8;//last row values count

            for (int i = 0; i < rowCount; i++)
            {
                if ((i + 1) == rowCount && count != 0)
                {
                    temprow[0] = "Data " + ((i * 8).ToString("")) + "---" + ((i * 8 + count - 1).ToString(""))+" (0x)";
                }
                else
                {
                    temprow[0] = "Data " + ((i * 8).ToString("")) + "---" + ((i * 8 + 7).ToString(""))+" (0x)";
                }
            
                for (int j = 1; j <= 8; j++)
                {
                    int index = i * 8 +j-1;
                    if (index < optionByts_DATA.Length)
                    {
                        temprow[j] = optionByts_DATA[index].ToString("X2");
                    }
                    else
                    {
                        temprow[j] = string.Empty;
                    }
                }
                dt.Rows.Add(new Object[] {
                                  temprow[0],
                                  temprow[1],
                                  temprow[2],
                                  temprow[3],
                                  temprow[4],
                                  temprow[5],
                                  temprow[6],
                                  temprow[7],
                                  temprow[8]});
            }
            // The old table is cleared before the new one is bound.
            Set_table(null);
            Set_table(dt);
            
        }
        /// <summary>
        /// Binds or clears the grid on the UI thread; Invoke runs the same method there when the
        /// caller is on another thread.
        /// </summary>
        private void Set_table(System.Data.DataTable DT)
        {
            if (this.dataGridView_W.InvokeRequired)
            {
                SetGradViewCallback sd = new SetGradViewCallback(Set_table);
                this.Invoke(sd, new object[] { DT });
            }
            else
            {
                if (DT != null)
                {
                    // Binding creates the grid columns, so the widths, sort modes and limits below
                    // can only be set after this line.
                    dataGridView_W.DataSource = DT;
                    dataGridView_W.Font = new Font("宋体", 8F);
                    dataGridView_W.Columns[0].Width = 125;//FixedSize
                    dataGridView_W.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
                    for (int i = 1; i < DT.Columns.Count; i++)
                    {
                        dataGridView_W.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                        // Byte cells are 35 wide and take at most two characters, so one cell
                        // holds one hex byte; the label column is frozen and read-only.
                        dataGridView_W.Columns[i].Width = 35;
                        ((DataGridViewTextBoxColumn)dataGridView_W.Columns[i]).MaxInputLength = 2;
                    }                  
                    dataGridView_W.Columns[0].DefaultCellStyle.BackColor = Color.SandyBrown;   
                    dataGridView_W.Columns[0].Frozen = true;
                    dataGridView_W.Columns[0].ReadOnly = true;
                }
                else
                {
                    // Only a grid with more than one row has its old table's rows and columns
                    // cleared and the source set to null; a one-row grid is simply rebound by the
                    // next call.
                    if (dataGridView_W.Rows.Count > 1)
                    {
                        DT = (DataTable)dataGridView_W.DataSource;
                        DT.Rows.Clear();
                        DT.Columns.Clear();
                        DT = null;                        
                        dataGridView_W.DataSource = DT;
                    }
                }
            }
        }
        /// <summary>
        /// Reads the bound table row by row through the eight byte columns; an empty cell gives
        /// 0xFF and any other cell is parsed as hex. The result always has rows × 8 bytes, so 20
        /// shown bytes come back as 24, the last four being 0xFF.
        /// </summary>
        private void GetDataTable(System.Windows.Forms.DataGridView dataGridView, out byte[] optionByts_DATA)
        {
            DataTable dt = (DataTable)dataGridView.DataSource;

            int colCount = dt.Columns.Count;//列数
            int rowCount = dt.Rows.Count;//行数

            List<byte> list = new List<byte>();
            for (int i = 0; i < rowCount; i++)
            {  
                for (int j = 1; j < colCount; j++)
                {
                    if (dt.Rows[i][j].ToString().Length == 0)
                    {
                        list.Add(0xFF);
                    }
                    else
                    {
                        list.Add(byte.Parse(dt.Rows[i][j].ToString(), System.Globalization.NumberStyles.HexNumber));
                    }
                }
            }
            optionByts_DATA = list.ToArray();
        }
        private void dataGridView_W_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Byte cells belong to text box columns, so the editing control is a text box; all its
            // text is selected so typing replaces the old byte.
            m_DGVTxt = (DataGridViewTextBoxEditingControl)e.Control;
            m_DGVTxt.SelectAll();
            m_DGVTxt.KeyPress -= new KeyPressEventHandler(this.textBoxData_KeyPress);   //the grid reuses its editing control
            // Removing first leaves exactly one subscription, so each key is filtered once,
            // however many cells are edited.
            m_DGVTxt.KeyPress += new KeyPressEventHandler(this.textBoxData_KeyPress);
        }
        /// <summary>
        /// Fills the grid with 0xFF for the DATA length the series, boot loader ID and sector size
        /// call for; the data object changes only when Apply or Save copies the grid back.
        /// </summary>
        private void button_Clear_Click(object sender, EventArgs e)
        {
            byte[] optionByts_DATA = null;
            optionByts_DATA = new byte[CUserSystemData.GetUserSystemDataDATALength(m_obDevice.m_MCUSerials, m_obBootLoader.m_BID,(int)m_obDevice.m_ISectorSize)];
            for (int i = 0; i < optionByts_DATA.Length; i++)
            {
                optionByts_DATA[i] = 0xFF;
            }

            InitDataTable(dataGridView_W, optionByts_DATA, header0);
        }

        /// <summary>
        /// Loads a .bin file into the grid only. The buffer is pre-filled with 0xFF and takes at
        /// most the expected DATA length. Example: expected 16 bytes and a 10-byte file leave bytes
        /// 10 to 15 at 0xFF, while a longer file's extra bytes are ignored.
        /// </summary>
        private void button_LoadUDBin_Click(object sender, EventArgs e)
        {
            string filename = string.Empty;
            OpenFileDialog lfileDialog = new OpenFileDialog();
            lfileDialog.Filter = "Bin Files(*.bin)|*.bin";
            if (lfileDialog.ShowDialog() == DialogResult.OK)
            {
                filename = lfileDialog.FileName;
            }
            else
            {
                return;
            }
            string ext = filename.ToUpper();
            // The check is on the last three characters of the upper-cased path, so "x.bin" and
            // "x.BIN" both pass.
            if (ext.Substring(ext.Length - 3, 3) != "BIN")
            {
                MessageBox.Show(
                    CInfoStringName.GetInfoString("Info_Files_BADFORMAT"),
                    CInfoStringName.GetInfoString("Messagebox_Error_Info"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }
            byte[] optionByts_DATA = null;
            optionByts_DATA = new byte[CUserSystemData.GetUserSystemDataDATALength(m_obDevice.m_MCUSerials, m_obBootLoader.m_BID, (int)m_obDevice.m_ISectorSize)];
            for (int i = 0; i < optionByts_DATA.Length; i++)
            {
                optionByts_DATA[i] = 0xFF;
            }

            FileStream lfs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader lbr = new BinaryReader(lfs);
            int filesize = (int)lfs.Length;
            int readsize = 0;
            if (filesize < optionByts_DATA.Length)
            {
                readsize = filesize;
            }
            else
            {
                readsize = optionByts_DATA.Length;
            }
            for (int i = 0; i < readsize; i++)
            {
                optionByts_DATA[i] = lbr.ReadByte();
            }
            lbr.Close();
            lfs.Close();
            InitDataTable(dataGridView_W, optionByts_DATA, header0);
        }

        /// <summary>
        /// Writes the grid bytes to a .bin file, capped at the expected DATA length, which drops
        /// the 0xFF padding of a partial last row: 20 expected and 24 in the grid write 20.
        /// </summary>
        private void button_SaveUDBin_Click(object sender, EventArgs e)
        {
            string filename = string.Empty;
            SaveFileDialog sfileDialog = new SaveFileDialog();
            sfileDialog.Filter = "Bin Files(*.bin)|*.bin";
            sfileDialog.DefaultExt = "bin";
            sfileDialog.RestoreDirectory = true;
            sfileDialog.FileName = "UserSystemData Datas";
            if (sfileDialog.ShowDialog() == DialogResult.OK)
            {
                filename = sfileDialog.FileName;
            }
            else
            {
                return;
            }
            byte[] optionByts_DATA = null;
            GetDataTable(dataGridView_W, out optionByts_DATA);

            int length = 0;
            length = CUserSystemData.GetUserSystemDataDATALength(m_obDevice.m_MCUSerials, m_obBootLoader.m_BID, (int)m_obDevice.m_ISectorSize);

            FileStream lfs = new FileStream(filename, FileMode.Create);
            BinaryWriter lbr = new BinaryWriter(lfs);

            for (int i = 0; i < length && i < optionByts_DATA.Length; i++)
            {
                lbr.Write(optionByts_DATA[i]);
            }
            lbr.Close();
            lfs.Close();

        }

        /// <summary>
        /// Holds the timer and tooltip so Dispose can release them with the form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates all controls, applies the localized resources and wires the handlers. The key
        /// boxes have shortcuts turned off so paste can't get round the hex filter. The grid blocks
        /// adding and deleting rows and hides row headers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormUserSystemData));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBox_FAP = new System.Windows.Forms.ComboBox();
            this.textBoxFAP = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.checkBox_SRAM_Parity = new System.Windows.Forms.CheckBox();
            this.checkBox_nWDT_STDBY = new System.Windows.Forms.CheckBox();
            this.checkBox_nWDT_DEPSLP = new System.Windows.Forms.CheckBox();
            this.checkBox_nDEPSLP_RST = new System.Windows.Forms.CheckBox();
            this.checkBox_BTOPT = new System.Windows.Forms.CheckBox();
            this.checkBox_nSTDBY_RST = new System.Windows.Forms.CheckBox();
            this.checkBox_nWDT_ATO_EN = new System.Windows.Forms.CheckBox();
            this.textBoxUSER = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.textBoxEPP10 = new System.Windows.Forms.TextBox();
            this.textBoxEPP16 = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxEPP19 = new System.Windows.Forms.TextBox();
            this.textBoxEPP18 = new System.Windows.Forms.TextBox();
            this.textBoxEPP17 = new System.Windows.Forms.TextBox();
            this.textBoxEPP15 = new System.Windows.Forms.TextBox();
            this.textBoxEPP14 = new System.Windows.Forms.TextBox();
            this.textBoxEPP13 = new System.Windows.Forms.TextBox();
            this.textBoxEPP12 = new System.Windows.Forms.TextBox();
            this.textBoxEPP11 = new System.Windows.Forms.TextBox();
            this.textBoxEPP9 = new System.Windows.Forms.TextBox();
            this.textBoxEPP8 = new System.Windows.Forms.TextBox();
            this.textBoxEPP7 = new System.Windows.Forms.TextBox();
            this.textBoxEPP6 = new System.Windows.Forms.TextBox();
            this.textBoxEPP5 = new System.Windows.Forms.TextBox();
            this.textBoxEPP4 = new System.Windows.Forms.TextBox();
            this.textBoxEPP3 = new System.Windows.Forms.TextBox();
            this.textBoxEPP2 = new System.Windows.Forms.TextBox();
            this.textBoxEPP1 = new System.Windows.Forms.TextBox();
            this.textBoxEPP0 = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.checkBoxSelectAll = new System.Windows.Forms.CheckBox();
            this.mapingListEPP = new MapingList();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonApply = new System.Windows.Forms.Button();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label_SPIMKey7 = new System.Windows.Forms.Label();
            this.textBox_SPIMKey7 = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.label_SPIMKey6 = new System.Windows.Forms.Label();
            this.textBox_SPIMKey6 = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.label_SPIMKey5 = new System.Windows.Forms.Label();
            this.textBox_SPIMKey5 = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.label_SPIMKey4 = new System.Windows.Forms.Label();
            this.textBox_SPIMKey4 = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label_SPIMKey3 = new System.Windows.Forms.Label();
            this.textBox_SPIMKey3 = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label_SPIMKey2 = new System.Windows.Forms.Label();
            this.textBox_SPIMKey2 = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label_SPIMKey1 = new System.Windows.Forms.Label();
            this.textBox_SPIMKey1 = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label_SPIMKey0 = new System.Windows.Forms.Label();
            this.textBox_SPIMKey0 = new System.Windows.Forms.TextBox();
            this.button_loadfile = new System.Windows.Forms.Button();
            this.groupBox_EOPB0 = new System.Windows.Forms.GroupBox();
            this.comboBox_EOPB0 = new System.Windows.Forms.ComboBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.button_SaveUDBin = new System.Windows.Forms.Button();
            this.button_LoadUDBin = new System.Windows.Forms.Button();
            this.button_Clear = new System.Windows.Forms.Button();
            this.dataGridView_W = new System.Windows.Forms.DataGridView();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox_EOPB0.SuspendLayout();
            this.groupBox6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_W)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonBack
            // 
            resources.ApplyResources(this.buttonBack, "buttonBack");
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonNext
            // 
            resources.ApplyResources(this.buttonNext, "buttonNext");
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboBox_FAP);
            this.groupBox1.Controls.Add(this.textBoxFAP);
            this.groupBox1.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // comboBox_FAP
            // 
            this.comboBox_FAP.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_FAP.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_FAP, "comboBox_FAP");
            this.comboBox_FAP.Name = "comboBox_FAP";
            this.comboBox_FAP.SelectionChangeCommitted += new System.EventHandler(this.comboBox_FAP_SelectionChangeCommitted);
            this.comboBox_FAP.MouseClick += new System.Windows.Forms.MouseEventHandler(this.comboBox_FAP_MouseClick);
            this.comboBox_FAP.MouseLeave += new System.EventHandler(this.comboBox_FAP_MouseLeave);
            this.comboBox_FAP.MouseHover += new System.EventHandler(this.comboBox_FAP_MouseHover);
            // 
            // textBoxFAP
            // 
            resources.ApplyResources(this.textBoxFAP, "textBoxFAP");
            this.textBoxFAP.Name = "textBoxFAP";
            this.textBoxFAP.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.checkBox_SRAM_Parity);
            this.groupBox2.Controls.Add(this.checkBox_nWDT_STDBY);
            this.groupBox2.Controls.Add(this.checkBox_nWDT_DEPSLP);
            this.groupBox2.Controls.Add(this.checkBox_nDEPSLP_RST);
            this.groupBox2.Controls.Add(this.checkBox_BTOPT);
            this.groupBox2.Controls.Add(this.checkBox_nSTDBY_RST);
            this.groupBox2.Controls.Add(this.checkBox_nWDT_ATO_EN);
            this.groupBox2.Controls.Add(this.textBoxUSER);
            this.groupBox2.Controls.Add(this.label2);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // checkBox_SRAM_Parity
            // 
            resources.ApplyResources(this.checkBox_SRAM_Parity, "checkBox_SRAM_Parity");
            this.checkBox_SRAM_Parity.Name = "checkBox_SRAM_Parity";
            this.checkBox_SRAM_Parity.UseVisualStyleBackColor = true;
            this.checkBox_SRAM_Parity.MouseClick += new System.Windows.Forms.MouseEventHandler(this.checkBoxUSER_MouseClick);
            // 
            // checkBox_nWDT_STDBY
            // 
            resources.ApplyResources(this.checkBox_nWDT_STDBY, "checkBox_nWDT_STDBY");
            this.checkBox_nWDT_STDBY.Name = "checkBox_nWDT_STDBY";
            this.checkBox_nWDT_STDBY.UseVisualStyleBackColor = true;
            this.checkBox_nWDT_STDBY.MouseClick += new System.Windows.Forms.MouseEventHandler(this.checkBoxUSER_MouseClick);
            // 
            // checkBox_nWDT_DEPSLP
            // 
            resources.ApplyResources(this.checkBox_nWDT_DEPSLP, "checkBox_nWDT_DEPSLP");
            this.checkBox_nWDT_DEPSLP.Name = "checkBox_nWDT_DEPSLP";
            this.checkBox_nWDT_DEPSLP.UseVisualStyleBackColor = true;
            this.checkBox_nWDT_DEPSLP.MouseClick += new System.Windows.Forms.MouseEventHandler(this.checkBoxUSER_MouseClick);
            // 
            // checkBox_nDEPSLP_RST
            // 
            resources.ApplyResources(this.checkBox_nDEPSLP_RST, "checkBox_nDEPSLP_RST");
            this.checkBox_nDEPSLP_RST.Name = "checkBox_nDEPSLP_RST";
            this.checkBox_nDEPSLP_RST.UseVisualStyleBackColor = true;
            this.checkBox_nDEPSLP_RST.MouseClick += new System.Windows.Forms.MouseEventHandler(this.checkBoxUSER_MouseClick);
            // 
            // checkBox_BTOPT
            // 
            resources.ApplyResources(this.checkBox_BTOPT, "checkBox_BTOPT");
            this.checkBox_BTOPT.Name = "checkBox_BTOPT";
            this.checkBox_BTOPT.UseVisualStyleBackColor = true;
            this.checkBox_BTOPT.MouseClick += new System.Windows.Forms.MouseEventHandler(this.checkBoxUSER_MouseClick);
            // 
            // checkBox_nSTDBY_RST
            // 
            resources.ApplyResources(this.checkBox_nSTDBY_RST, "checkBox_nSTDBY_RST");
            this.checkBox_nSTDBY_RST.Name = "checkBox_nSTDBY_RST";
            this.checkBox_nSTDBY_RST.UseVisualStyleBackColor = true;
            this.checkBox_nSTDBY_RST.MouseClick += new System.Windows.Forms.MouseEventHandler(this.checkBoxUSER_MouseClick);
            // 
            // checkBox_nWDT_ATO_EN
            // 
            resources.ApplyResources(this.checkBox_nWDT_ATO_EN, "checkBox_nWDT_ATO_EN");
            this.checkBox_nWDT_ATO_EN.Name = "checkBox_nWDT_ATO_EN";
            this.checkBox_nWDT_ATO_EN.UseVisualStyleBackColor = true;
            this.checkBox_nWDT_ATO_EN.MouseClick += new System.Windows.Forms.MouseEventHandler(this.checkBoxUSER_MouseClick);
            // 
            // textBoxUSER
            // 
            resources.ApplyResources(this.textBoxUSER, "textBoxUSER");
            this.textBoxUSER.Name = "textBoxUSER";
            this.textBoxUSER.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.textBoxEPP10);
            this.groupBox4.Controls.Add(this.textBoxEPP16);
            this.groupBox4.Controls.Add(this.label3);
            this.groupBox4.Controls.Add(this.textBoxEPP19);
            this.groupBox4.Controls.Add(this.textBoxEPP18);
            this.groupBox4.Controls.Add(this.textBoxEPP17);
            this.groupBox4.Controls.Add(this.textBoxEPP15);
            this.groupBox4.Controls.Add(this.textBoxEPP14);
            this.groupBox4.Controls.Add(this.textBoxEPP13);
            this.groupBox4.Controls.Add(this.textBoxEPP12);
            this.groupBox4.Controls.Add(this.textBoxEPP11);
            this.groupBox4.Controls.Add(this.textBoxEPP9);
            this.groupBox4.Controls.Add(this.textBoxEPP8);
            this.groupBox4.Controls.Add(this.textBoxEPP7);
            this.groupBox4.Controls.Add(this.textBoxEPP6);
            this.groupBox4.Controls.Add(this.textBoxEPP5);
            this.groupBox4.Controls.Add(this.textBoxEPP4);
            this.groupBox4.Controls.Add(this.textBoxEPP3);
            this.groupBox4.Controls.Add(this.textBoxEPP2);
            this.groupBox4.Controls.Add(this.textBoxEPP1);
            this.groupBox4.Controls.Add(this.textBoxEPP0);
            this.groupBox4.Controls.Add(this.label8);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.Controls.Add(this.label6);
            this.groupBox4.Controls.Add(this.label5);
            this.groupBox4.Controls.Add(this.checkBoxSelectAll);
            this.groupBox4.Controls.Add(this.mapingListEPP);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // textBoxEPP10
            // 
            resources.ApplyResources(this.textBoxEPP10, "textBoxEPP10");
            this.textBoxEPP10.Name = "textBoxEPP10";
            this.textBoxEPP10.ReadOnly = true;
            // 
            // textBoxEPP16
            // 
            resources.ApplyResources(this.textBoxEPP16, "textBoxEPP16");
            this.textBoxEPP16.Name = "textBoxEPP16";
            this.textBoxEPP16.ReadOnly = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // textBoxEPP19
            // 
            resources.ApplyResources(this.textBoxEPP19, "textBoxEPP19");
            this.textBoxEPP19.Name = "textBoxEPP19";
            this.textBoxEPP19.ReadOnly = true;
            // 
            // textBoxEPP18
            // 
            resources.ApplyResources(this.textBoxEPP18, "textBoxEPP18");
            this.textBoxEPP18.Name = "textBoxEPP18";
            this.textBoxEPP18.ReadOnly = true;
            // 
            // textBoxEPP17
            // 
            resources.ApplyResources(this.textBoxEPP17, "textBoxEPP17");
            this.textBoxEPP17.Name = "textBoxEPP17";
            this.textBoxEPP17.ReadOnly = true;
            // 
            // textBoxEPP15
            // 
            resources.ApplyResources(this.textBoxEPP15, "textBoxEPP15");
            this.textBoxEPP15.Name = "textBoxEPP15";
            this.textBoxEPP15.ReadOnly = true;
            // 
            // textBoxEPP14
            // 
            resources.ApplyResources(this.textBoxEPP14, "textBoxEPP14");
            this.textBoxEPP14.Name = "textBoxEPP14";
            this.textBoxEPP14.ReadOnly = true;
            // 
            // textBoxEPP13
            // 
            resources.ApplyResources(this.textBoxEPP13, "textBoxEPP13");
            this.textBoxEPP13.Name = "textBoxEPP13";
            this.textBoxEPP13.ReadOnly = true;
            // 
            // textBoxEPP12
            // 
            resources.ApplyResources(this.textBoxEPP12, "textBoxEPP12");
            this.textBoxEPP12.Name = "textBoxEPP12";
            this.textBoxEPP12.ReadOnly = true;
            // 
            // textBoxEPP11
            // 
            resources.ApplyResources(this.textBoxEPP11, "textBoxEPP11");
            this.textBoxEPP11.Name = "textBoxEPP11";
            this.textBoxEPP11.ReadOnly = true;
            // 
            // textBoxEPP9
            // 
            resources.ApplyResources(this.textBoxEPP9, "textBoxEPP9");
            this.textBoxEPP9.Name = "textBoxEPP9";
            this.textBoxEPP9.ReadOnly = true;
            // 
            // textBoxEPP8
            // 
            resources.ApplyResources(this.textBoxEPP8, "textBoxEPP8");
            this.textBoxEPP8.Name = "textBoxEPP8";
            this.textBoxEPP8.ReadOnly = true;
            // 
            // textBoxEPP7
            // 
            resources.ApplyResources(this.textBoxEPP7, "textBoxEPP7");
            this.textBoxEPP7.Name = "textBoxEPP7";
            this.textBoxEPP7.ReadOnly = true;
            // 
            // textBoxEPP6
            // 
            resources.ApplyResources(this.textBoxEPP6, "textBoxEPP6");
            this.textBoxEPP6.Name = "textBoxEPP6";
            this.textBoxEPP6.ReadOnly = true;
            // 
            // textBoxEPP5
            // 
            resources.ApplyResources(this.textBoxEPP5, "textBoxEPP5");
            this.textBoxEPP5.Name = "textBoxEPP5";
            this.textBoxEPP5.ReadOnly = true;
            // 
            // textBoxEPP4
            // 
            resources.ApplyResources(this.textBoxEPP4, "textBoxEPP4");
            this.textBoxEPP4.Name = "textBoxEPP4";
            this.textBoxEPP4.ReadOnly = true;
            // 
            // textBoxEPP3
            // 
            resources.ApplyResources(this.textBoxEPP3, "textBoxEPP3");
            this.textBoxEPP3.Name = "textBoxEPP3";
            this.textBoxEPP3.ReadOnly = true;
            // 
            // textBoxEPP2
            // 
            resources.ApplyResources(this.textBoxEPP2, "textBoxEPP2");
            this.textBoxEPP2.Name = "textBoxEPP2";
            this.textBoxEPP2.ReadOnly = true;
            // 
            // textBoxEPP1
            // 
            resources.ApplyResources(this.textBoxEPP1, "textBoxEPP1");
            this.textBoxEPP1.Name = "textBoxEPP1";
            this.textBoxEPP1.ReadOnly = true;
            // 
            // textBoxEPP0
            // 
            resources.ApplyResources(this.textBoxEPP0, "textBoxEPP0");
            this.textBoxEPP0.Name = "textBoxEPP0";
            this.textBoxEPP0.ReadOnly = true;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // checkBoxSelectAll
            // 
            resources.ApplyResources(this.checkBoxSelectAll, "checkBoxSelectAll");
            this.checkBoxSelectAll.Name = "checkBoxSelectAll";
            this.checkBoxSelectAll.UseVisualStyleBackColor = true;
            this.checkBoxSelectAll.MouseClick += new System.Windows.Forms.MouseEventHandler(this.checkBoxSelectAll_MouseClick);
            // 
            // mapingListEPP
            // 
            this.mapingListEPP.CheckBoxes = false;
            resources.ApplyResources(this.mapingListEPP, "mapingListEPP");
            this.mapingListEPP.Name = "mapingListEPP";
            // 
            // buttonSave
            // 
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonApply
            // 
            resources.ApplyResources(this.buttonApply, "buttonApply");
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // buttonLoad
            // 
            resources.ApplyResources(this.buttonLoad, "buttonLoad");
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.UseVisualStyleBackColor = true;
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label18);
            this.groupBox5.Controls.Add(this.label_SPIMKey7);
            this.groupBox5.Controls.Add(this.textBox_SPIMKey7);
            this.groupBox5.Controls.Add(this.label20);
            this.groupBox5.Controls.Add(this.label_SPIMKey6);
            this.groupBox5.Controls.Add(this.textBox_SPIMKey6);
            this.groupBox5.Controls.Add(this.label22);
            this.groupBox5.Controls.Add(this.label_SPIMKey5);
            this.groupBox5.Controls.Add(this.textBox_SPIMKey5);
            this.groupBox5.Controls.Add(this.label24);
            this.groupBox5.Controls.Add(this.label_SPIMKey4);
            this.groupBox5.Controls.Add(this.textBox_SPIMKey4);
            this.groupBox5.Controls.Add(this.label15);
            this.groupBox5.Controls.Add(this.label_SPIMKey3);
            this.groupBox5.Controls.Add(this.textBox_SPIMKey3);
            this.groupBox5.Controls.Add(this.label13);
            this.groupBox5.Controls.Add(this.label_SPIMKey2);
            this.groupBox5.Controls.Add(this.textBox_SPIMKey2);
            this.groupBox5.Controls.Add(this.label11);
            this.groupBox5.Controls.Add(this.label_SPIMKey1);
            this.groupBox5.Controls.Add(this.textBox_SPIMKey1);
            this.groupBox5.Controls.Add(this.label10);
            this.groupBox5.Controls.Add(this.label_SPIMKey0);
            this.groupBox5.Controls.Add(this.textBox_SPIMKey0);
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // label_SPIMKey7
            // 
            resources.ApplyResources(this.label_SPIMKey7, "label_SPIMKey7");
            this.label_SPIMKey7.Name = "label_SPIMKey7";
            // 
            // textBox_SPIMKey7
            // 
            resources.ApplyResources(this.textBox_SPIMKey7, "textBox_SPIMKey7");
            this.textBox_SPIMKey7.Name = "textBox_SPIMKey7";
            this.textBox_SPIMKey7.ShortcutsEnabled = false;
            this.textBox_SPIMKey7.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxData_KeyPress);
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.label20.Name = "label20";
            // 
            // label_SPIMKey6
            // 
            resources.ApplyResources(this.label_SPIMKey6, "label_SPIMKey6");
            this.label_SPIMKey6.Name = "label_SPIMKey6";
            // 
            // textBox_SPIMKey6
            // 
            resources.ApplyResources(this.textBox_SPIMKey6, "textBox_SPIMKey6");
            this.textBox_SPIMKey6.Name = "textBox_SPIMKey6";
            this.textBox_SPIMKey6.ShortcutsEnabled = false;
            this.textBox_SPIMKey6.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxData_KeyPress);
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.Name = "label22";
            // 
            // label_SPIMKey5
            // 
            resources.ApplyResources(this.label_SPIMKey5, "label_SPIMKey5");
            this.label_SPIMKey5.Name = "label_SPIMKey5";
            // 
            // textBox_SPIMKey5
            // 
            resources.ApplyResources(this.textBox_SPIMKey5, "textBox_SPIMKey5");
            this.textBox_SPIMKey5.Name = "textBox_SPIMKey5";
            this.textBox_SPIMKey5.ShortcutsEnabled = false;
            this.textBox_SPIMKey5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxData_KeyPress);
            // 
            // label24
            // 
            resources.ApplyResources(this.label24, "label24");
            this.label24.Name = "label24";
            // 
            // label_SPIMKey4
            // 
            resources.ApplyResources(this.label_SPIMKey4, "label_SPIMKey4");
            this.label_SPIMKey4.Name = "label_SPIMKey4";
            // 
            // textBox_SPIMKey4
            // 
            resources.ApplyResources(this.textBox_SPIMKey4, "textBox_SPIMKey4");
            this.textBox_SPIMKey4.Name = "textBox_SPIMKey4";
            this.textBox_SPIMKey4.ShortcutsEnabled = false;
            this.textBox_SPIMKey4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxData_KeyPress);
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // label_SPIMKey3
            // 
            resources.ApplyResources(this.label_SPIMKey3, "label_SPIMKey3");
            this.label_SPIMKey3.Name = "label_SPIMKey3";
            // 
            // textBox_SPIMKey3
            // 
            resources.ApplyResources(this.textBox_SPIMKey3, "textBox_SPIMKey3");
            this.textBox_SPIMKey3.Name = "textBox_SPIMKey3";
            this.textBox_SPIMKey3.ShortcutsEnabled = false;
            this.textBox_SPIMKey3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxData_KeyPress);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label_SPIMKey2
            // 
            resources.ApplyResources(this.label_SPIMKey2, "label_SPIMKey2");
            this.label_SPIMKey2.Name = "label_SPIMKey2";
            // 
            // textBox_SPIMKey2
            // 
            resources.ApplyResources(this.textBox_SPIMKey2, "textBox_SPIMKey2");
            this.textBox_SPIMKey2.Name = "textBox_SPIMKey2";
            this.textBox_SPIMKey2.ShortcutsEnabled = false;
            this.textBox_SPIMKey2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxData_KeyPress);
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label_SPIMKey1
            // 
            resources.ApplyResources(this.label_SPIMKey1, "label_SPIMKey1");
            this.label_SPIMKey1.Name = "label_SPIMKey1";
            // 
            // textBox_SPIMKey1
            // 
            resources.ApplyResources(this.textBox_SPIMKey1, "textBox_SPIMKey1");
            this.textBox_SPIMKey1.Name = "textBox_SPIMKey1";
            this.textBox_SPIMKey1.ShortcutsEnabled = false;
            this.textBox_SPIMKey1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxData_KeyPress);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label_SPIMKey0
            // 
            resources.ApplyResources(this.label_SPIMKey0, "label_SPIMKey0");
            this.label_SPIMKey0.Name = "label_SPIMKey0";
            // 
            // textBox_SPIMKey0
            // 
            resources.ApplyResources(this.textBox_SPIMKey0, "textBox_SPIMKey0");
            this.textBox_SPIMKey0.Name = "textBox_SPIMKey0";
            this.textBox_SPIMKey0.ShortcutsEnabled = false;
            this.textBox_SPIMKey0.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxData_KeyPress);
            // 
            // button_loadfile
            // 
            resources.ApplyResources(this.button_loadfile, "button_loadfile");
            this.button_loadfile.Name = "button_loadfile";
            this.button_loadfile.UseVisualStyleBackColor = true;
            this.button_loadfile.Click += new System.EventHandler(this.button_loadfile_Click);
            // 
            // groupBox_EOPB0
            // 
            this.groupBox_EOPB0.Controls.Add(this.comboBox_EOPB0);
            resources.ApplyResources(this.groupBox_EOPB0, "groupBox_EOPB0");
            this.groupBox_EOPB0.Name = "groupBox_EOPB0";
            this.groupBox_EOPB0.TabStop = false;
            // 
            // comboBox_EOPB0
            // 
            this.comboBox_EOPB0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBox_EOPB0, "comboBox_EOPB0");
            this.comboBox_EOPB0.FormattingEnabled = true;
            this.comboBox_EOPB0.Name = "comboBox_EOPB0";
            this.comboBox_EOPB0.SelectionChangeCommitted += new System.EventHandler(this.comboBox_EOPB0_SelectionChangeCommitted);
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.button_SaveUDBin);
            this.groupBox6.Controls.Add(this.button_LoadUDBin);
            this.groupBox6.Controls.Add(this.button_Clear);
            this.groupBox6.Controls.Add(this.dataGridView_W);
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // button_SaveUDBin
            // 
            resources.ApplyResources(this.button_SaveUDBin, "button_SaveUDBin");
            this.button_SaveUDBin.Name = "button_SaveUDBin";
            this.button_SaveUDBin.UseVisualStyleBackColor = true;
            this.button_SaveUDBin.Click += new System.EventHandler(this.button_SaveUDBin_Click);
            // 
            // button_LoadUDBin
            // 
            resources.ApplyResources(this.button_LoadUDBin, "button_LoadUDBin");
            this.button_LoadUDBin.Name = "button_LoadUDBin";
            this.button_LoadUDBin.UseVisualStyleBackColor = true;
            this.button_LoadUDBin.Click += new System.EventHandler(this.button_LoadUDBin_Click);
            // 
            // button_Clear
            // 
            resources.ApplyResources(this.button_Clear, "button_Clear");
            this.button_Clear.Name = "button_Clear";
            this.button_Clear.UseVisualStyleBackColor = true;
            this.button_Clear.Click += new System.EventHandler(this.button_Clear_Click);
            // 
            // dataGridView_W
            // 
            this.dataGridView_W.AllowUserToAddRows = false;
            this.dataGridView_W.AllowUserToDeleteRows = false;
            this.dataGridView_W.AllowUserToResizeColumns = false;
            resources.ApplyResources(this.dataGridView_W, "dataGridView_W");
            this.dataGridView_W.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.SandyBrown;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridView_W.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView_W.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_W.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.dataGridView_W.EnableHeadersVisualStyles = false;
            this.dataGridView_W.Name = "dataGridView_W";
            this.dataGridView_W.RowHeadersVisible = false;
            this.dataGridView_W.RowTemplate.Height = 23;
            this.dataGridView_W.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView_W.VirtualMode = true;
            this.dataGridView_W.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dataGridView_W_EditingControlShowing);
            // 
            // FormUserSystemData
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ControlBox = false;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox_EOPB0);
            this.Controls.Add(this.button_loadfile);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.buttonLoad);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormUserSystemData";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox_EOPB0.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_W)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox4;
        /// <summary>
        /// Read-only: changed only through the FAP combo and the load paths.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxFAP;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox checkBox_nDEPSLP_RST;
        private System.Windows.Forms.CheckBox checkBox_BTOPT;
        private System.Windows.Forms.CheckBox checkBox_nSTDBY_RST;
        private System.Windows.Forms.CheckBox checkBox_nWDT_ATO_EN;
        /// <summary>
        /// Read-only view of the SSB byte, rebuilt after every option box click.
        /// </summary>
        private System.Windows.Forms.TextBox textBoxUSER;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkBoxSelectAll;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.Button buttonLoad;
        /// <summary>
        /// Sector list whose checked items mirror the EPP bits; the data object is changed through
        /// the EPPListItemChecked callback it calls.
        /// </summary>
        private MapingList mapingListEPP;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label_SPIMKey7;
        private System.Windows.Forms.TextBox textBox_SPIMKey7;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label_SPIMKey6;
        private System.Windows.Forms.TextBox textBox_SPIMKey6;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label_SPIMKey5;
        private System.Windows.Forms.TextBox textBox_SPIMKey5;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label_SPIMKey4;
        private System.Windows.Forms.TextBox textBox_SPIMKey4;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label_SPIMKey3;
        private System.Windows.Forms.TextBox textBox_SPIMKey3;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label_SPIMKey2;
        private System.Windows.Forms.TextBox textBox_SPIMKey2;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label_SPIMKey1;
        private System.Windows.Forms.TextBox textBox_SPIMKey1;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label_SPIMKey0;
        private System.Windows.Forms.TextBox textBox_SPIMKey0;
        private System.Windows.Forms.Button button_loadfile;
        private System.Windows.Forms.GroupBox groupBox_EOPB0;
        /// <summary>
        /// Drop-down list style, so only the entries loaded by the layout method can be picked;
        /// what each index means depends on the series.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_FAP;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Button button_SaveUDBin;
        private System.Windows.Forms.Button button_LoadUDBin;
        private System.Windows.Forms.Button button_Clear;
        /// <summary>
        /// The DATA byte grid; its DataSource is the table built by InitDataTable, and GetDataTable
        /// reads it back.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridView_W;
        /// <summary>
        /// Its item count and order per series must match the index tables in InitEOPB0 and the
        /// EOPB0 combo handler.
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox_EOPB0;
        private System.Windows.Forms.TextBox textBoxEPP10;
        private System.Windows.Forms.TextBox textBoxEPP16;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxEPP19;
        private System.Windows.Forms.TextBox textBoxEPP18;
        private System.Windows.Forms.TextBox textBoxEPP17;
        private System.Windows.Forms.TextBox textBoxEPP15;
        private System.Windows.Forms.TextBox textBoxEPP14;
        private System.Windows.Forms.TextBox textBoxEPP13;
        private System.Windows.Forms.TextBox textBoxEPP12;
        private System.Windows.Forms.TextBox textBoxEPP11;
        private System.Windows.Forms.TextBox textBoxEPP9;
        private System.Windows.Forms.TextBox textBoxEPP8;
        private System.Windows.Forms.TextBox textBoxEPP7;
        private System.Windows.Forms.TextBox textBoxEPP6;
        private System.Windows.Forms.TextBox textBoxEPP5;
        private System.Windows.Forms.TextBox textBoxEPP4;
        private System.Windows.Forms.TextBox textBoxEPP3;
        private System.Windows.Forms.TextBox textBoxEPP2;
        private System.Windows.Forms.TextBox textBoxEPP1;
        private System.Windows.Forms.TextBox textBoxEPP0;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox checkBox_nWDT_STDBY;
        private System.Windows.Forms.CheckBox checkBox_nWDT_DEPSLP;
        private System.Windows.Forms.CheckBox checkBox_SRAM_Parity;
    }
}
