/*
 * The list, not the form, arrives as sender, so a handler must cast sender to List<string> and
 * read index 0 for the user name and index 1 for the password.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Quadelix.Forms
{
    /// <summary>
    /// Takes the Last.fm account for the music server: Save raises OnLastFMSaved with the user
    /// name and the password, as a list, for the sender.
    /// </summary>
    public class LastFM : Form
    {
        private Label lblUserName;
        private TextBox txtUserName;
        private Label lblPassword;
        private TextBox txtPassword;
        private Button btnSave;

        public event EventHandler OnLastFMSaved;

        public LastFM()
        {
            InitializeComponent();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The form closes even when nothing has subscribed, so what was typed is dropped.
            if (OnLastFMSaved != null)
                OnLastFMSaved(new List<string> { txtUserName.Text, txtPassword.Text }, EventArgs.Empty);
            Close();
        }

        private void InitializeComponent()
        {
            this.lblUserName = new Label();
            this.txtUserName = new TextBox();
            this.lblPassword = new Label();
            this.txtPassword = new TextBox();
            this.btnSave = new Button();
            this.SuspendLayout();
            this.lblUserName.Location = new System.Drawing.Point(3, 20);
            this.lblUserName.Size = new System.Drawing.Size(75, 16);
            this.lblUserName.Text = "User Name";
            this.txtUserName.Location = new System.Drawing.Point(82, 15);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(143, 21);
            this.lblPassword.Location = new System.Drawing.Point(3, 47);
            this.lblPassword.Size = new System.Drawing.Size(75, 16);
            this.lblPassword.Text = "Password";
            this.txtPassword.Location = new System.Drawing.Point(82, 47);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(143, 21);
            this.btnSave.Location = new System.Drawing.Point(156, 230);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(71, 24);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.txtUserName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.btnSave);
            this.Name = "LastFM";
            this.Text = "Last.FM";
            this.ResumeLayout(false);
        }
    }
}
