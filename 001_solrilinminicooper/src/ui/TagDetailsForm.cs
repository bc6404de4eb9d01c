/*
 * Shows the fields of one Tag and relabels three alarm rows according to the tag's TreatCode. The
 * constructor stores the collaborators, builds the controls, sets localized captions and fills the
 * display with a first updateTag call. updateTag is public and can be called again to refresh the
 * display. The _had flags persist between calls, so an alarm counts as new only when it switches
 * on. The two Tag menu handlers edit the tag's description or zone and then redisplay it through
 * updateTag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using solrilin.minicooper.model;
using solrilin.minicooper.comm;
using solrilin.minicooper.util;

namespace solrilin.minicooper.ui {
	public class TagDetailsForm : System.Windows.Forms.Form {

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label tagId;
		private System.Windows.Forms.Label groupId;
		private System.Windows.Forms.Label assetName;
		private System.Windows.Forms.Label description;
		private System.Windows.Forms.Label lastBeacon;
		private System.Windows.Forms.Label beaconCount;
		private System.Windows.Forms.Label zone;
		private System.Windows.Forms.Label motion;
		private System.Windows.Forms.Label tamper;
		private System.Windows.Forms.Label panic;
		private System.Windows.Forms.Label lowBattery;
		private solrilin.minicooper.ui.SignalField signalField1;
		private System.Windows.Forms.MenuItem closeMenuItem;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem descriptionMenuItem;
		private System.Windows.Forms.MenuItem zoneMenuItem;
		private System.Windows.Forms.Panel detailsPanel;
		private System.Windows.Forms.MenuItem fileMenu;
		private System.Windows.Forms.Label tempLabel;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label humLabel;
		private System.Windows.Forms.Label pressureLabel;
		private System.Windows.Forms.Label label15;
		private Tag tag;
		private Configuration _config;
		private Sound _sound;
		private Options _options;
		/// <summary>
		/// The four _had flags hold each alarm row's state from the previous updateTag call. A row
		/// sets changed only on a transition from off to on. The flag resets when the condition
		/// clears, so the next switch-on is reported again.
		/// </summary>
		private bool _hadMotion = false;
		private bool _hadTamper = false;
		private bool _hadPanic = false;
		private bool _hadLowBattery = false;

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if( components != null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.fileMenu = new System.Windows.Forms.MenuItem();
			this.closeMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.descriptionMenuItem = new System.Windows.Forms.MenuItem();
			this.zoneMenuItem = new System.Windows.Forms.MenuItem();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.tagId = new System.Windows.Forms.Label();
			this.groupId = new System.Windows.Forms.Label();
			this.assetName = new System.Windows.Forms.Label();
			this.description = new System.Windows.Forms.Label();
			this.lastBeacon = new System.Windows.Forms.Label();
			this.beaconCount = new System.Windows.Forms.Label();
			this.zone = new System.Windows.Forms.Label();
			this.motion = new System.Windows.Forms.Label();
			this.tamper = new System.Windows.Forms.Label();
			this.panic = new System.Windows.Forms.Label();
			this.lowBattery = new System.Windows.Forms.Label();
			this.detailsPanel = new System.Windows.Forms.Panel();
			this.pressureLabel = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.humLabel = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.tempLabel = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.signalField1 = new solrilin.minicooper.ui.SignalField();
			this.detailsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.fileMenu,
																					   this.menuItem2});
			// 
			// fileMenu
			// 
			this.fileMenu.Index = 0;
			this.fileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.closeMenuItem});
			this.fileMenu.Text = "File";
			// 
			// closeMenuItem
			// 
			this.closeMenuItem.Index = 0;
			this.closeMenuItem.Text = "Close";
			this.closeMenuItem.Click += new System.EventHandler(this.closeMenuItem_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.descriptionMenuItem,
																					  this.zoneMenuItem});
			this.menuItem2.Text = "Tag";
			// 
			// descriptionMenuItem
			// 
			this.descriptionMenuItem.Index = 0;
			this.descriptionMenuItem.Text = "Add Description";
			this.descriptionMenuItem.Click += new System.EventHandler(this.descriptionMenuItem_Click);
			// 
			// zoneMenuItem
			// 
			this.zoneMenuItem.Index = 1;
			this.zoneMenuItem.Text = "Assign Zone";
			this.zoneMenuItem.Click += new System.EventHandler(this.zoneMenuItem_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 4);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 46;
			this.label1.Text = "Tag Id:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(4, 20);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 45;
			this.label2.Text = "Group Id:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(4, 36);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(100, 16);
			this.label3.TabIndex = 44;
			this.label3.Text = "Asset Name:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(3, 52);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(100, 16);
			this.label4.TabIndex = 43;
			this.label4.Text = "Description:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(3, 84);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 16);
			this.label5.TabIndex = 42;
			this.label5.Text = "Last Beacon:";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(3, 100);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(100, 16);
			this.label6.TabIndex = 41;
			this.label6.Text = "Beacon Count:";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(3, 116);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(100, 16);
			this.label7.TabIndex = 40;
			this.label7.Text = "Zone:";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(3, 133);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(100, 32);
			this.label8.TabIndex = 39;
			this.label8.Text = "Signal Strength:";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(4, 165);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(100, 16);
			this.label9.TabIndex = 38;
			this.label9.Text = "Motion:";
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(3, 181);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(134, 16);
			this.label10.TabIndex = 37;
			this.label10.Text = "Tamper:";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(3, 197);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(100, 16);
			this.label11.TabIndex = 36;
			this.label11.Text = "Panic:";
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(3, 213);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(100, 16);
			this.label12.TabIndex = 35;
			this.label12.Text = "Low Battery:";
			// 
			// tagId
			// 
			this.tagId.Anchor =
				System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.tagId.Location = new System.Drawing.Point(60, 4);
			this.tagId.Name = "tagId";
			this.tagId.Size = new System.Drawing.Size(184, 16);
			this.tagId.TabIndex = 34;
			this.tagId.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// groupId
			// 
			this.groupId.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.groupId.Location = new System.Drawing.Point(72, 20);
			this.groupId.Name = "groupId";
			this.groupId.Size = new System.Drawing.Size(172, 16);
			this.groupId.TabIndex = 33;
			this.groupId.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// assetName
			// 
			this.assetName.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.assetName.Location = new System.Drawing.Point(85, 37);
			this.assetName.Name = "assetName";
			this.assetName.Size = new System.Drawing.Size(159, 16);
			this.assetName.TabIndex = 32;
			this.assetName.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// description
			// 
			this.description.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.description.Location = new System.Drawing.Point(85, 53);
			this.description.Name = "description";
			this.description.Size = new System.Drawing.Size(159, 32);
			this.description.TabIndex = 31;
			this.description.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lastBeacon
			// 
			this.lastBeacon.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lastBeacon.Location = new System.Drawing.Point(144, 84);
			this.lastBeacon.Name = "lastBeacon";
			this.lastBeacon.Size = new System.Drawing.Size(100, 16);
			this.lastBeacon.TabIndex = 30;
			this.lastBeacon.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// beaconCount
			// 
			this.beaconCount.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.beaconCount.Location = new System.Drawing.Point(144, 100);
			this.beaconCount.Name = "beaconCount";
			this.beaconCount.Size = new System.Drawing.Size(100, 16);
			this.beaconCount.TabIndex = 29;
			this.beaconCount.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// zone
			// 
			this.zone.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.zone.Location = new System.Drawing.Point(44, 116);
			this.zone.Name = "zone";
			this.zone.Size = new System.Drawing.Size(200, 16);
			this.zone.TabIndex = 28;
			this.zone.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// motion
			// 
			this.motion.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.motion.Location = new System.Drawing.Point(144, 165);
			this.motion.Name = "motion";
			this.motion.Size = new System.Drawing.Size(100, 16);
			this.motion.TabIndex = 27;
			this.motion.Text = "no";
			this.motion.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// tamper
			// 
			this.tamper.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.tamper.Location = new System.Drawing.Point(156, 181);
			this.tamper.Name = "tamper";
			this.tamper.Size = new System.Drawing.Size(88, 16);
			this.tamper.TabIndex = 26;
			this.tamper.Text = "no";
			this.tamper.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// panic
			// 
			this.panic.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.panic.Location = new System.Drawing.Point(144, 197);
			this.panic.Name = "panic";
			this.panic.Size = new System.Drawing.Size(100, 16);
			this.panic.TabIndex = 25;
			this.panic.Text = "no";
			this.panic.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lowBattery
			// 
			this.lowBattery.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lowBattery.Location = new System.Drawing.Point(144, 213);
			this.lowBattery.Name = "lowBattery";
			this.lowBattery.Size = new System.Drawing.Size(100, 16);
			this.lowBattery.TabIndex = 24;
			this.lowBattery.Text = "no";
			this.lowBattery.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// detailsPanel
			// 
			this.detailsPanel.AutoScroll = true;
			this.detailsPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.pressureLabel,
																					   this.label15,
																					   this.humLabel,
																					   this.label14,
																					   this.tempLabel,
																					   this.label13,
																					   this.signalField1,
																					   this.lowBattery,
																					   this.panic,
																					   this.tamper,
																					   this.motion,
																					   this.zone,
																					   this.beaconCount,
																					   this.lastBeacon,
																					   this.description,
																					   this.assetName,
																					   this.groupId,
																					   this.tagId,
																					   this.label12,
																					   this.label11,
																					   this.label10,
																					   this.label9,
																					   this.label8,
																					   this.label7,
																					   this.label6,
																					   this.label5,
																					   this.label4,
																					   this.label3,
																					   this.label2,
																					   this.label1});
			this.detailsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.detailsPanel.Location = new System.Drawing.Point(0, 0);
			this.detailsPanel.Name = "detailsPanel";
			this.detailsPanel.Size = new System.Drawing.Size(247, 294);
			this.detailsPanel.TabIndex = 0;
			// 
			// pressureLabel
			// 
			this.pressureLabel.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.pressureLabel.Location = new System.Drawing.Point(144, 261);
			this.pressureLabel.Name = "pressureLabel";
			this.pressureLabel.Size = new System.Drawing.Size(100, 16);
			this.pressureLabel.TabIndex = 52;
			this.pressureLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(3, 261);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(100, 16);
			this.label15.TabIndex = 51;
			this.label15.Text = "Pressure:";
			// 
			// humLabel
			// 
			this.humLabel.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.humLabel.Location = new System.Drawing.Point(144, 245);
			this.humLabel.Name = "humLabel";
			this.humLabel.Size = new System.Drawing.Size(100, 16);
			this.humLabel.TabIndex = 50;
			this.humLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label14
			// 
			this.label14.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.label14.Location = new System.Drawing.Point(4, 245);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(100, 16);
			this.label14.TabIndex = 49;
			this.label14.Text = "Humidity:";
			// 
			// tempLabel
			// 
			this.tempLabel.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.tempLabel.Location = new System.Drawing.Point(144, 229);
			this.tempLabel.Name = "tempLabel";
			this.tempLabel.Size = new System.Drawing.Size(100, 16);
			this.tempLabel.TabIndex = 48;
			this.tempLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(3, 229);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(100, 16);
			this.label13.TabIndex = 47;
			this.label13.Text = "Temperature:";
			// 
			// signalField1
			// 
			this.signalField1.Anchor = 
			   System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.signalField1.ForeColor = System.Drawing.Color.Green;
			this.signalField1.Location = new System.Drawing.Point(182, 133);
			this.signalField1.Name = "signalField1";
			this.signalField1.Size = new System.Drawing.Size(62, 32);
			this.signalField1.TabIndex = 23;
			this.signalField1.TabStop = false;
			this.signalField1.Text = "signalField1";
			// 
			// TagDetailsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(247, 294);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.detailsPanel});
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
			this.Name = "TagDetailsForm";
			this.Text = "Asset Details";
			this.detailsPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion


		public Tag Tag {
			get{ return tag; }
			set{ this.tag = value; }
		}

		/// <summary>
		/// tag and options must be non-null here: options is read at once for the signal color, and
		/// tag.TreatCode is read before updateTag's own null check runs.
		/// </summary>
		public TagDetailsForm(Tag tag, Configuration config, 
		                      Sound sound, Options options){
			this.tag = tag;
			_config = config;
			_sound = sound;
			_options = options;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			signalField1.setColor(_options.Color);

			this.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.AssetDetailsLabel;
			
			// labels
			this.descriptionMenuItem.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.AddDescLabel;
			this.zoneMenuItem.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.AssignZoneLabel;
			this.fileMenu.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.FileLabel;
			this.closeMenuItem.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.CloseLabel;
			this.label1.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.TagIdLabel + ":";
			this.label2.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.GroupIdLabel + ":";
			this.label3.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.AssetNameLabel + ":";
			this.label4.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.DescriptionLabel + ":";
			this.label5.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.LastBeaconLabel + ":";
			this.label6.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.BeaconCountLabel + ":";
			this.label7.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.ZoneLabel + ":";
			this.label8.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.SignalStrengthLabel + ":";
			// TreatCode picks the captions for rows 9 to 11. updateTag checks the same codes to
			// pick which flag fills each of those rows, so the two places must stay in step.
			if(tag.TreatCode == "04J")
        {
            this.label9.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.FluidLabel + ":";
        }
        else
        {
			this.label9.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.MotionLabel + ":";
            }
            if (tag.TreatCode == "04E")
            {
                this.label10.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.SensorLowBatteryLabel + ":";
            }
            else
            {
                this.label10.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.TamperLabel + ":";
            }
            if (tag.TreatCode == "04C")
            {
                this.label11.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.DoorLabel + ":";
            }
            else if(this.Tag.TreatCode == "04I")
        {
            this.label11.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.DryContactLabel + ":";
        }
        else if(this.Tag.TreatCode == "04J")
        {
            this.label11.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.FluidUnpluggedLabel + ":";
            }
            else
            {
                this.label11.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.PanicLabel + ":";
            }
            this.label12.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.LowBatteryLabel + ":";
			this.motion.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.NoLabel;
			this.tamper.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.NoLabel;
			this.panic.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.NoLabel;
			this.lowBattery.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.NoLabel;
			this.label13.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.TemperatureLabel + ":";		
			this.tempLabel.Text = "";
			this.label14.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.HumidityLabel + ":";
			this.humLabel.Text = "";
			this.label15.Text = global::MobileTrak_Lite___Windows.solrilin.minicooper.localisation.Resource1.PressureLabel + ":";
			this.pressureLabel.Text = "";			
			// Fills every value label with the tag's current data right after the captions are
			// set.
			updateTag( this.tag );
		}

		private void closeMenuItem_Click(object sender, System.EventArgs e) {
			this.Close();
		}

		/// <summary>
		/// A null tag returns at once and leaves the previous display unchanged. Otherwise the tag
		/// replaces the stored one, so the menu handlers act on the latest tag passed in.
		/// </summary>
		public void updateTag( Tag tag ){

			if( tag == null ){
				return;
			}

			Tag = tag;
			this.tagId.Text = tag.Id;
		    this.groupId.Text = tag.Group;
		    this.assetName.Text = tag.AssetName;
		    this.description.Text = tag.Description;
		
		    //the last beacon long value has been multipled by 10,000
		    // which allows us to use the PPC constructor. This requires
		    //us to be inprecise - but res is not critical to the display of this information
		    if( tag.LastBeacon != 0 ){
				// LastBeacon is treated as milliseconds. For example, 3,600,000 becomes
				// 36,000,000,000 ticks, one hour after DateTime.MinValue, and ToLongTimeString
				// shows only that time of day. A zero value blanks the label.
				this.lastBeacon.Text = new DateTime( tag.LastBeacon * TimeSpan.TicksPerMillisecond ).ToLongTimeString();
			}
			else{
		    	this.lastBeacon.Text = "";
		   	}
		   	
			this.beaconCount.Text = tag.BeaconCount.ToString();
		    this.zone.Text = tag.ZoneName;
		
		    // The signal field is given a new strength and repainted only when the value differs
		    // from the one it already shows.
		    if( this.signalField1.SignalValue != tag.SSID ){
		        this.signalField1.setStrength( tag.SSID );
		        this.signalField1.Invalidate();
		    }
			
		    // changed becomes true when any alarm row turns on during this call; it decides
		    // whether the alert sound plays under sound mode 2.
		    bool changed = false;

			//Motion
			if( tag.TreatCode == "04J" ){
				if( tag.Fluid ){
			   		motion.Text = "yes";
			   		if( !_hadMotion ){
			       		_hadMotion = true;
			       		changed = true;
			   		}
				}
				else{
			   		motion.Text = "no";
			   		_hadMotion = false;
				}
			}
			else{
				if( tag.Motion ){
				   	motion.Text = "yes";
				   	if( !_hadMotion ){
				       	_hadMotion = true;
				       	changed = true;
				   	}
			    }
				else{
		       		motion.Text = "no";
		       		_hadMotion = false;
				}
			}

		    //Tamper
		    if( tag.TreatCode == "04E" ){
		    	if( tag.SensorLowBattery ){
		    	   	tamper.Text = "yes";
		    	   	if( !_hadTamper ){
		    	       	_hadTamper = true;
		    	       	changed = true;
		    	   	}
		    	}
				else{
		    	   	tamper.Text = "no";
		    	   	_hadTamper = false;
				}
			}
			else{
				if( tag.Tamper ){
					tamper.Text = "yes";
					if( !_hadTamper ){
					    _hadTamper = true;
					    changed = true;
					}
				}
				else{
					tamper.Text = "no";
					_hadTamper = false;
				}
			}

			//Panic
			if(tag.TreatCode == "04C" )
			{
				if(tag.Door)
				{
					panic.Text = "open";
					if( !_hadPanic )
					{
					    _hadPanic = true;
					    changed = true;
					}
				}
				else 
				{
					panic.Text = "closed";
					_hadPanic = false;
				}
			}
			else if(tag.TreatCode == "04I" )
			{
				if(tag.DryContact)
				{
					panic.Text = "open";
					if( !_hadPanic )
					{
					    _hadPanic = true;
					    changed = true;
					}
				}
				else 
				{
					panic.Text = "closed";
					_hadPanic = false;
				}
			}
			else if(tag.TreatCode == "04J" )
			{
				if(tag.FluidDisconnect)
				{
					panic.Text = "yes";
					if( !_hadPanic )
					{
					    _hadPanic = true;
					    changed = true;
					}
				}
				else 
				{
					panic.Text = "no";
					_hadPanic = false;
				}
			}
			else
			{
				if( tag.Panic )
				{
				   panic.Text = "yes";
				   if( !_hadPanic )
				   {
				       _hadPanic = true;
				       changed = true;
				   }
				}
				else
				{
				   panic.Text = "no";
				   _hadPanic = false;
				}
			}
		    
		    //Low Battery
		    if( tag.LowBattery ){
		        lowBattery.Text = "yes";
		        if( !_hadLowBattery ){
		
		            _hadLowBattery = true;
		            changed = true;
		        }
		    }
		    else{
				lowBattery.Text = "no";
				_hadLowBattery = false;
		    }
		
		    // Temperature
		    if( tag.HasTemp )
		    {
		    	double t = 0;
		    	
		    	if( _options.Units == 0 )
		    	{
		    		t = tag.Temp;
		    		t = Math.Round( t, 1 );
		    		
		    		this.tempLabel.Text = t + "C";
		    	}
		    	else
		    	{
		    		t = (1.8 * tag.Temp) + 32;
		    		t = Math.Round(t, 1);
		    		this.tempLabel.Text = t + "F";
		    	}
		    }
		    
		    // Humidity
		    if( tag.HasHum )
		    {
		    	// Humidity is rounded to one decimal and shown with a percent sign; the label is
		    	// left untouched when HasHum is false.
		    	double h = Math.Round(tag.Humidity, 1);

		    	this.humLabel.Text = h + "%";
		    }
		    
		    // Pressure
			if( tag.HasPressure )
			{
				// Units 0 multiplies Pressure by 6.894757 and rounds to a whole number shown as
				// kPa, for example 30 gives 206.84 and shows 207 kPa. Other units show the raw
				// value as PSI.
				if( _options.Units == 0 )
				{
			    	this.pressureLabel.Text = Math.Round(tag.Pressure * 6.894757, 0) 
			    	                               + " kPa";
				}
				else
				{
			    	this.pressureLabel.Text = tag.Pressure + " PSI";
				}
			}
			else
			{
				this.pressureLabel.Text = "";
			}
		    		
			
		    // Mode 2 alerts only when an alarm newly switched on in this call. Mode 1 plays a tone
		    // on every update whatever changed, indexed by the signal bar count minus one. Other
		    // values play nothing.
		    if( _options.Sound == 2 ){
		        if( changed ){
		            this._sound.alert();
		        }
		    }
		    else if( _options.Sound == 1 ){
		        int bars = SignalField.getSignalBars( tag.SSID, this.signalField1.SignalBars );
		        this._sound.play( bars - 1 );
		    }
		}

		private void descriptionMenuItem_Click(object sender, System.EventArgs e) {
		    // The dialog is disposed after either result. A null description, or any result other
		    // than OK, leaves the tag unchanged.
		    AddDescriptionDialog add = new AddDescriptionDialog();
		    if( add.ShowDialog() == DialogResult.OK ){
		        if( add.Description != null ){
		            this.Tag.Description = add.Description;
		            this.updateTag( tag );
		        }
		    }
		    add.Dispose();
		}

		private void zoneMenuItem_Click(object sender, System.EventArgs e) {

		    // The dialog starts from the current tag and the configured zone list. A zone created
		    // in it is added to the configuration before being assigned. A null zone skips the
		    // assignment.
		    AddZoneDialog dialog = new AddZoneDialog( Tag, _config.Zones );
		    if( dialog.ShowDialog() == DialogResult.OK ){

		        Zone z = dialog.Zone;
		        if( dialog.NewZone ){
		            this._config.addZone( z );
		        }
		
		        if( z != null ){
		            // UserSetZone marks the zone as chosen in this form before the id and name are
		            // copied from the chosen zone and the display is refreshed.
		            this.tag.UserSetZone = true;
		            this.tag.ZoneId = z.Id;
		            this.tag.ZoneName = z.Name;
		            this.updateTag( tag );
		        }
		    }
		    dialog.Dispose();
		}
	}
}
