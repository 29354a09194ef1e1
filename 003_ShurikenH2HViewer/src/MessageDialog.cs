/*
 * Borderless dark dialog tied to a TcpViewer. Its cancel button asks the viewer to cancel a
 * pending access-control give request. Because the form has no title bar, dragging the message
 * label with the left button moves the whole form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LibH2HCore;

namespace ShurikenH2HViewer
{
    public class MessageDialog : Form
    {
        /// <summary>
        /// Cursor position inside the label at the moment the left button went down; each drag step
        /// is measured from it.
        /// </summary>
        private Point m_mousePoint;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label labelMessage;
        private System.ComponentModel.IContainer components = null;

        private TcpViewer m_viewer = null;
        
        public MessageDialog(TcpViewer viewer)
        {
            m_viewer = viewer;
            InitializeComponent();
        }
        private void MessageDialog_Load(object sender, EventArgs e)
        {
        }
        private void cancelButton_Click(object sender, EventArgs e)
        {
            H2HRET ret = m_viewer.CancelRequestAclGive();
            // Any result other than H2H_ERR_NONE leaves the dialog open, so the user can press
            // cancel again.
            if (ret == H2HRET.H2H_ERR_NONE )
            {
                this.Close();
            }
            return;
        }

        private void label_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                m_mousePoint = new Point(e.X, e.Y);
            }
        }

        private void label_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // The label moves with the form, so after each step the cursor sits at the stored
                // point again. Example: pressed at (10, 5) and moved to (14, 7), the form shifts 4
                // right and 2 down.
                this.Left += e.X - m_mousePoint.X;
                this.Top += e.Y - m_mousePoint.Y;
            }
        }

        private void label_MouseUp(object sender, MouseEventArgs e)
        {
        }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShurikenH2HViewer.MessageDialog));
            this.labelMessage = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            resources.ApplyResources(this.labelMessage, "labelMessage");
            this.labelMessage.BackColor = System.Drawing.Color.Transparent;
            this.labelMessage.ForeColor = System.Drawing.Color.White;
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label_MouseDown);
            this.labelMessage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.label_MouseMove);
            this.labelMessage.MouseUp += new System.Windows.Forms.MouseEventHandler(this.label_MouseUp);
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
            // MessageDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.ControlBox = false;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.labelMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MessageDialog";
            this.Load += new System.EventHandler(this.MessageDialog_Load);
            this.ResumeLayout(false);
        }
    }
}
