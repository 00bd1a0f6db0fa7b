/*
 * Dialog for the network key, channel and rate. It loads the current values from BT_Mesh's static
 * fields. However it is closed, it raises _networkParameterClose with the two texts and the rate's
 * index as a string.
 */
using System;
using System.Windows.Forms;
namespace BT_Mesh
{
    public class NetworkParameter : Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxKey;
        private System.Windows.Forms.TextBox textBoxChannel;
        private System.Windows.Forms.ComboBox comboBoxSpeed;
        private System.Windows.Forms.Button buttonOK;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxKey = new System.Windows.Forms.TextBox();
            this.textBoxChannel = new System.Windows.Forms.TextBox();
            this.comboBoxSpeed = new System.Windows.Forms.ComboBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(10, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(49, 14);
            this.label1.TabIndex = 0;
            this.label1.Text = "密钥：";
            // 
            // textBoxKey
            // 
            this.textBoxKey.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxKey.Location = new System.Drawing.Point(100, 14);
            this.textBoxKey.Name = "textBoxKey";
            this.textBoxKey.Size = new System.Drawing.Size(160, 23);
            this.textBoxKey.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new System.Drawing.Point(10, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 14);
            this.label2.TabIndex = 2;
            this.label2.Text = "信道(0~95)：";
            // 
            // textBoxChannel
            // 
            this.textBoxChannel.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBoxChannel.Location = new System.Drawing.Point(100, 47);
            this.textBoxChannel.Name = "textBoxChannel";
            this.textBoxChannel.Size = new System.Drawing.Size(160, 23);
            this.textBoxChannel.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label3.Location = new System.Drawing.Point(10, 83);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(49, 14);
            this.label3.TabIndex = 4;
            this.label3.Text = "速率：";
            // 
            // comboBoxSpeed
            // 
            this.comboBoxSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSpeed.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.comboBoxSpeed.FormattingEnabled = true;
            this.comboBoxSpeed.Items.AddRange(new object[] {
            "0(1.2kbps)",
            "1(1.8kbps)",
            "2(3.2kbps)",
            "3(5.6kbps)"});
            this.comboBoxSpeed.Location = new System.Drawing.Point(100, 80);
            this.comboBoxSpeed.Name = "comboBoxSpeed";
            this.comboBoxSpeed.Size = new System.Drawing.Size(160, 22);
            this.comboBoxSpeed.TabIndex = 5;
            // 
            // buttonOK
            // 
            this.buttonOK.Font = new System.Drawing.Font("宋体", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonOK.Location = new System.Drawing.Point(170, 115);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(90, 30);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "确定";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // NetworkParameter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(274, 156);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.comboBoxSpeed);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.textBoxChannel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBoxKey);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NetworkParameter";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "网络参数";
            this.FormClosed += new FormClosedEventHandler(this.NetworkParameter_FormClosed);
            this.Load += new EventHandler(this.NetworkParameter_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        //关闭窗体事件准备（将数据传回主窗体）
        public event NetworkParameterClose _networkParameterClose;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public NetworkParameter()
        {
            InitializeComponent();
        }

        //函数：显示主窗体当前的网络参数
        private void NetworkParameter_Load(object sender, System.EventArgs e)
        {
            textBoxKey.Text = BT_Mesh.chooseKey;
            textBoxChannel.Text = BT_Mesh.chooseChannel;
            // A chooseSpeed of "2" selects index 2, the item "2(3.2kbps)".
            comboBoxSpeed.SelectedIndex = Convert.ToInt16(BT_Mesh.chooseSpeed);
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // Closing raises FormClosed, which is where the values are reported.
            this.Close();
        }

        //事件：关闭窗口，将密钥、信道和速率序号传回主窗体
        private void NetworkParameter_FormClosed(object sender, FormClosedEventArgs e)
        {
            // This is invoked without a null check, so the opener must subscribe before the form
            // closes, as BT_Mesh does before ShowDialog.
            _networkParameterClose(textBoxKey.Text, textBoxChannel.Text, comboBoxSpeed.SelectedIndex.ToString());
        }
    }
}
