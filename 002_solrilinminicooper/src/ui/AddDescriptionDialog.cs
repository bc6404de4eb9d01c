/*
 * A modal form that collects one line of text. Each menu item only sets DialogResult, which closes
 * the modal form. The caller then checks the result and reads Description. The constructor
 * replaces the designer's English captions with localised ones.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace solrilin.minicooper.ui
{
	public class AddDescriptionDialog : Form
	{
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Label addDescription;
        private System.Windows.Forms.TextBox descBox;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;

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
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.addDescription = new System.Windows.Forms.Label();
            this.descBox = new System.Windows.Forms.TextBox();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Cancel";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "OK";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // addDescription
            // 
            this.addDescription.Location = new System.Drawing.Point(3, 4);
            this.addDescription.Name = "addDescription";
            this.addDescription.Size = new System.Drawing.Size(100, 20);
            this.addDescription.Text = "Description:";
            // 
            // descBox
            // 
            this.descBox.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.descBox.Location = new System.Drawing.Point(3, 27);
            this.descBox.Name = "descBox";
            this.descBox.Size = new System.Drawing.Size(233, 21);
            this.descBox.TabIndex = 1;
            // 
            // AddDescriptionDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.descBox);
            this.Controls.Add(this.addDescription);
            this.Menu = this.mainMenu1;
            this.Name = "AddDescriptionDialog";
            this.Text = "Add Description";
            this.ResumeLayout(false);
        }

        public AddDescriptionDialog()
		{
			InitializeComponent();

            // This must run after InitializeComponent, which sets the English text replaced here.
            // The OK item keeps its designer caption.
            this.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.AddDescLabel;
            menuItem1.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.CancelLabel;
            addDescription.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.DescriptionLabel + ":";

		}

        public string Description
        {
            // Returns the typed text whichever menu item closed the dialog, so callers should
            // check DialogResult first.
            get { return descBox.Text; }
        }

		private void menuItem1_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}
    }
}
