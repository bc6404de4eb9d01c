/*
 * Lets the user pick an existing zone or name a new one. The combo's first entry is the fixed "New
 * Zone" item, followed by the zones passed in, so selected index 0 means a new zone. After OK the
 * caller reads NewZone and Zone.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace solrilin.minicooper.ui
{
	/// <summary>
	/// Summary description for AddZoneDialog.
	/// </summary>
	public class AddZoneDialog : Form
	{
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox zonesBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox newZoneBox;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;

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
            this.label1 = new System.Windows.Forms.Label();
            this.zonesBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.newZoneBox = new System.Windows.Forms.TextBox();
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
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 22);
            this.label1.Text = "Use Zone:";
            // 
            // zonesBox
            // 
            this.zonesBox.Items.Add("New Zone");
            this.zonesBox.Location = new System.Drawing.Point(77, 12);
            this.zonesBox.Name = "zonesBox";
            this.zonesBox.Size = new System.Drawing.Size(160, 22);
            this.zonesBox.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(3, 40);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 21);
            this.label2.Text = "New Zone:";
            // 
            // newZoneBox
            // 
            this.newZoneBox.Location = new System.Drawing.Point(77, 40);
            this.newZoneBox.Name = "newZoneBox";
            this.newZoneBox.Size = new System.Drawing.Size(160, 21);
            this.newZoneBox.TabIndex = 4;
            // 
            // AddZoneDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.newZoneBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.zonesBox);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.Name = "AddZoneDialog";
            this.Text = "MobileTrak Lite";
            this.ResumeLayout(false);
        }

        public AddZoneDialog(model.Tag tag, List<model.Zone> zones)
		{
			InitializeComponent();

            this.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.AppName;
            menuItem1.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.CancelLabel;
            label1.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.UseZoneLabel + ":";
            label2.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.NewZoneLabel + ":";

            // zones must not be null. Each zone lands one index after its list position, behind
            // the fixed first entry, and is shown through its ToString.
            foreach (model.Zone z in zones)
                zonesBox.Items.Add(z);
		}

        public model.Zone Zone
        {
            get
            {
                // Index 0 builds a new Zone from the text box on every read, so two reads give two
                // separate objects. With no selection, SelectedItem is null and null is returned.
                if (zonesBox.SelectedIndex == 0)
                    return new model.Zone(newZoneBox.Text);
                else
                    return (model.Zone)zonesBox.SelectedItem;
            }
        }

        public bool NewZone
        {
            get
            {
                // Also false when nothing is selected, and then Zone returns null.
                return (zonesBox.SelectedIndex == 0);
            }
        }

		private void menuItem2_Click(object sender, EventArgs e)
		{
			// OK does not check the selection or the new zone name, so Zone can come back null or
			// carry empty text.
			DialogResult = DialogResult.OK;
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
    }
}
