/*
 * Displays a read-only summary of the connected device as one page in the main form's wizard. The
 * constructor clamps the page height to the main form's panel and then fills the labels once, from
 * the boot loader held by the shared CCom; nothing refreshes them later. Back, Next and Close only
 * ask the main form to switch to the flash-status page, switch to the operation page, or close.
 */
using RenvaTix;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElroNex
{
    /// <summary>
    /// Shows the connected chip: name, flash size, sector size and UID.
    /// </summary>
    public class FormDeviceInfo : Form
    {
        private FormMain m_obMainForm = null;
        private CCom m_obCCom = null;

        private IContainer components = null;
        private GroupBox groupBox1;
        private Label labelName;
        private Label labelFlashSize;
        private Label labelSectorSize;
        private Label labelUID;
        private Button buttonBack;
        private Button buttonNext;
        private Button buttonClose;

        public FormDeviceInfo(FormMain obMainForm, CCom obCCom)
        {
            InitializeComponent();
            this.m_obMainForm = obMainForm;
            this.m_obCCom = obCCom;
            // Keeps the page no taller than the main form's panel; the designer's client height of
            // 618 is cut down whenever the panel is shorter.
            if (this.Height > this.m_obMainForm.PannelHeight)
            {
                this.Height = this.m_obMainForm.PannelHeight;
            }
            this.Init();
        }

        private void Init()
        {
            CBootLoader obBootLoader = this.m_obCCom.m_ObBootLoader;
            CDevice obDevice = obBootLoader.m_ObDevice;
            this.labelName.Text = string.Format(CInfoStringName.GetInfoString("DeviceInfo_Name_Info"), obDevice.m_StrName);
            this.labelFlashSize.Text = string.Format(CInfoStringName.GetInfoString("DeviceInfo_FlashSize_Info"), obDevice.m_IFlashSize);
            this.labelSectorSize.Text = string.Format(CInfoStringName.GetInfoString("DeviceInfo_SectorSize_Info"), obDevice.m_ISectorSize);
            // GetUID fills this 12-byte buffer; a non-zero return is an error code that is turned
            // into a message name and then into display text instead of the UID.
            byte[] byUID = new byte[12];
            int nRet = obBootLoader.GetUID(byUID);
            if (nRet != 0)
            {
                this.labelUID.Text = string.Format(CInfoStringName.GetInfoString("DeviceInfo_UID_Info"), CInfoStringName.GetInfoString(CResult.GetInfoStringName(nRet)));
            }
            else
            {
                // BitConverter writes the bytes as dash-separated hex, so 0x12, 0xAB becomes
                // "12-AB", and the Replace turns that into "12 AB".
                this.labelUID.Text = string.Format(CInfoStringName.GetInfoString("DeviceInfo_UID_Info"), BitConverter.ToString(byUID).Replace("-", " "));
            }
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            this.m_obMainForm.SetChildForm(FormMain.ChildFormType.FLASHSTATUS);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            this.m_obMainForm.SetChildForm(FormMain.ChildFormType.OPERATION);
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.m_obMainForm.CloseForm();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.labelName = new Label();
            this.labelFlashSize = new Label();
            this.labelSectorSize = new Label();
            this.labelUID = new Label();
            this.buttonBack = new Button();
            this.buttonNext = new Button();
            this.buttonClose = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labelName);
            this.groupBox1.Controls.Add(this.labelFlashSize);
            this.groupBox1.Controls.Add(this.labelSectorSize);
            this.groupBox1.Controls.Add(this.labelUID);
            this.groupBox1.Location = new Point(18, 18);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(800, 200);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = CInfoStringName.GetInfoString("DeviceInfo_Title_Info");
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new Point(28, 40);
            this.labelName.Name = "labelName";
            this.labelName.TabIndex = 0;
            // 
            // labelFlashSize
            // 
            this.labelFlashSize.AutoSize = true;
            this.labelFlashSize.Location = new Point(28, 75);
            this.labelFlashSize.Name = "labelFlashSize";
            this.labelFlashSize.TabIndex = 1;
            // 
            // labelSectorSize
            // 
            this.labelSectorSize.AutoSize = true;
            this.labelSectorSize.Location = new Point(28, 110);
            this.labelSectorSize.Name = "labelSectorSize";
            this.labelSectorSize.TabIndex = 2;
            // 
            // labelUID
            // 
            this.labelUID.AutoSize = true;
            this.labelUID.Location = new Point(28, 145);
            this.labelUID.Name = "labelUID";
            this.labelUID.TabIndex = 3;
            // 
            // buttonBack
            // 
            this.buttonBack.Location = new Point(448, 566);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new Size(112, 34);
            this.buttonBack.TabIndex = 1;
            this.buttonBack.Text = CInfoStringName.GetInfoString("Page_Back_Info");
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new EventHandler(this.buttonBack_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new Point(570, 566);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new Size(112, 34);
            this.buttonNext.TabIndex = 2;
            this.buttonNext.Text = CInfoStringName.GetInfoString("Page_Next_Info");
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new EventHandler(this.buttonNext_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Location = new Point(692, 566);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(112, 34);
            this.buttonClose.TabIndex = 3;
            this.buttonClose.Text = CInfoStringName.GetInfoString("Page_Close_Info");
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            // 
            // FormDeviceInfo
            // 
            this.AutoScaleDimensions = new SizeF(9F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(831, 618);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDeviceInfo";
            this.Text = "FormDeviceInfo";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
