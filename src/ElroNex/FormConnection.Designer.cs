namespace ElroNex
{
    partial class FormConnection
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes resources used by the form.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormConnection));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label_addr1 = new System.Windows.Forms.Label();
            this.textBox_addr = new System.Windows.Forms.TextBox();
            this.label_rate = new System.Windows.Forms.Label();
            this.label_dutyCycle = new System.Windows.Forms.Label();
            this.comboBox_rate = new System.Windows.Forms.ComboBox();
            this.comboBox_dutyCycle = new System.Windows.Forms.ComboBox();
            this.label_addr = new System.Windows.Forms.Label();
            this.comboBox_PortType = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.comboBoxBootOption = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.comboBoxTimeout = new System.Windows.Forms.ComboBox();
            this.comboBoxBootSwitch = new System.Windows.Forms.ComboBox();
            this.comboBoxParity = new System.Windows.Forms.ComboBox();
            this.comboBoxDataBits = new System.Windows.Forms.ComboBox();
            this.comboBoxBaudRate = new System.Windows.Forms.ComboBox();
            this.comboBoxPortName = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.comboBoxLanguage = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBoxInfo = new System.Windows.Forms.TextBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.listView_DFUDevice = new ElroNex.DoubleBufferListView();
            this.columnHeader1 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader2 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader3 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.columnHeader4 = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label_addr1);
            this.groupBox1.Controls.Add(this.textBox_addr);
            this.groupBox1.Controls.Add(this.label_rate);
            this.groupBox1.Controls.Add(this.label_dutyCycle);
            this.groupBox1.Controls.Add(this.comboBox_rate);
            this.groupBox1.Controls.Add(this.comboBox_dutyCycle);
            this.groupBox1.Controls.Add(this.label_addr);
            this.groupBox1.Controls.Add(this.comboBox_PortType);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.comboBoxBootOption);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.comboBoxTimeout);
            this.groupBox1.Controls.Add(this.comboBoxBootSwitch);
            this.groupBox1.Controls.Add(this.comboBoxParity);
            this.groupBox1.Controls.Add(this.comboBoxDataBits);
            this.groupBox1.Controls.Add(this.comboBoxBaudRate);
            this.groupBox1.Controls.Add(this.comboBoxPortName);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.listView_DFUDevice);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label_addr1
            // 
            resources.ApplyResources(this.label_addr1, "label_addr1");
            this.label_addr1.Name = "label_addr1";
            // 
            // textBox_addr
            // 
            resources.ApplyResources(this.textBox_addr, "textBox_addr");
            this.textBox_addr.Name = "textBox_addr";
            this.textBox_addr.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxAddr_KeyPress);
            // 
            // label_rate
            // 
            resources.ApplyResources(this.label_rate, "label_rate");
            this.label_rate.Name = "label_rate";
            // 
            // label_dutyCycle
            // 
            resources.ApplyResources(this.label_dutyCycle, "label_dutyCycle");
            this.label_dutyCycle.Name = "label_dutyCycle";
            // 
            // comboBox_rate
            // 
            this.comboBox_rate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_rate.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox_rate, "comboBox_rate");
            this.comboBox_rate.Name = "comboBox_rate";
            // 
            // comboBox_dutyCycle
            // 
            this.comboBox_dutyCycle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_dutyCycle.FormattingEnabled = true;
            this.comboBox_dutyCycle.Items.AddRange(new object[] {
            resources.GetString("comboBox_dutyCycle.Items"),
            resources.GetString("comboBox_dutyCycle.Items1")});
            resources.ApplyResources(this.comboBox_dutyCycle, "comboBox_dutyCycle");
            this.comboBox_dutyCycle.Name = "comboBox_dutyCycle";
            // 
            // label_addr
            // 
            resources.ApplyResources(this.label_addr, "label_addr");
            this.label_addr.Name = "label_addr";
            // 
            // comboBox_PortType
            // 
            this.comboBox_PortType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_PortType.FormattingEnabled = true;
            this.comboBox_PortType.Items.AddRange(new object[] {
            resources.GetString("comboBox_PortType.Items"),
            resources.GetString("comboBox_PortType.Items1")});
            resources.ApplyResources(this.comboBox_PortType, "comboBox_PortType");
            this.comboBox_PortType.Name = "comboBox_PortType";
            this.comboBox_PortType.SelectionChangeCommitted += new System.EventHandler(this.comboBox_PortType_SelectionChangeCommitted);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // comboBoxBootOption
            // 
            this.comboBoxBootOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBootOption.FormattingEnabled = true;
            this.comboBoxBootOption.Items.AddRange(new object[] {
            resources.GetString("comboBoxBootOption.Items"),
            resources.GetString("comboBoxBootOption.Items1"),
            resources.GetString("comboBoxBootOption.Items2"),
            resources.GetString("comboBoxBootOption.Items3"),
            resources.GetString("comboBoxBootOption.Items4"),
            resources.GetString("comboBoxBootOption.Items5"),
            resources.GetString("comboBoxBootOption.Items6"),
            resources.GetString("comboBoxBootOption.Items7"),
            resources.GetString("comboBoxBootOption.Items8"),
            resources.GetString("comboBoxBootOption.Items9"),
            resources.GetString("comboBoxBootOption.Items10"),
            resources.GetString("comboBoxBootOption.Items11"),
            resources.GetString("comboBoxBootOption.Items12")});
            resources.ApplyResources(this.comboBoxBootOption, "comboBoxBootOption");
            this.comboBoxBootOption.Name = "comboBoxBootOption";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // comboBoxTimeout
            // 
            this.comboBoxTimeout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTimeout.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxTimeout, "comboBoxTimeout");
            this.comboBoxTimeout.Name = "comboBoxTimeout";
            // 
            // comboBoxBootSwitch
            // 
            this.comboBoxBootSwitch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBootSwitch.FormattingEnabled = true;
            this.comboBoxBootSwitch.Items.AddRange(new object[] {
            resources.GetString("comboBoxBootSwitch.Items"),
            resources.GetString("comboBoxBootSwitch.Items1")});
            resources.ApplyResources(this.comboBoxBootSwitch, "comboBoxBootSwitch");
            this.comboBoxBootSwitch.Name = "comboBoxBootSwitch";
            this.comboBoxBootSwitch.SelectedIndexChanged += new System.EventHandler(this.comboBoxBootSwitch_SelectedIndexChanged);
            // 
            // comboBoxParity
            // 
            this.comboBoxParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxParity.FormattingEnabled = true;
            this.comboBoxParity.Items.AddRange(new object[] {
            resources.GetString("comboBoxParity.Items"),
            resources.GetString("comboBoxParity.Items1"),
            resources.GetString("comboBoxParity.Items2")});
            resources.ApplyResources(this.comboBoxParity, "comboBoxParity");
            this.comboBoxParity.Name = "comboBoxParity";
            // 
            // comboBoxDataBits
            // 
            this.comboBoxDataBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDataBits.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxDataBits, "comboBoxDataBits");
            this.comboBoxDataBits.Name = "comboBoxDataBits";
            // 
            // comboBoxBaudRate
            // 
            this.comboBoxBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxBaudRate.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxBaudRate, "comboBoxBaudRate");
            this.comboBoxBaudRate.Name = "comboBoxBaudRate";
            // 
            // comboBoxPortName
            // 
            this.comboBoxPortName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPortName.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPortName, "comboBoxPortName");
            this.comboBoxPortName.Name = "comboBoxPortName";
            this.comboBoxPortName.SelectionChangeCommitted += new System.EventHandler(this.comboBoxPortName_SelectionChangeCommitted);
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
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // buttonBack
            // 
            resources.ApplyResources(this.buttonBack, "buttonBack");
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.UseVisualStyleBackColor = true;
            // 
            // buttonNext
            // 
            resources.ApplyResources(this.buttonNext, "buttonNext");
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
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
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // comboBoxLanguage
            // 
            this.comboBoxLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLanguage.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxLanguage, "comboBoxLanguage");
            this.comboBoxLanguage.Name = "comboBoxLanguage";
            this.comboBoxLanguage.SelectionChangeCommitted += new System.EventHandler(this.comboBoxLanguage_SelectionChangeCommitted);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.comboBoxLanguage);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // textBoxInfo
            // 
            this.textBoxInfo.BackColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources(this.textBoxInfo, "textBoxInfo");
            this.textBoxInfo.Name = "textBoxInfo";
            this.textBoxInfo.ReadOnly = true;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 2000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // listView_DFUDevice
            // 
            this.listView_DFUDevice.CheckBoxes = true;
            this.listView_DFUDevice.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4});
            resources.ApplyResources(this.listView_DFUDevice, "listView_DFUDevice");
            this.listView_DFUDevice.GridLines = true;
            this.listView_DFUDevice.HideSelection = false;
            this.listView_DFUDevice.Name = "listView_DFUDevice";
            this.listView_DFUDevice.UseCompatibleStateImageBehavior = false;
            this.listView_DFUDevice.View = System.Windows.Forms.View.Details;
            this.listView_DFUDevice.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listView_DFUDevice_ItemChecked);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, "columnHeader4");
            // 
            // FormConnection
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ControlBox = false;
            this.Controls.Add(this.textBoxInfo);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormConnection";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxTimeout;
        private System.Windows.Forms.ComboBox comboBoxBootSwitch;
        private System.Windows.Forms.ComboBox comboBoxParity;
        private System.Windows.Forms.ComboBox comboBoxDataBits;
        private System.Windows.Forms.ComboBox comboBoxBaudRate;
        private System.Windows.Forms.ComboBox comboBoxPortName;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox comboBoxLanguage;
        private System.Windows.Forms.ComboBox comboBoxBootOption;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TextBox textBoxInfo;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ComboBox comboBox_PortType;
        private System.Windows.Forms.Label label10;
        private DoubleBufferListView listView_DFUDevice;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        public System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.Label label_addr;
        private System.Windows.Forms.Label label_dutyCycle;
        private System.Windows.Forms.ComboBox comboBox_dutyCycle;
        private System.Windows.Forms.ComboBox comboBox_rate;
        private System.Windows.Forms.Label label_rate;
        private System.Windows.Forms.TextBox textBox_addr;
        private System.Windows.Forms.Label label_addr1;
    }
}
