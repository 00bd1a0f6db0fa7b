/*
 * Keeps a list of mesh devices and opens a communication window for one of them. On load it fills
 * the grid from a CSV beside the executable and lists the serial ports. The add-device and
 * network-parameter dialogs return their values through events raised as they close. The public
 * static choose* fields carry the chosen device, port and parameters to NetworkParameter and Send,
 * so they must be set before those forms load.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.IO.Ports;
namespace BT_Mesh
{
    public class BT_Mesh : Form
    {
        private System.Windows.Forms.DataGridView dataGridViewDevice;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxPort;
        private System.Windows.Forms.Button buttonAddDevice;
        private System.Windows.Forms.Button buttonNetworkParameter;
        private System.Windows.Forms.Button buttonSend;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The grid is read-only with single, full-row selection, so CurrentRow, when set, is one
        /// whole device row for buttonSend_Click; the Load handler is also wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridViewDevice = new System.Windows.Forms.DataGridView();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxPort = new System.Windows.Forms.ComboBox();
            this.buttonAddDevice = new System.Windows.Forms.Button();
            this.buttonNetworkParameter = new System.Windows.Forms.Button();
            this.buttonSend = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDevice)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridViewDevice
            // 
            this.dataGridViewDevice.AllowUserToAddRows = false;
            this.dataGridViewDevice.AllowUserToDeleteRows = false;
            this.dataGridViewDevice.Location = new System.Drawing.Point(7, 48);
            this.dataGridViewDevice.MultiSelect = false;
            this.dataGridViewDevice.Name = "dataGridViewDevice";
            this.dataGridViewDevice.ReadOnly = true;
            this.dataGridViewDevice.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewDevice.Size = new System.Drawing.Size(729, 370);
            this.dataGridViewDevice.TabIndex = 5;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(10, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "串口：";
            // 
            // comboBoxPort
            // 
            this.comboBoxPort.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.comboBoxPort.FormattingEnabled = true;
            this.comboBoxPort.Location = new System.Drawing.Point(65, 13);
            this.comboBoxPort.Name = "comboBoxPort";
            this.comboBoxPort.Size = new System.Drawing.Size(180, 22);
            this.comboBoxPort.TabIndex = 1;
            // 
            // buttonAddDevice
            // 
            this.buttonAddDevice.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonAddDevice.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonAddDevice.Location = new System.Drawing.Point(430, 9);
            this.buttonAddDevice.Name = "buttonAddDevice";
            this.buttonAddDevice.Size = new System.Drawing.Size(90, 30);
            this.buttonAddDevice.TabIndex = 2;
            this.buttonAddDevice.Text = "添加设备";
            this.buttonAddDevice.UseVisualStyleBackColor = true;
            this.buttonAddDevice.Click += new System.EventHandler(this.buttonAddDevice_Click);
            // 
            // buttonNetworkParameter
            // 
            this.buttonNetworkParameter.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonNetworkParameter.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonNetworkParameter.Location = new System.Drawing.Point(538, 9);
            this.buttonNetworkParameter.Name = "buttonNetworkParameter";
            this.buttonNetworkParameter.Size = new System.Drawing.Size(90, 30);
            this.buttonNetworkParameter.TabIndex = 3;
            this.buttonNetworkParameter.Text = "网络参数";
            this.buttonNetworkParameter.UseVisualStyleBackColor = true;
            this.buttonNetworkParameter.Click += new System.EventHandler(this.buttonNetworkParameter_Click);
            // 
            // buttonSend
            // 
            this.buttonSend.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonSend.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonSend.Location = new System.Drawing.Point(646, 9);
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.Size = new System.Drawing.Size(90, 30);
            this.buttonSend.TabIndex = 4;
            this.buttonSend.Text = "通信测试";
            this.buttonSend.UseVisualStyleBackColor = true;
            this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
            // 
            // BT_Mesh
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(744, 426);
            this.Controls.Add(this.dataGridViewDevice);
            this.Controls.Add(this.buttonSend);
            this.Controls.Add(this.buttonNetworkParameter);
            this.Controls.Add(this.buttonAddDevice);
            this.Controls.Add(this.comboBoxPort);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.Name = "BT_Mesh";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BT_Mesh";
            this.Load += new EventHandler(this.BT_Mesh_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewDevice)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The device chosen for Send and the network parameters, read by Send_Load. chooseSpeed is
        /// the index of the rate item, so it starts at "0".
        /// </summary>
        public static string chooseName = "";
        public static string chooseMac = "";
        public static string chooseNetwork = "";
        public static string chooseChannel = "";
        /// <summary>
        /// NetworkParameter_Load turns this into the rate list's SelectedIndex with
        /// Convert.ToInt16, so it must stay a numeral from 0 to 3.
        /// </summary>
        public static string chooseSpeed = "0";
        public static string choosePort = "";
        public static string chooseKey = "";

        DataTableAddedOP deviceAdded = new DataTableAddedOP("DeviceAdded");

        public BT_Mesh()
        {
            InitializeComponent();
        }

        //函数：初始化界面，读取已保存的设备和串口列表
        private void BT_Mesh_Load(object sender, System.EventArgs e)
        {
            // The same path that DataTableAddAndSaveRows and DataTableSave write.
            string csvPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + deviceAdded.dt.TableName + ".csv";
            if (File.Exists(csvPath))
                DataTableAddedOP.ImportToTable(deviceAdded.dt, csvPath, 2);
            // Rows added to this table later, as NewMeshAdd_Close does, show in the grid through
            // this binding.
            dataGridViewDevice.DataSource = deviceAdded.dt;
            // Ports are listed once, at load; the combo box is editable, so a port name can also
            // be typed, and choosePort takes its Text.
            comboBoxPort.Items.AddRange(SerialPort.GetPortNames());
        }

        //事件：添加设备
        private void buttonAddDevice_Click(object sender, System.EventArgs e)
        {
            NewMeshAdd newMeshAdd = new NewMeshAdd();
            newMeshAdd._addClose += new AddClose(NewMeshAdd_Close);
            // ShowDialog blocks until the dialog closes, so the _addClose handler must be attached
            // before it is called.
            newMeshAdd.ShowDialog(this);
        }

        private void NewMeshAdd_Close(string mac, string network, string name)
        {
            // An empty MAC adds and saves nothing, whatever the name and network hold.
            if (mac == "") return;
            DeviceAdded info = new DeviceAdded();
            info.Name = name;
            info.Mac = mac;
            info.Network = network;
            // ToCSV writes the CRLF as a space, and ImportToTable turns it back in these columns.
            info.AddTime = System.DateTime.Now.ToString("yyyy-MM-dd\r\nHH:mm:ss");
            info.UpdateTime = info.AddTime;
            if (!deviceAdded.DataTableAddAndSaveRows(info))
                MessageBox.Show("设备列表保存失败");
        }

        //事件：网络参数设置
        private void buttonNetworkParameter_Click(object sender, System.EventArgs e)
        {
            NetworkParameter networkParameter = new NetworkParameter();
            networkParameter._networkParameterClose += new NetworkParameterClose(NetworkParameter_Close);
            networkParameter.ShowDialog(this);
        }

        private void NetworkParameter_Close(string key, string channel, string speed)
        {
            chooseKey = key;
            chooseChannel = channel;
            chooseSpeed = speed;
        }

        //事件：通信测试，打开所选设备的通信窗口
        private void buttonSend_Click(object sender, System.EventArgs e)
        {
            if (dataGridViewDevice.CurrentRow == null)
            {
                MessageBox.Show("请选择设备");
                return;
            }
            // Cells 0, 1 and 2 are Name, Mac and Network, following DeviceAdded's column order.
            chooseName = dataGridViewDevice.CurrentRow.Cells[0].Value.ToString();
            chooseMac = dataGridViewDevice.CurrentRow.Cells[1].Value.ToString();
            chooseNetwork = dataGridViewDevice.CurrentRow.Cells[2].Value.ToString();
            choosePort = comboBoxPort.Text;
            Send send = new Send();
            send._sendClose += new SendClose(Send_Close);
            // Show with an owner is not modal; disabling the button stops a second Send window
            // from opening until Send_Close runs.
            buttonSend.Enabled = false;
            send.Show(this);
        }

        // Send raises this after it has released the port.
        private void Send_Close()
        {
            buttonSend.Enabled = true;
        }
    }
}
