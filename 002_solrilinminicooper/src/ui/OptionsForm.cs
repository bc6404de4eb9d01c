/*
 * Shows the application options as drop-down lists and converts between those lists and an Options
 * object. The constructor fills every list, and the order of each list is the mapping: most
 * settings are stored as the raw selected index, two as flags tied to index 0 or 1, and color by
 * its label text. setOptions must come after the constructor, because it selects by index or text
 * in those filled lists. getOptions builds a new Options from whatever is selected, and the two
 * menu items only set DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MobileTrakLite.solrilin.minicooper.localisation;

namespace solrilin.minicooper.ui
{
    /// <summary>
    /// Summary description for OptionsForm.
    /// </summary>
    public class OptionsForm : System.Windows.Forms.Form
    {
        public OptionsForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // These localized texts replace the designer defaults, so they must follow
            // InitializeComponent.
            Text = Resource1.AppName;
            this.menuItem1.Text = Resource1.CancelLabel;
            this.label1.Text = Resource1.RangeSettingsLabel + ":";
            this.label2.Text = Resource1.SoundLabel + ":";
            this.label5.Text = Resource1.LabelLabel + ":";
            this.label6.Text = Resource1.SortByLabel + ":";
            this.label7.Text = Resource1.ShowZoneLabel + ":";
            this.label8.Text = Resource1.ColorLabel + ":";
            this.label9.Text = Resource1.VibrateLabel + ":";
            this.label4.Text = Resource1.StatusBarLabel + ":";
            this.label3.Text = Resource1.UnitsLabel + ":";

            // setup sound options
            this.soundCB.Items.Add(Resource1.OffLabel);
            // Index 0 is off, 1 is on beacon and 2 is on alert. Sound is stored as this index, so
            // reordering the items changes what saved values mean.
            this.soundCB.Items.Add(Resource1.OnBeaconLabel);
            this.soundCB.Items.Add(Resource1.OnAlertLabel);

            // setup label options
            this.labelCB.Items.Add(Resource1.TagIdLabel);
            this.labelCB.Items.Add(Resource1.AssetNameLabel);

            // setup sort by options
            this.sortByCB.Items.Add(Resource1.NoneLabel);
            // Sixteen entries, indexes 0 to 15, with 0 meaning none; SortBy is stored as this
            // index.
            this.sortByCB.Items.Add(Resource1.NameLabel);
            this.sortByCB.Items.Add(Resource1.ZoneLabel);
            this.sortByCB.Items.Add(Resource1.TimeLabel);
            this.sortByCB.Items.Add(Resource1.SignalStrengthLabel);
            this.sortByCB.Items.Add(Resource1.MotionLabel);
            this.sortByCB.Items.Add(Resource1.TamperLabel);
            this.sortByCB.Items.Add(Resource1.PanicLabel);
            this.sortByCB.Items.Add(Resource1.LowBatteryLabel);
            this.sortByCB.Items.Add(Resource1.DoorLabel);
            this.sortByCB.Items.Add(Resource1.TemperatureLabel);
            this.sortByCB.Items.Add(Resource1.HumidityLabel);
            this.sortByCB.Items.Add(Resource1.PressureLabel);
            this.sortByCB.Items.Add(Resource1.DryContactLabel);
            this.sortByCB.Items.Add(Resource1.FluidLabel);
            this.sortByCB.Items.Add(Resource1.SensorLowBatteryLabel);
 
            // setup show zone options
            this.showZoneCB.Items.Add(Resource1.OnLabel);
            // On sits at index 0 here, the reverse of the off-first sound list, and ShowZone maps
            // true to 0.
            this.showZoneCB.Items.Add(Resource1.OffLabel);
 
            // setup color options
            this.barColorCB.Items.Add(Resource1.GreenLabel);
            // Color is matched by label text, not position: red maps to 2, blue to 1 and anything
            // else to 0.
            this.barColorCB.Items.Add(Resource1.BlueLabel);
            this.barColorCB.Items.Add(Resource1.RedLabel);

            // setup status options
            this.statusCB.Items.Add(Resource1.OnLabel);
            this.statusCB.Items.Add(Resource1.OffLabel);

            // setup vibrate options
            this.vibrateCB.Items.Add(Resource1.OffLabel);
            this.vibrateCB.Items.Add(Resource1.OnBeaconLabel);
            this.vibrateCB.Items.Add(Resource1.OnAlertLabel);


            // setup temperature units
            this.unitsCB.Items.Add(Resource1.MetricLabel);
            this.unitsCB.Items.Add(Resource1.ImperialLabel);

            
            // EnabledChanged only fires on later changes, so when the input panel is already
            // showing, the handler is called directly to make the same 80-pixel shrink.
            if (inputPanel1.Enabled)
                inputPanel1_EnabledChanged(null, null);

        }

        /// <summary>
        /// Kept from setOptions but never read; getOptions returns a new instance and leaves this
        /// one unchanged.
        /// </summary>
        private solrilin.minicooper.model.Options options;

        public void setOptions(solrilin.minicooper.model.Options options)
        {
            this.options = options;
            // Range items are the strings 1 to 8, so Range 3 selects "3" at index 2, and
            // getOptions adds 1 back to return 3.
            this.rangeCB.SelectedItem = options.Range.ToString();
            // Sound must lie in 0..2, or be -1 for no selection, or the SelectedIndex setter
            // throws.
            this.soundCB.SelectedIndex = options.Sound;

            this.vibrateCB.SelectedIndex = options.Vibrate;
            this.labelCB.SelectedIndex = (options.TagName ? 1 : 0);
            this.sortByCB.SelectedIndex = options.SortBy;
            this.showZoneCB.SelectedIndex = (options.ShowZone ? 0 : 1);

            // for some reason referring to the static members of the Resources class
            // results in ArrayIndex errors so we use a local member instead.
            string color = (options.Color == 2 ? Resource1.RedLabel : (options.Color == 1 ? Resource1.BlueLabel : Resource1.GreenLabel));
            // For example, Color 1 gives the blue label, found at index 1; any value other than 1
            // or 2 falls back to green.
            int colorIdx = this.barColorCB.Items.IndexOf(color);
            this.barColorCB.SelectedIndex = colorIdx;

            this.statusCB.SelectedIndex = (options.StatusBar ? 0 : 1);
            this.unitsCB.SelectedIndex = options.Units;
            
        }
        public solrilin.minicooper.model.Options getOptions()
        {
            // copy our options struct and update it with
            // whatever values the user may have entered
            solrilin.minicooper.model.Options opts = new solrilin.minicooper.model.Options();
            // With nothing selected the index is -1, so Range becomes 0.
            opts.Range = (short)(this.rangeCB.SelectedIndex + 1);
            opts.Sound = soundCB.SelectedIndex;
            opts.Vibrate = vibrateCB.SelectedIndex;
            // Any index but 0, including -1 for no selection, reads as true.
            opts.TagName = (labelCB.SelectedIndex != 0);
            opts.SortBy = (short)sortByCB.SelectedIndex;
            opts.ShowZone = (showZoneCB.SelectedIndex == 0);

            // this is another mystery. using Resource1.* values causes errors
            // DIY - uses a local var
            string color = (string)barColorCB.SelectedItem;
            // A null SelectedItem matches neither label and yields 0.
            opts.Color = (short)(color == Resource1.RedLabel ? 2 : (color == Resource1.BlueLabel ? 1 : 0));

            opts.StatusBar = (statusCB.SelectedIndex == 0);
            opts.Units = unitsCB.SelectedIndex;
            return opts;
        }

        private void onCancelMenuClick(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void onOkMenuClick(object sender, System.EventArgs e)
        {
            // Setting DialogResult closes a form shown with ShowDialog; nothing is saved here.
            this.DialogResult = DialogResult.OK;            
        }

        private void inputPanel1_EnabledChanged(object sender, System.EventArgs e)
        {
            // Each show subtracts 80 and each hide adds 80, so the pairs cancel out, and
            // AutoScroll lets rows hidden under the input panel be scrolled into view.
            if (inputPanel1.Enabled)
            {
                // this is an input panel show event
                this.optionsPanel.Height -= 80;
            }
            else
            {
                // this is an input panel hide event
                this.optionsPanel.Height += 80;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and this check keeps
            // Dispose from throwing.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.rangeCB = new System.Windows.Forms.ComboBox();
            this.soundCB = new System.Windows.Forms.ComboBox();
            this.labelCB = new System.Windows.Forms.ComboBox();
            this.sortByCB = new System.Windows.Forms.ComboBox();
            this.showZoneCB = new System.Windows.Forms.ComboBox();
            this.barColorCB = new System.Windows.Forms.ComboBox();
            this.vibrateCB = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.statusCB = new System.Windows.Forms.ComboBox();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.optionsPanel = new System.Windows.Forms.Panel();
            this.unitsCB = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.optionsPanel.SuspendLayout();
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
            this.menuItem1.Click += new System.EventHandler(this.onCancelMenuClick);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "OK";
            this.menuItem2.Click += new System.EventHandler(this.onOkMenuClick);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 22);
            this.label1.Text = "Range Settings:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(3, 31);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 22);
            this.label2.Text = "Sound:";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(3, 59);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(100, 22);
            this.label5.Text = "Label:";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(3, 87);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(100, 22);
            this.label6.Text = "Sort By:";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(3, 144);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(100, 22);
            this.label7.Text = "Show Zone:";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(3, 172);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(100, 22);
            this.label8.Text = "Color:";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(3, 228);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(100, 22);
            this.label9.Text = "Vibrate:";
            // 
            // rangeCB
            // 
            this.rangeCB.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.rangeCB.Items.Add("1");
            this.rangeCB.Items.Add("2");
            this.rangeCB.Items.Add("3");
            this.rangeCB.Items.Add("4");
            this.rangeCB.Items.Add("5");
            this.rangeCB.Items.Add("6");
            this.rangeCB.Items.Add("7");
            this.rangeCB.Items.Add("8");
            this.rangeCB.Location = new System.Drawing.Point(127, 3);
            this.rangeCB.Name = "rangeCB";
            this.rangeCB.Size = new System.Drawing.Size(110, 22);
            this.rangeCB.TabIndex = 8;
            // 
            // soundCB
            // 
            this.soundCB.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.soundCB.Location = new System.Drawing.Point(127, 31);
            this.soundCB.Name = "soundCB";
            this.soundCB.Size = new System.Drawing.Size(110, 22);
            this.soundCB.TabIndex = 9;
            // 
            // labelCB
            // 
            this.labelCB.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.labelCB.Location = new System.Drawing.Point(127, 59);
            this.labelCB.Name = "labelCB";
            this.labelCB.Size = new System.Drawing.Size(110, 22);
            this.labelCB.TabIndex = 12;
            // 
            // sortByCB
            // 
            this.sortByCB.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.sortByCB.Location = new System.Drawing.Point(127, 87);
            this.sortByCB.Name = "sortByCB";
            this.sortByCB.Size = new System.Drawing.Size(110, 22);
            this.sortByCB.TabIndex = 13;
            // 
            // showZoneCB
            // 
            this.showZoneCB.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.showZoneCB.Location = new System.Drawing.Point(127, 144);
            this.showZoneCB.Name = "showZoneCB";
            this.showZoneCB.Size = new System.Drawing.Size(110, 22);
            this.showZoneCB.TabIndex = 14;
            // 
            // barColorCB
            // 
            this.barColorCB.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.barColorCB.Location = new System.Drawing.Point(127, 172);
            this.barColorCB.Name = "barColorCB";
            this.barColorCB.Size = new System.Drawing.Size(110, 22);
            this.barColorCB.TabIndex = 15;
            // 
            // vibrateCB
            // 
            this.vibrateCB.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.vibrateCB.Location = new System.Drawing.Point(127, 228);
            this.vibrateCB.Name = "vibrateCB";
            this.vibrateCB.Size = new System.Drawing.Size(110, 22);
            this.vibrateCB.TabIndex = 14;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(3, 200);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 22);
            this.label4.Text = "Status Bar:";
            // 
            // statusCB
            // 
            this.statusCB.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.statusCB.Location = new System.Drawing.Point(127, 200);
            this.statusCB.Name = "statusCB";
            this.statusCB.Size = new System.Drawing.Size(110, 22);
            this.statusCB.TabIndex = 25;
            // 
            // inputPanel1
            // 
            this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
            // 
            // optionsPanel
            // 
            this.optionsPanel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.optionsPanel.AutoScroll = true;
            this.optionsPanel.Controls.Add(this.unitsCB);
            this.optionsPanel.Controls.Add(this.label3);
            this.optionsPanel.Controls.Add(this.statusCB);
            this.optionsPanel.Controls.Add(this.label4);
            this.optionsPanel.Controls.Add(this.vibrateCB);
            this.optionsPanel.Controls.Add(this.barColorCB);
            this.optionsPanel.Controls.Add(this.showZoneCB);
            this.optionsPanel.Controls.Add(this.sortByCB);
            this.optionsPanel.Controls.Add(this.labelCB);
            this.optionsPanel.Controls.Add(this.soundCB);
            this.optionsPanel.Controls.Add(this.rangeCB);
            this.optionsPanel.Controls.Add(this.label9);
            this.optionsPanel.Controls.Add(this.label8);
            this.optionsPanel.Controls.Add(this.label7);
            this.optionsPanel.Controls.Add(this.label6);
            this.optionsPanel.Controls.Add(this.label5);
            this.optionsPanel.Controls.Add(this.label2);
            this.optionsPanel.Controls.Add(this.label1);
            this.optionsPanel.Location = new System.Drawing.Point(0, 0);
            this.optionsPanel.Name = "optionsPanel";
            this.optionsPanel.Size = new System.Drawing.Size(240, 268);
            // 
            // unitsCB
            // 
            this.unitsCB.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.unitsCB.Location = new System.Drawing.Point(127, 116);
            this.unitsCB.Name = "tempCB";
            this.unitsCB.Size = new System.Drawing.Size(110, 22);
            this.unitsCB.TabIndex = 35;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(3, 116);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 22);
            this.label3.Text = "Temperature";
            // 
            // OptionsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.optionsPanel);
            this.Menu = this.mainMenu1;
            this.Name = "OptionsForm";
            this.Text = "MobileTrak Lite";
            this.optionsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox rangeCB;
        private System.Windows.Forms.ComboBox soundCB;
        private System.Windows.Forms.ComboBox labelCB;
        private System.Windows.Forms.ComboBox sortByCB;
        private System.Windows.Forms.ComboBox showZoneCB;
        private System.Windows.Forms.ComboBox barColorCB;
        private System.Windows.Forms.ComboBox vibrateCB;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox statusCB;
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
        private System.Windows.Forms.Panel optionsPanel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox unitsCB;
    }
}
