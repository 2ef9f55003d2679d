/*
 * Shows one label telling whether flash access protection is on. The value comes from the user
 * system data that the shared CCom's boot loader already holds, so no device call is made here.
 * The constructor fits the page to the main form's panel before filling the label. Back releases
 * the port and returns to the connection page, Next goes to the device-info page, and Close asks
 * the main form to close.
 */
using RenvaTix;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ElroNex
{
    /// <summary>
    /// Shows whether the connected chip's flash is access-protected (FAP 0xA5 means not protected).
    /// </summary>
    public class FormFlashStatus : Form
    {
        private FormMain m_obMainForm = null;
        private CCom m_obCCom = null;

        private IContainer components = null;
        private GroupBox groupBox1;
        private Label labelFAP;
        private Button buttonBack;
        private Button buttonNext;
        private Button buttonClose;

        public FormFlashStatus(FormMain obMainForm, CCom obCCom)
        {
            InitializeComponent();
            this.m_obMainForm = obMainForm;
            this.m_obCCom = obCCom;
            // Same height clamp as the other pages: the designer height is reduced to the main
            // form's panel height when that panel is shorter.
            if (this.Height > this.m_obMainForm.PannelHeight)
            {
                this.Height = this.m_obMainForm.PannelHeight;
            }
            this.Init();
        }

        /// <summary>
        /// FAP as the connect read it with the user system data.
        /// </summary>
        private void Init()
        {
            // Only the exact value 0xA5 selects the disabled text; every other value, 0 included,
            // is reported as protection enabled.
            if (this.m_obCCom.m_ObBootLoader.m_ObUserSystemData.FAP == 0xA5)
            {
                this.labelFAP.Text = CInfoStringName.GetInfoString("Info_FAP_Disable");
            }
            else
            {
                this.labelFAP.Text = CInfoStringName.GetInfoString("Info_FAP_Enable");
            }
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            // The connection page opens the port again, so this link lets it go.
            this.m_obCCom.Close();
            this.m_obMainForm.SetChildForm(FormMain.ChildFormType.CONNECTION);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            this.m_obMainForm.SetChildForm(FormMain.ChildFormType.DEVICEINFO);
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
            this.labelFAP = new Label();
            this.buttonBack = new Button();
            this.buttonNext = new Button();
            this.buttonClose = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.labelFAP);
            this.groupBox1.Location = new Point(18, 18);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(800, 120);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = CInfoStringName.GetInfoString("FlashStatus_Title_Info");
            // 
            // labelFAP
            // 
            this.labelFAP.AutoSize = true;
            this.labelFAP.Location = new Point(28, 50);
            this.labelFAP.Name = "labelFAP";
            this.labelFAP.TabIndex = 0;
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
            // FormFlashStatus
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
            this.Name = "FormFlashStatus";
            this.Text = "FormFlashStatus";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
