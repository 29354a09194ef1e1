/*
 * Borderless prompt that collects a PIN code. The constructor's flag decides whether the error
 * label shows the input-error resource text when the form loads. Connect stores the text box
 * contents and closes with DialogResult.OK, and Cancel closes with DialogResult.Cancel. A caller
 * reads GetPinCode after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ShurikenH2HViewer
{
    public class LoginPassDialog : Form
    {
        private Panel panelTopBar;
        private Label labelPrompt;
        private Button connectButton;
        private Button cancelButton;
        private Panel panelBottomBar;
        private Label labelIPAddress;
        private TextBox textBoxPinCode;
        private Label label_ErrorMsg;
        /// <summary>
        /// Returns null unless Connect was clicked; an empty text box gives an empty string, not
        /// null.
        /// </summary>
        public string GetPinCode()
        {
            return m_pincode;
        }
        private string m_pincode = null;
        private bool m_error = false;
        private System.ComponentModel.IContainer components = null;

        public LoginPassDialog(bool error)
        {
            m_error = error;
            InitializeComponent();
        }
        private void LoginPassDialog_Load(object sender, EventArgs e)
        {
            if (m_error)
            {
                label_ErrorMsg.Text = ShurikenH2HViewer.Properties.Resources.LoginPassDialog_InputError;
            }

            // Focus starts in the PIN text box so typing goes there at once.
            this.ActiveControl = textBoxPinCode;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        private void connectButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            // DialogResult is set before the text is copied, and Close follows both, so the caller
            // sees OK together with the stored code.
            m_pincode = textBoxPinCode.Text;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShurikenH2HViewer.LoginPassDialog));
            this.labelIPAddress = new System.Windows.Forms.Label();
            this.textBoxPinCode = new System.Windows.Forms.TextBox();
            this.label_ErrorMsg = new System.Windows.Forms.Label();
            this.panelBottomBar = new System.Windows.Forms.Panel();
            this.connectButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.panelTopBar = new System.Windows.Forms.Panel();
            this.labelPrompt = new System.Windows.Forms.Label();
            this.panelBottomBar.SuspendLayout();
            this.panelTopBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelIPAddress
            // 
            resources.ApplyResources(this.labelIPAddress, "labelIPAddress");
            this.labelIPAddress.BackColor = System.Drawing.Color.Transparent;
            this.labelIPAddress.ForeColor = System.Drawing.Color.Black;
            this.labelIPAddress.Name = "labelIPAddress";
            // 
            // textBoxPinCode
            // 
            resources.ApplyResources(this.textBoxPinCode, "textBoxPinCode");
            this.textBoxPinCode.Name = "textBoxPinCode";
            // 
            // label_ErrorMsg
            // 
            resources.ApplyResources(this.label_ErrorMsg, "label_ErrorMsg");
            this.label_ErrorMsg.BackColor = System.Drawing.Color.Transparent;
            this.label_ErrorMsg.ForeColor = System.Drawing.Color.Black;
            this.label_ErrorMsg.Name = "label_ErrorMsg";
            // 
            // panelBottomBar
            // 
            this.panelBottomBar.BackColor = System.Drawing.Color.Transparent;
            this.panelBottomBar.BackgroundImage = global::ShurikenH2HViewer.Properties.Resources.header_bk;
            this.panelBottomBar.Controls.Add(this.connectButton);
            this.panelBottomBar.Controls.Add(this.cancelButton);
            resources.ApplyResources(this.panelBottomBar, "panelBottomBar");
            this.panelBottomBar.Name = "panelBottomBar";
            // 
            // connectButton
            // 
            resources.ApplyResources(this.connectButton, "connectButton");
            this.connectButton.BackColor = System.Drawing.Color.Transparent;
            this.connectButton.BackgroundImage = global::ShurikenH2HViewer.Properties.Resources.host_menu_btn;
            this.connectButton.FlatAppearance.BorderSize = 0;
            this.connectButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.connectButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.connectButton.ForeColor = System.Drawing.Color.White;
            this.connectButton.Name = "connectButton";
            this.connectButton.UseVisualStyleBackColor = false;
            this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.BackColor = System.Drawing.Color.Transparent;
            this.cancelButton.BackgroundImage = global::ShurikenH2HViewer.Properties.Resources.host_menu_btn;
            this.cancelButton.FlatAppearance.BorderSize = 0;
            this.cancelButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.cancelButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.cancelButton.ForeColor = System.Drawing.Color.White;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = false;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // panelTopBar
            // 
            resources.ApplyResources(this.panelTopBar, "panelTopBar");
            this.panelTopBar.BackColor = System.Drawing.Color.Black;
            this.panelTopBar.BackgroundImage = global::ShurikenH2HViewer.Properties.Resources.header_bk;
            this.panelTopBar.Controls.Add(this.labelPrompt);
            this.panelTopBar.Name = "panelTopBar";
            // 
            // labelPrompt
            // 
            resources.ApplyResources(this.labelPrompt, "labelPrompt");
            this.labelPrompt.BackColor = System.Drawing.Color.Transparent;
            this.labelPrompt.ForeColor = System.Drawing.Color.White;
            this.labelPrompt.Name = "labelPrompt";
            // 
            // LoginPassDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.label_ErrorMsg);
            this.Controls.Add(this.textBoxPinCode);
            this.Controls.Add(this.labelIPAddress);
            this.Controls.Add(this.panelBottomBar);
            this.Controls.Add(this.panelTopBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "LoginPassDialog";
            this.Load += new System.EventHandler(this.LoginPassDialog_Load);
            this.panelBottomBar.ResumeLayout(false);
            this.panelTopBar.ResumeLayout(false);
            this.panelTopBar.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
