/*
 * Provides a test window that turns a hex payload typed by the user into a framed, CRC-checked
 * serial command and shows both the frames it sends and matching frames that come back. On load it
 * copies the chosen device's name, address, channel and speed from static fields of BT_Mesh, reads
 * defaults from Config.ini beside the executable, and opens the serial port at the configured baud
 * rate. The send button validates the fields, builds the frame with strTobyte, findValue and
 * CRC16, and writes it through sendBytes. Incoming bytes are collected across DataReceived events
 * in a shared buffer until a whole frame is present, then formatted on the UI thread. Closing the
 * form closes the port, after waiting for any running receive handler if the port is open, and
 * then raises _sendClose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO.Ports;
namespace BT_Mesh
{
    /// <summary>
    /// The form owns its own SerialPort, and its receive state lives in instance fields shared
    /// between the serial event thread and the UI thread.
    /// </summary>
    public class Send : Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label labelMac;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelNetwork;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RichTextBox richBoxRecvArea;
        private System.Windows.Forms.TextBox textBoxSendArea;
        private System.Windows.Forms.ComboBox comboBoxKeyIndex;
        private System.Windows.Forms.TextBox textBoxTtl;
        private System.Windows.Forms.Label labelKeyIndex;
        private System.Windows.Forms.Label labelTtl;
        private System.Windows.Forms.TextBox textBoxMaxDelay;
        private System.Windows.Forms.Label labelMaxDelay;
        private System.Windows.Forms.TextBox textBoxDstAddr;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button buttonSendData;
        private System.Windows.Forms.LinkLabel linkLabelClearSend;
        private System.Windows.Forms.LinkLabel linkLabelClearRecv;
        private System.Windows.Forms.ComboBox comboBoxSpeed;
        private System.Windows.Forms.TextBox textBoxChannel;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label labelChannel;

        /// <summary>
        /// Used by SetHintText; the string is marshalled as a wide string pointer in lParam.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, [MarshalAs(UnmanagedType.LPWStr)]string lParam);

        [DllImport("user32.dll")]
        private static extern bool SendMessage(IntPtr hwnd, int msg, int wParam, System.Text.StringBuilder lParam);

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the controls and hooks the handlers that drive sending, channel checking
        /// (TextChanged and KeyPress), hint handling (Enter and Leave) and the form lifetime (Load
        /// and FormClosed).
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.labelMac = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.labelNetwork = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.richBoxRecvArea = new System.Windows.Forms.RichTextBox();
            this.textBoxSendArea = new System.Windows.Forms.TextBox();
            this.comboBoxKeyIndex = new System.Windows.Forms.ComboBox();
            this.textBoxTtl = new System.Windows.Forms.TextBox();
            this.labelKeyIndex = new System.Windows.Forms.Label();
            this.labelTtl = new System.Windows.Forms.Label();
            this.textBoxMaxDelay = new System.Windows.Forms.TextBox();
            this.labelMaxDelay = new System.Windows.Forms.Label();
            this.textBoxDstAddr = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.buttonSendData = new System.Windows.Forms.Button();
            this.linkLabelClearSend = new System.Windows.Forms.LinkLabel();
            this.linkLabelClearRecv = new System.Windows.Forms.LinkLabel();
            this.comboBoxSpeed = new System.Windows.Forms.ComboBox();
            this.textBoxChannel = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.labelChannel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(10, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 14);
            this.label1.TabIndex = 22;
            this.label1.Text = "名称：";
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelName.Location = new System.Drawing.Point(65, 14);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(0, 14);
            this.labelName.TabIndex = 23;
            // 
            // labelMac
            // 
            this.labelMac.AutoSize = true;
            this.labelMac.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelMac.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelMac.Location = new System.Drawing.Point(277, 14);
            this.labelMac.Name = "labelMac";
            this.labelMac.Size = new System.Drawing.Size(0, 14);
            this.labelMac.TabIndex = 25;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label3.Location = new System.Drawing.Point(201, 14);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(70, 14);
            this.label3.TabIndex = 24;
            this.label3.Text = "Mac地址：";
            // 
            // labelNetwork
            // 
            this.labelNetwork.AutoSize = true;
            this.labelNetwork.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelNetwork.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelNetwork.Location = new System.Drawing.Point(502, 14);
            this.labelNetwork.Name = "labelNetwork";
            this.labelNetwork.Size = new System.Drawing.Size(0, 14);
            this.labelNetwork.TabIndex = 27;
            this.labelNetwork.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label4.Location = new System.Drawing.Point(419, 14);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(77, 14);
            this.label4.TabIndex = 26;
            this.label4.Text = "网络地址：";
            this.label4.Visible = false;
            // 
            // richBoxRecvArea
            // 
            this.richBoxRecvArea.Location = new System.Drawing.Point(7, 39);
            this.richBoxRecvArea.Name = "richBoxRecvArea";
            this.richBoxRecvArea.Size = new System.Drawing.Size(729, 250);
            this.richBoxRecvArea.TabIndex = 28;
            this.richBoxRecvArea.Text = "";
            // 
            // textBoxSendArea
            // 
            this.textBoxSendArea.Location = new System.Drawing.Point(7, 303);
            this.textBoxSendArea.Multiline = true;
            this.textBoxSendArea.Name = "textBoxSendArea";
            this.textBoxSendArea.Size = new System.Drawing.Size(729, 118);
            this.textBoxSendArea.TabIndex = 29;
            this.textBoxSendArea.TextChanged += new System.EventHandler(this.textBoxSendArea_TextChanged);
            this.textBoxSendArea.Enter += new System.EventHandler(this.Textbox_Enter);
            this.textBoxSendArea.Leave += new System.EventHandler(this.Textbox_Leave);
            // 
            // comboBoxKeyIndex
            // 
            this.comboBoxKeyIndex.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.comboBoxKeyIndex.FormattingEnabled = true;
            this.comboBoxKeyIndex.Items.AddRange(new object[] {
            "0",
            "1"});
            this.comboBoxKeyIndex.Location = new System.Drawing.Point(162, 359);
            this.comboBoxKeyIndex.Name = "comboBoxKeyIndex";
            this.comboBoxKeyIndex.Size = new System.Drawing.Size(119, 22);
            this.comboBoxKeyIndex.TabIndex = 33;
            this.comboBoxKeyIndex.Text = "0";
            // 
            // textBoxTtl
            // 
            this.textBoxTtl.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxTtl.Location = new System.Drawing.Point(162, 327);
            this.textBoxTtl.Name = "textBoxTtl";
            this.textBoxTtl.Size = new System.Drawing.Size(119, 23);
            this.textBoxTtl.TabIndex = 32;
            this.textBoxTtl.Text = "3";
            // 
            // labelKeyIndex
            // 
            this.labelKeyIndex.AutoSize = true;
            this.labelKeyIndex.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelKeyIndex.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelKeyIndex.Location = new System.Drawing.Point(10, 360);
            this.labelKeyIndex.Name = "labelKeyIndex";
            this.labelKeyIndex.Size = new System.Drawing.Size(154, 14);
            this.labelKeyIndex.TabIndex = 31;
            this.labelKeyIndex.Text = "密钥索引(key_index)：";
            // 
            // labelTtl
            // 
            this.labelTtl.AutoSize = true;
            this.labelTtl.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelTtl.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelTtl.Location = new System.Drawing.Point(10, 330);
            this.labelTtl.Name = "labelTtl";
            this.labelTtl.Size = new System.Drawing.Size(112, 14);
            this.labelTtl.TabIndex = 30;
            this.labelTtl.Text = "网络深度(ttl)：";
            // 
            // textBoxMaxDelay
            // 
            this.textBoxMaxDelay.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxMaxDelay.Location = new System.Drawing.Point(502, 327);
            this.textBoxMaxDelay.Name = "textBoxMaxDelay";
            this.textBoxMaxDelay.Size = new System.Drawing.Size(119, 23);
            this.textBoxMaxDelay.TabIndex = 35;
            this.textBoxMaxDelay.Text = "20";
            // 
            // labelMaxDelay
            // 
            this.labelMaxDelay.AutoSize = true;
            this.labelMaxDelay.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelMaxDelay.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelMaxDelay.Location = new System.Drawing.Point(286, 330);
            this.labelMaxDelay.Name = "labelMaxDelay";
            this.labelMaxDelay.Size = new System.Drawing.Size(210, 14);
            this.labelMaxDelay.TabIndex = 34;
            this.labelMaxDelay.Text = "最大延迟响应时间(max_delay)：";
            // 
            // textBoxDstAddr
            // 
            this.textBoxDstAddr.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxDstAddr.Location = new System.Drawing.Point(549, 432);
            this.textBoxDstAddr.Name = "textBoxDstAddr";
            this.textBoxDstAddr.Size = new System.Drawing.Size(72, 23);
            this.textBoxDstAddr.TabIndex = 37;
            this.textBoxDstAddr.Text = "1000";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(389, 435);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(147, 14);
            this.label2.TabIndex = 36;
            this.label2.Text = "接收地址(dst_addr)：";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label5.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label5.Location = new System.Drawing.Point(530, 435);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(21, 14);
            this.label5.TabIndex = 38;
            this.label5.Text = "0x";
            // 
            // buttonSendData
            // 
            this.buttonSendData.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Red;
            this.buttonSendData.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.buttonSendData.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonSendData.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonSendData.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonSendData.Location = new System.Drawing.Point(646, 427);
            this.buttonSendData.Name = "buttonSendData";
            this.buttonSendData.Size = new System.Drawing.Size(90, 30);
            this.buttonSendData.TabIndex = 39;
            this.buttonSendData.Text = "发送数据";
            this.buttonSendData.UseVisualStyleBackColor = true;
            this.buttonSendData.Click += new System.EventHandler(this.buttonSendData_Click);
            // 
            // linkLabelClearSend
            // 
            this.linkLabelClearSend.AutoSize = true;
            this.linkLabelClearSend.Location = new System.Drawing.Point(667, 296);
            this.linkLabelClearSend.Name = "linkLabelClearSend";
            this.linkLabelClearSend.Size = new System.Drawing.Size(65, 12);
            this.linkLabelClearSend.TabIndex = 40;
            this.linkLabelClearSend.TabStop = true;
            this.linkLabelClearSend.Text = "清空发送区";
            this.linkLabelClearSend.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelClearSend_LinkClicked);
            // 
            // linkLabelClearRecv
            // 
            this.linkLabelClearRecv.AutoSize = true;
            this.linkLabelClearRecv.Location = new System.Drawing.Point(667, 31);
            this.linkLabelClearRecv.Name = "linkLabelClearRecv";
            this.linkLabelClearRecv.Size = new System.Drawing.Size(65, 12);
            this.linkLabelClearRecv.TabIndex = 41;
            this.linkLabelClearRecv.TabStop = true;
            this.linkLabelClearRecv.Text = "清空接收区";
            this.linkLabelClearRecv.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelClearRecv_LinkClicked);
            // 
            // comboBoxSpeed
            // 
            this.comboBoxSpeed.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.comboBoxSpeed.FormattingEnabled = true;
            this.comboBoxSpeed.Items.AddRange(new object[] {
            "0(1.2kbps)",
            "1(1.8kbps)",
            "2(3.2kbps)",
            "3(5.6kbps)"});
            this.comboBoxSpeed.Location = new System.Drawing.Point(259, 432);
            this.comboBoxSpeed.Name = "comboBoxSpeed";
            this.comboBoxSpeed.Size = new System.Drawing.Size(100, 22);
            this.comboBoxSpeed.TabIndex = 45;
            // 
            // textBoxChannel
            // 
            this.textBoxChannel.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxChannel.Location = new System.Drawing.Point(48, 432);
            this.textBoxChannel.Name = "textBoxChannel";
            this.textBoxChannel.Size = new System.Drawing.Size(57, 23);
            this.textBoxChannel.TabIndex = 44;
            this.textBoxChannel.TextChanged += new System.EventHandler(this.textBoxChannel_TextChanged);
            this.textBoxChannel.KeyPress += new KeyPressEventHandler(textBoxChannel_KeyPress);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label6.Location = new System.Drawing.Point(211, 435);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(49, 14);
            this.label6.TabIndex = 43;
            this.label6.Text = "速率：";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label7.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label7.Location = new System.Drawing.Point(4, 435);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(49, 14);
            this.label7.TabIndex = 42;
            this.label7.Text = "信道：";
            // 
            // labelChannel
            // 
            this.labelChannel.AutoSize = true;
            this.labelChannel.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelChannel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelChannel.Location = new System.Drawing.Point(107, 435);
            this.labelChannel.Name = "labelChannel";
            this.labelChannel.Size = new System.Drawing.Size(0, 14);
            this.labelChannel.TabIndex = 46;
            // 
            // Send
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(744, 462);
            this.Controls.Add(this.labelChannel);
            this.Controls.Add(this.comboBoxSpeed);
            this.Controls.Add(this.textBoxChannel);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.linkLabelClearSend);
            this.Controls.Add(this.textBoxSendArea);
            this.Controls.Add(this.linkLabelClearRecv);
            this.Controls.Add(this.buttonSendData);
            this.Controls.Add(this.textBoxDstAddr);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxMaxDelay);
            this.Controls.Add(this.labelMaxDelay);
            this.Controls.Add(this.comboBoxKeyIndex);
            this.Controls.Add(this.textBoxTtl);
            this.Controls.Add(this.labelKeyIndex);
            this.Controls.Add(this.labelTtl);
            this.Controls.Add(this.richBoxRecvArea);
            this.Controls.Add(this.labelNetwork);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.labelMac);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(760, 500);
            this.Name = "Send";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "通信测试";
            this.FormClosed += new FormClosedEventHandler(this.Send_FormClosed);
            this.Load += new EventHandler(this.Send_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        //关闭窗体事件准备（将数据传回主窗体）
        public event SendClose _sendClose;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Send_Load joins this file name to the executing assembly's folder to build the full
        /// path.
        /// </summary>
        private string _iniFilePath;
        private string _iniFileName = "Config.ini";
        /// <summary>
        /// Defaults kept when Config.ini gives an empty value for a key; otherwise Send_Load
        /// overwrites both these fields and the matching controls.
        /// </summary>
        private int ttl_value = 3;
        private int key_index_value = 0;
        private int max_delay_value = 20;

        /// <summary>
        /// Created with the form and closed and disposed in Send_FormClosed.
        /// </summary>
        System.IO.Ports.SerialPort Com_Port = new System.IO.Ports.SerialPort();
        /// <summary>
        /// Listening is true while Comm_Receivedata runs on the serial thread; Closing tells that
        /// handler to return at once, so Send_FormClosed can wait before closing the port.
        /// </summary>
        private bool Listening = false;                      //是否正在监听串口中  
        private bool Closing = false;//是否正在关闭串口  
        private bool Opencom_success_flag = false;
        /// <summary>
        /// Com_Read_ByteLength holds the driver's pending byte count; Buf_StartPosition counts the
        /// bytes of the current frame already in buf (0 between frames); Com_ByteLength is the full
        /// length of the last completed frame, read by the UI-thread delegate.
        /// </summary>
        private int Com_Read_ByteLength = 0;
        private int Buf_StartPosition = 0;
        private int Com_ByteLength = 0;
        /// <summary>
        /// Holds one frame at a time; a frame whose declared size exceeds 4096 bytes is discarded.
        /// </summary>
        private byte[] buf = new byte[4096];
        private string recv = "";
        private int baudrate = 115200;

        /// <summary>
        /// False while the box only shows the grey hint; Textbox_Leave sets it from the text
        /// present when focus leaves.
        /// </summary>
        private bool textboxHasText = false;//判断文本框是否已经被输入文本
        System.Text.StringBuilder Builder = new System.Text.StringBuilder();

        public Send()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sends message 0x1501 with the text to the control's window handle; reading Handle
        /// creates the handle if it does not exist yet.
        /// </summary>
        public static void SetHintText(Control control, string text)
        {
            SendMessage(control.Handle, 0x1501, 0, text);
        }
        //函数：初始化界面，参数读取，串口打开操作
        private void Send_Load(object sender, System.EventArgs e)
        {
            // Read from static fields of BT_Mesh; chooseSpeed becomes an index into the four speed
            // items, so it must be 0 to 3.
            labelName.Text = BT_Mesh.chooseName;
            labelMac.Text = BT_Mesh.chooseMac;
            labelNetwork.Text = "0x" + BT_Mesh.chooseNetwork;

            textBoxDstAddr.Text = BT_Mesh.chooseNetwork;
            textBoxChannel.Text = BT_Mesh.chooseChannel;
            comboBoxSpeed.SelectedIndex = Convert.ToInt16(BT_Mesh.chooseSpeed);
            /////读取配置文件参数初始化网关
            //获取Ini文件名和路径 
            _iniFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + _iniFileName;

            //2.确定Ini文件中的键读取值  
            string ini_ttl = IniOP.staticReadValue("Ttl", "Ttl", _iniFilePath, 50);
            // Each key is looked up in a section of the same name; an empty result leaves the
            // default field and control text unchanged.
            string ini_keyindex = IniOP.staticReadValue("KeyIndex", "KeyIndex", _iniFilePath, 50);
            string ini_maxdelay = IniOP.staticReadValue("MaxDelay", "MaxDelay", _iniFilePath, 50);
            string ini_baudrate = IniOP.staticReadValue("Baudrate", "Baudrate", _iniFilePath, 50);
            if (ini_baudrate != "")
                baudrate = Convert.ToInt32(ini_baudrate);

            // A value found in the file sets both the stored field and the visible control, so the
            // user starts from the saved setting.
            if (ini_ttl != "")
            {
                ttl_value = Convert.ToInt32(ini_ttl);
                textBoxTtl.Text = ini_ttl;
            }
            if (ini_keyindex != "")
            {
                key_index_value = Convert.ToInt32(ini_keyindex);
                comboBoxKeyIndex.Text = ini_keyindex;
            }
            if (ini_maxdelay != "")
            {
                max_delay_value = Convert.ToInt32(ini_maxdelay);
                textBoxMaxDelay.Text = ini_maxdelay;
            }
            ///读取父窗口串口参数，打开指定串口
            if (BT_Mesh.choosePort != "")
            {
                try
                {
                    Com_Port.PortName = BT_Mesh.choosePort;

                    if (Com_Port.IsOpen)
                    {
                        Com_Port.Close();
                    }

                    // 8 data bits, one stop bit, no parity, RTS on, and GB2312 for any text I/O;
                    // frames themselves are written as raw bytes.
                    Com_Port.BaudRate = baudrate;
                    Com_Port.DataBits = 8;
                    Com_Port.StopBits = StopBits.One;
                    Com_Port.Parity = Parity.None;
                    Com_Port.RtsEnable = true;
                    Com_Port.Encoding = System.Text.Encoding.GetEncoding("GB2312");

                    //打开串口  
                    Com_Port.Open();
                    // The receive handler is attached only after a successful Open, so a port that
                    // failed to open never reaches Comm_Receivedata.
                    if (Com_Port.IsOpen)
                    {
                        //串口打开成功，注册数据处理程序
                        Com_Port.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(Comm_Receivedata);
                    }
                    else
                    {
                        //不成功
                        MessageBox.Show("串口打开失败，事件注册未成功", "提示:");
                        // Returning here skips the hint setup below, leaving the send box empty
                        // and black.
                        return;
                    }
                }
                catch (Exception e1)
                {
                    // An exception from opening is shown and loading goes on to set up the hint;
                    // sendBytes later reports the closed port.
                    MessageBox.Show(e1.Message);
                }

            }

            // Sets both the cue text and the same text in grey; Textbox_Enter clears it, and
            // buttonSendData refuses it while textboxHasText is false.
            SetHintText(textBoxSendArea, "请输入十六进制数：例如01 02 03 ...");
            textBoxSendArea.Text = "请输入十六进制数：例如01 02 03 ...";
            textBoxSendArea.ForeColor = System.Drawing.Color.Gray;
            textboxHasText = false;
        }
        //事件：清空接收区按键
        private void linkLabelClearRecv_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            richBoxRecvArea.Text = "";
        }
        //事件：清空发送区
        private void linkLabelClearSend_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // Only the text is cleared; textboxHasText and the text colour stay as they were.
            textBoxSendArea.Text = "";
        }

        //事件：数据发送函数
        private void buttonSendData_Click(object sender, System.EventArgs e)
        {
            // The grey hint counts as no data.
            if (textBoxSendArea.Text == "" || !textboxHasText)
            {
                MessageBox.Show("发送数据不能为空");
            }
            else if (textBoxChannel.Text == "")
            {
                MessageBox.Show("信道不能为空");
            }
            else
            {
                // Channel is checked against 0 to 95 again here because the box can still hold a
                // value that TextChanged warned about. Text that is no 16-bit number is out of range too.
                short channel;
                if (!short.TryParse(textBoxChannel.Text, out channel) || channel < 0 || channel > 95)
                {
                    MessageBox.Show("信道设置范围：0~95");
                }
                else if (comboBoxSpeed.Text == "")
                {
                    MessageBox.Show("速率不能为空");
                }
                else if (textBoxDstAddr.Text == "")
                {
                    MessageBox.Show("接收地址(dst_addr)不能为空");
                }
                else
                {
                    byte[] bytes_data_addr;
                    // Any 0x prefix is dropped and the text is left-padded to four hex digits, so
                    // "1" becomes "0001" and gives {0x00, 0x01}.
                    bytes_data_addr = strTobyte(textBoxDstAddr.Text.Replace("0x", "").PadLeft(4, '0'));

                    byte[] bytes_send = strTobyte(textBoxSendArea.Text);
                    // Layout for an N-byte payload is 13 header bytes, the payload, then 2 CRC
                    // bytes, N + 15 in all; for "01 02 03", N = 3 and the frame is 18 bytes.
                    byte[] bytes_send_All = new byte[bytes_send.Length + 15];
                    bytes_send_All[0] = 0x87;
                    bytes_send_All[1] = 0x40;
                    bytes_send_All[2] = 0x11;
                    // Bytes 3 and 4 carry N + 8, low byte first; for N = 3 that is 0x0B, 0x00.
                    bytes_send_All[3] = (byte)((bytes_send.Length + 8) % 256);
                    bytes_send_All[4] = (byte)((bytes_send.Length + 8) / 256);
                    // The address text is padded with zeros to four digits, so it parses to at least
                    // two bytes. It goes out low byte first: "1000" parses to {0x10, 0x00}, so
                    // byte 5 = 0x00 and byte 6 = 0x10.
                    bytes_send_All[5] = bytes_data_addr[1];
                    bytes_send_All[6] = bytes_data_addr[0];
                    // Bytes 7 and 8 are always zero here.
                    bytes_send_All[7] = 0x00;
                    bytes_send_All[8] = 0x00;
                    // The range check above keeps the channel within one byte.
                    bytes_send_All[9] = Convert.ToByte(textBoxChannel.Text);
                    // findValue keeps the digits before "(", so "2(3.2kbps)" writes 2.
                    bytes_send_All[10] = Convert.ToByte(findValue(comboBoxSpeed.Text));

                    // Bytes 11 and 12 hold the bare payload length N, low byte first; sendBytes
                    // reads them back for its log line.
                    bytes_send_All[11] = (byte)(bytes_send.Length % 256);
                    bytes_send_All[12] = (byte)(bytes_send.Length / 256);

                    Array.Copy(bytes_send, 0, bytes_send_All, 13, bytes_send.Length);

                    // The CRC covers every byte before the two CRC slots and is stored low byte
                    // first, since CRC16 returns {high, low}.
                    byte[] byteCRC = CRC16(bytes_send_All, 0, bytes_send_All.Length - 2);
                    bytes_send_All[bytes_send_All.Length - 2] = byteCRC[1];
                    bytes_send_All[bytes_send_All.Length - 1] = byteCRC[0];
                    sendBytes(bytes_send_All);
                }
            }
        }

        /// <summary>
        /// Returns the text before the first "(", or "" when there is none or it is the first
        /// character.
        /// </summary>
        private string findValue(string value)
        {
            string answer = "";
            int index = value.IndexOf("(");
            if (index > 0)
            {
                answer = value.Substring(0, index);
            }
            return answer;
        }

        ///函数：接收回调函数串口数据读
        ///事件：数据接收函数
        private void Comm_Receivedata(object sender, SerialDataReceivedEventArgs e) //接收事件 
        {
            // Runs on a serial-port thread. A frame is a 6-byte header whose bytes 4 and 5 give a
            // length L, low byte first, and the whole frame is L + 8 bytes.
            if (Closing) return;//如果正在关闭，忽略操作  
            Listening = true;//设置标记，说明我已经开始处理数据，一会儿要使用的  
            try
            {
                Com_Read_ByteLength = Com_Port.BytesToRead;

                // Until the 6-byte header is complete, the bytes waiting are added to buf after
                // the part of the frame gathered earlier.
                if (Buf_StartPosition + Com_Read_ByteLength < 6)
                {
                    Com_Port.Read(buf, Buf_StartPosition, Com_Read_ByteLength);
                    Buf_StartPosition = Buf_StartPosition + Com_Read_ByteLength;
                    return;
                }
                else
                {
                    // Reset point: the position is cleared and pending driver bytes are dropped,
                    // so the next event starts a fresh frame.
                    if (Buf_StartPosition + 6 > buf.Length)
                    {
                        Buf_StartPosition = 0;
                        Com_Port.DiscardInBuffer();
                        return;
                    }
                    // Only the header bytes not yet in buf are read, so a frame's tail is never read
                    // past.
                    if (Buf_StartPosition < 6)
                    {
                        Com_Port.Read(buf, Buf_StartPosition, 6 - Buf_StartPosition);
                        Buf_StartPosition = 6;
                    }
                    Com_Read_ByteLength = Com_Port.BytesToRead;
                    // Example: header 87 40 xx xx 0A 00 gives L = 10, so 18 bytes are expected; if
                    // 14 bytes are waiting once the header is in, 6 + 14 >= 18, so 12 are read
                    // below and the last 2 stay in the driver's buffer for the next event.
                    int data_length = buf[5] * 256 + buf[4];
                    // A frame too big for buf, or one already read past its own length, is dropped
                    // along with everything pending.
                    if (data_length + 8 > buf.Length || Buf_StartPosition > data_length + 8)
                    {
                        Buf_StartPosition = 0;
                        Com_Port.DiscardInBuffer();
                        return;
                    }
                    // Not all of the frame has arrived yet. What is there is kept in buf, and the
                    // next DataReceived event continues at Buf_StartPosition.
                    if (Buf_StartPosition + Com_Read_ByteLength < data_length + 8)
                    {
                        Com_Port.Read(buf, Buf_StartPosition, Com_Read_ByteLength);
                        Buf_StartPosition = Buf_StartPosition + Com_Read_ByteLength;
                        return;
                    }
                    else
                    {
                        // Reads exactly the bytes that finish this frame and resets the position
                        // for the next one.
                        Com_Port.Read(buf, Buf_StartPosition, data_length + 8 - Buf_StartPosition);
                        Buf_StartPosition = 0;
                        Com_ByteLength = data_length + 8;

                        // Frames with another first byte are consumed but not shown.
                        if (buf[0] != 0x87)
                        {
                            return;
                        }

                        // Runs on the UI thread and only handles frames longer than 8 bytes whose
                        // second byte is 0x40 or 0x41.
                        EventHandler method = delegate
                        {
                            if (Com_ByteLength > 8)
                            {
                                if (buf[1] == 0x40 || buf[1] == 0x41)
                                {
                                    int offset = 0;
                                    // Walks packets laid end to end, each 8 plus its own length
                                    // bytes, stopping when one would run past Com_ByteLength.
                                    while ((Com_ByteLength - 7) >= offset)
                                    {
                                        int data_length_one = buf[5 + offset] * 256 + buf[4 + offset];
                                        if (Com_ByteLength >= (8 + data_length_one + offset))
                                        {
                                            string recv_string = "";

                                            // Packets with zero length are not shown, and the
                                            // fields below need bytes up to offset 18 to lie
                                            // inside buf.
                                            if (data_length_one != 0 && 19 + offset <= buf.Length)
                                            {
                                                string info_LQI, info_dataoriginaddr;
                                                // Bytes 8 and 9 are read low byte first and 65536 is
                                                // subtracted, so 0xC4 0xFF gives 65476 - 65536 =
                                                // -60.
                                                info_LQI = (buf[9 + offset] * 256 + buf[8 + offset] - 65536).ToString();
                                                // Printed high byte first: byte 6 = 0x34 and byte 7
                                                // = 0x12 print as 0x1234.
                                                info_dataoriginaddr = "0x" + buf[7 + offset].ToString("X2") + buf[6 + offset].ToString("X2");
                                                // The length shown comes from bytes 17 and 18, low
                                                // byte first, not from the header length.
                                                string info_length = (buf[18 + offset] * 256 + buf[17 + offset]).ToString();
                                                string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
                                                recv_string = "[RECV] " + time + " 接收地址：" + info_dataoriginaddr + " 数据长度：" + info_length + " 信号值：" + info_LQI + "\n                               " + byteToString(buf, offset, 8 + data_length_one + offset);
                                            }
                                            if (recv_string != "")
                                            {
                                                // Putting the caret at the end with no selection
                                                // makes SelectionColor apply to the appended text,
                                                // so received lines show green.
                                                richBoxRecvArea.Focus();
                                                richBoxRecvArea.SelectionStart = richBoxRecvArea.TextLength;
                                                richBoxRecvArea.SelectionLength = 0;
                                                richBoxRecvArea.SelectionColor = System.Drawing.Color.Green;
                                                richBoxRecvArea.AppendText(recv_string + "\r\n");
                                            }
                                            offset = offset + 8 + data_length_one;
                                        }
                                        else
                                            break;
                                    }
                                }
                            }
                        };
                        // Invoke blocks this thread until the UI thread has run the delegate, so
                        // buf is not overwritten meanwhile and Listening stays true until then.
                        this.Invoke(method);
                    }
                }
            }
            catch (Exception EX)
            {
                // Any exception ends this event; the finally still clears Listening so closing can
                // proceed.
                MessageBox.Show(EX.Message);
            }
            finally
            {
                Listening = false;//我用完了，ok了，设置标记，说明我不再使用了  
            }
        }

        //事件：关闭窗口处理
        private void Send_FormClosed(object sender, FormClosedEventArgs e)
        {
            //关闭串口
            if (Com_Port.IsOpen)
            {
                // Closing makes new receive events return at once; DoEvents keeps the UI thread
                // pumping so a handler blocked in Invoke can finish and clear Listening, otherwise
                // this loop and that handler would wait on each other.
                Closing = true;
                while (Listening)
                    Application.DoEvents();
                Com_Port.Close();
                Com_Port.Dispose();
                Closing = false;
                Opencom_success_flag = false;
            }
            // Raised after the port is handled, whether or not it was open.
            _sendClose();
        }

///函数：将字节数据按串口格式发送，将结果返回给操作者数据接收区 2017.2.28
///函数：通信字节数据发送函数，直接调用
private void sendBytes(byte[] command) {
    // Writes the frame as raw bytes, then logs it in blue with the payload length from bytes 11
    // and 12 and a hex dump of the whole frame; with the port closed nothing is written.
    if (Com_Port.IsOpen)
    {
        string time = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff");
        Com_Port.Write(command, 0, command.Length);
        richBoxRecvArea.Focus();
        richBoxRecvArea.SelectionStart = richBoxRecvArea.TextLength;
        richBoxRecvArea.SelectionLength = 0;
        richBoxRecvArea.SelectionColor = System.Drawing.Color.Blue;
        int length = command[11] + command[12] * 256;
        richBoxRecvArea.AppendText("[SEND] " + time + " 发送地址：0x" + textBoxDstAddr.Text + " 数据长度：" + length + "\n                               " + byteToString(command, 0, command.Length) + "\r\n");
    }
    else MessageBox.Show("请先连接网关！");
}

        //函数：CRC16校验函数
        public static byte[] CRC16(byte[] data, int offset, int length)
        {
            // Bitwise CRC starting from 0 with the reflected polynomial 0xA001 over indexes from
            // offset up to, not including, length; callers pass offset 0, so length is also a
            // count. A length of 0 or less returns two zero bytes.
            if (length > 0)
            {
                ushort crc = 0;
                for (int i = offset; i < length; i++)
                {
                    crc ^= data[i];

                    for (int j = 0; j < 8; j++)
                    {
                        crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                    }
                }
                byte hi = (byte)((crc & 0xFF00) >> 8);  //高位置  
                byte lo = (byte)(crc & 0x00FF);         //低位置  


                byte[] buffer = new byte[2];
                buffer[0] = hi;
                buffer[1] = lo;
                return buffer;
            }
            return new byte[2];
        }
        //函数：字节数组转十六进制字符串 2017.03.02
        private string byteToString(byte[] data, int offset, int length)
        {
            // The last argument is an exclusive end index: (data, 2, 5) prints bytes 2, 3 and 4,
            // each as two hex digits and a space.
            string str = "";
            for (int i = offset; i < length; i++)
            {
                str = str + data[i].ToString("X2") + " ";
            }
            return str;
        }

        //函数：十六进制字符串转字节数组，两个字符转化成一个字节 2017.03.02
        private byte[] strTobyte(string hexString)
        {
            // Spaces anywhere are ignored, so "0102" and "01 02" give the same bytes; characters
            // that are not hex make Convert.ToByte throw FormatException.
            hexString = hexString.Replace(" ", "");
            // An odd number of hex digits leaves the last pair as a digit and a space, which is
            // read as that one digit.
            if ((hexString.Length % 2) != 0)
                hexString += " ";
            // For "1 23", the text becomes "123 " and gives {0x12, 0x03}.
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2).Trim(),16);
            return returnBytes;
        }

        //函数：界面辅助功能验证
        //事件：信道数据监控
        private void textBoxChannel_TextChanged(object sender, System.EventArgs e)
        {
            // An empty box is allowed while typing; the send button rejects it.
            if (textBoxChannel.Text != "")
            {
                short channel;
                // A valid channel shows its frequency, 470.3 MHz plus 0.2 MHz per channel, so 5
                // shows (471.3MHz) and 95 shows (489.3MHz); an invalid value leaves the last label
                // text.
                if (!short.TryParse(textBoxChannel.Text, out channel) || channel < 0 || channel > 95)
                {
                    MessageBox.Show("信道设置范围：0~95");
                }
                else
                    labelChannel.Text = "(" + ((470300000 + channel * 200000) / 1000000.0) + "MHz)";
            }
        }

        //事件:数据输入限制
        void textBoxChannel_KeyPress(object sender, KeyPressEventArgs e)
        {
            //如果输入的不是数字键，也不是Backspace键，则取消该输入
            if (!(e.KeyChar == '\b'))
            {
                // KeyPress only filters typed keys; pasted text still reaches TextChanged, so the
                // range is checked there and again on send.
                if (e.KeyChar < '0' || e.KeyChar > '9')
                {
                    e.Handled = true;
                }
            }
        }
        private void textBoxSendArea_TextChanged(object sender, System.EventArgs e)
        {

        }
        /// <summary>
        /// Clears the grey hint when focus arrives but leaves real text in place.
        /// </summary>
        private void Textbox_Enter(object sender, System.EventArgs e)
        {
            if (!textboxHasText)
                textBoxSendArea.Text = "";
            textBoxSendArea.ForeColor = System.Drawing.Color.Black;
        }
        /// <summary>
        /// An empty box gets the hint back; any other text, even spaces only, marks the box as
        /// holding data.
        /// </summary>
        private void Textbox_Leave(object sender, System.EventArgs e)
        {
            if (textBoxSendArea.Text == "")
            {
                textBoxSendArea.Text = "请输入十六进制数：例如01 02 03 ...";
                textBoxSendArea.ForeColor = System.Drawing.Color.Gray;
                textboxHasText = false;
            }
            else
                textboxHasText = true;
        }
    }
}
