/*
 * A form that collects a new player's name, network address and type, with the type picked from
 * three fixed entries. Pressing Save, when a handler is attached and a type is selected, appends
 * those three values in that order to DeviceParams. It then raises OnDeviceAdding so the
 * subscriber can read them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Quadelix.Forms
{
    public class CreatePlayer : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.ComboBox cbPlayerTypes;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtNetworkAddress;
        private System.Windows.Forms.Label lblDeviceName;
        private System.Windows.Forms.TextBox txtDeviceName;
        private System.Windows.Forms.Button btnSave;
        private List<string> _ParamList = new List<string>();
        
        private System.ComponentModel.IContainer components = null;
        public CreatePlayer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Save only appends to this list and never clears it, so after the first Save, entries 0,
        /// 1 and 2 are name, address and type, and a second Save adds three more after them.
        /// </summary>
        public List<string> DeviceParams
        {
            set
            {
                _ParamList = value;
            }
            get
            {
                return _ParamList;
            }
        }

        #region Events

        /// <summary>
        /// Backing delegate for OnDeviceAdding; it stays null until a handler is added, which is
        /// why btnSave_Click tests it before use.
        /// </summary>
        private EventHandler DeviceAdding;
        
        internal event System.EventHandler OnDeviceAdding
        {
            add
            {
                DeviceAdding += value;
            }
            remove
            {
                DeviceAdding -= value;
            }
        }
        #endregion

        private void btnSave_Click(object sender, EventArgs e)
        {
            // create the device and return to the previous form; no device is made until a
            // player type is chosen
            if (DeviceAdding != null && cbPlayerTypes.SelectedItem != null)
            {
                DeviceParams.Add(txtDeviceName.Text);
                DeviceParams.Add(txtNetworkAddress.Text);
                // SelectedItem is one of the three strings added in InitializeComponent, so
                // ToString yields the type name itself.
                DeviceParams.Add(cbPlayerTypes.SelectedItem.ToString());

                DeviceAdding(this, EventArgs.Empty);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Sets up the labels, textboxes, combobox and button of the form and adds the
        /// predefined player types AirportExpress, ExStreamer and PCClient.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.cbPlayerTypes = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtNetworkAddress = new System.Windows.Forms.TextBox();
            this.lblDeviceName = new System.Windows.Forms.Label();
            this.txtDeviceName = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cbPlayerTypes
            // 
            this.cbPlayerTypes.Items.Add("AirportExpress");
            this.cbPlayerTypes.Items.Add("ExStreamer");
            this.cbPlayerTypes.Items.Add("PCClient");
            this.cbPlayerTypes.Location = new System.Drawing.Point(82, 84);
            this.cbPlayerTypes.Name = "cbPlayerTypes";
            this.cbPlayerTypes.Size = new System.Drawing.Size(145, 22);
            this.cbPlayerTypes.TabIndex = 3;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(3, 84);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(80, 16);
            this.label7.Text = "Player Type";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 47);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 16);
            this.label1.Text = "IP Address";
            // 
            // txtNetworkAddress
            // 
            this.txtNetworkAddress.Location = new System.Drawing.Point(82, 47);
            this.txtNetworkAddress.Name = "txtNetworkAddress";
            this.txtNetworkAddress.Size = new System.Drawing.Size(143, 21);
            this.txtNetworkAddress.TabIndex = 2;
            // 
            // lblDeviceName
            // 
            this.lblDeviceName.Location = new System.Drawing.Point(2, 20);
            this.lblDeviceName.Name = "lblDeviceName";
            this.lblDeviceName.Size = new System.Drawing.Size(40, 16);
            this.lblDeviceName.Text = "Name";
            // 
            // txtDeviceName
            // 
            this.txtDeviceName.Location = new System.Drawing.Point(82, 15);
            this.txtDeviceName.Name = "txtDeviceName";
            this.txtDeviceName.Size = new System.Drawing.Size(143, 21);
            this.txtDeviceName.TabIndex = 1;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(156, 230);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(71, 24);
            this.btnSave.TabIndex = 4;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // CreatePlayer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.cbPlayerTypes);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtNetworkAddress);
            this.Controls.Add(this.lblDeviceName);
            this.Controls.Add(this.txtDeviceName);
            this.Menu = this.mainMenu1;
            this.Name = "CreatePlayer";
            this.Text = "CreatePlayer";
            this.ResumeLayout(false);
        }
        #endregion  

    }
}
