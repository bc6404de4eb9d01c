/*
 * Shows one tag's fields as label pairs in a scrolling panel and refreshes them through updateTag,
 * which the constructor calls and outside callers can call again with a newer Tag. The TreatCode
 * picks both the caption of the motion, tamper and panic rows (set once in the constructor) and
 * the flag each row reads in updateTag, so the two places must stay in step. The _had* fields
 * remember each row's previous state so an alert fires only when a condition goes from clear to
 * set. Options decide whether sound and vibration follow alerts, every update or nothing. The two
 * menu commands edit the tag's description or zone, possibly adding a zone to the shared
 * Configuration, and then rerun updateTag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using solrilin.minicooper.model;
using solrilin.minicooper.ui;
using solrilin.minicooper.util;

namespace solrilin.minicooper.ui
{
    public class TagDetailsForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The tag on display; every updateTag call with a non-null tag replaces it.
        /// </summary>
        private solrilin.minicooper.model.Tag tag;
        private solrilin.minicooper.model.Configuration _config;
        private solrilin.minicooper.util.Sound _sound;
        private solrilin.minicooper.model.Options _options;
        /// <summary>
        /// Each flag is set once a row has raised its alert and cleared when the row clears, so a
        /// condition that stays set over many updates alerts only once.
        /// </summary>
        private bool _hadMotion;
        private bool _hadTamper;
        private bool _hadPanic;
        private bool _hadLowBattery;
        private bool _hadDoor;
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
        private SignalField signalField1;
        private System.Windows.Forms.MenuItem closeMenuItem;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem descriptionMenuItem;
        private System.Windows.Forms.MenuItem zoneMenuItem;
        private System.Windows.Forms.Panel detailsPanel;
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
        private Label tempLabel;
        private Label label13;
        private Label humLabel;
        private Label label14;
        private Label pressureLabel;
        private Label label15;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public solrilin.minicooper.model.Tag Tag
        {
            set
            {
                tag = value;
            }
            get
            {
                return tag;
            }
        }

        /// <summary>
        /// config supplies the zone list for the zone dialog and may gain zones; options are read
        /// here and on every update.
        /// </summary>
        public TagDetailsForm(solrilin.minicooper.model.Tag tag,
            solrilin.minicooper.model.Configuration config,
            solrilin.minicooper.util.Sound sound,
        	solrilin.minicooper.model.Options options)
        {
            this.tag = tag;
            this._config = config;
            this._sound = sound;
            this._options = options;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // signalField1 and every label exist only after InitializeComponent, so the colour and
            // localised texts must be applied after it.
            this.signalField1.setColor(_options.Color);

            this.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.AssetDetailsLabel;
            this.descriptionMenuItem.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.AddDescLabel;
            this.zoneMenuItem.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.AssignZoneLabel;
            this.menuItem2.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.MenuLabel;

            this.label1.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.TagIdLabel + ":";
            this.label2.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.GroupIdLabel + ":";
            this.label3.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.AssetNameLabel + ":";
            this.label4.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.DescriptionLabel + ":";
            this.label5.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.LastBeaconLabel + ":";
            this.label6.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.BeaconCountLabel + ":";
            this.label7.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.ZoneLabel + ":";
            this.label8.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.SignalStrengthLabel + ":";
            // These captions depend on TreatCode in the same way as the branches in updateTag:
            // "04J" turns the motion row into a fluid row, "04E" turns tamper into sensor low
            // battery, and "04C", "04I" and "04J" relabel the panic row.
            if (this.tag.TreatCode == "04J")
                this.label9.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.FluidLabel + ":";
            else
                this.label9.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.MotionLabel + ":";
            if (this.tag.TreatCode == "04E")
                this.label10.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.SensorLowBatteryLabel + ":";
            else
                this.label10.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.TamperLabel + ":";
            if (this.tag.TreatCode == "04C")
            	this.label11.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.DoorLabel + ":";
            else if (this.Tag.TreatCode == "04I")
            	this.label11.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.DryContactLabel + ":";
			else if (this.Tag.TreatCode == "04J")
				this.label11.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.FluidUnpluggedLabel + ":";
            else
            	this.label11.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.PanicLabel + ":";
            this.label12.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.LowBatteryLabel + ":";

            this.label13.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.TemperatureLabel + ":";
            this.label14.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.HumidityLabel + ":";
            this.label15.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.PressureLabel + ":";

            // Placeholder values; updateTag, called at the end of this constructor, replaces them
            // with its own yes/no or open/closed words.
            this.motion.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.NoLabel;
            this.tamper.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.NoLabel;
            this.panic.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.NoLabel;
            this.lowBattery.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.NoLabel;

            // EnabledChanged fires only on a change, so if the input panel is already up when the
            // form opens, the handler is called directly to shrink the details panel.
            if (inputPanel1.Enabled)
            {
                inputPanel1_EnabledChanged(null, null);
            }

            // The _had* flags all start false, so any condition already set when the form opens
            // raises an alert on this first call.
            updateTag(this.tag);
        }

        private void closeMenuItem_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        public void updateTag(Tag tag)
        {
            // A null tag leaves both the display and the stored tag unchanged.
            if (tag == null) return;

            // Stored first, so later menu edits act on the most recent tag.
            Tag = tag;
            this.tagId.Text = tag.Id;
            this.groupId.Text = tag.Group;
            this.assetName.Text = tag.AssetName;
            this.description.Text = tag.Description;

            // LastBeacon is treated as milliseconds and scaled by TicksPerMillisecond (10,000);
            // for example, 1,000 becomes 10,000,000 ticks, one second after DateTime's zero. A
            // value of 0 shows as blank.
            if (tag.LastBeacon != 0)
            {
                this.lastBeacon.Text =
                    new System.DateTime(tag.LastBeacon * System.TimeSpan.TicksPerMillisecond).ToLongTimeString();
            }
            else
            {
                this.lastBeacon.Text = "";
            }
            this.beaconCount.Text = tag.BeaconCount.ToString();
            this.zone.Text = tag.ZoneName;

            // Redraws the signal bars only when the value has changed.
            if (signalField1.SignalValue != tag.SSID)
            {
                signalField1.setStrength(tag.SSID);
                signalField1.Invalidate();
            }

            // Becomes true if any row goes from clear to set during this call; it drives the
            // alert-only sound and vibration modes at the end.
            bool alert = false;

            // Check motion.
            if (tag.TreatCode == "04J")
            {
                // For "04J" the motion row reads Fluid instead of Motion but shares _hadMotion;
                // Fluid true on two updates in a row shows "yes" both times and alerts only the
                // first time.
                if (tag.Fluid)
                {
                    this.motion.Text = "yes";
                    if (!_hadMotion)
                    {
                        _hadMotion = true;
                        alert = true;
                    }
                }
                else
                {
                    this.motion.Text = "no";
                    _hadMotion = false;
                }
            }
            else
            {
				if (tag.Motion)
				{
					this.motion.Text = "yes";
					if (!_hadMotion)
					{
						_hadMotion = true;
						alert = true;
					}
				}
				else
				{
					this.motion.Text = "no";
					_hadMotion = false;
				}
            }
            
            // For "04E" the tamper row reports SensorLowBattery and shares _hadTamper with the
            // Tamper case.
            if (tag.TreatCode == "04E")
            {
                if (tag.SensorLowBattery)
                {
                    this.tamper.Text = "yes";
                    if (!_hadTamper)
                    {
                        _hadTamper = true;
                        alert = true;
                    }
                }
                else
                {
                    this.tamper.Text = "no";
                    _hadTamper = false;
                }
            }
            else 
			{
				if (tag.Tamper)
				{
					this.tamper.Text = "yes";
					if (!_hadTamper)
					{
						_hadTamper = true;
						alert = true;
					}
				}
				else
				{
					this.tamper.Text = "no";
					_hadTamper = false;
				}
            }
            
            // The panic row reads Door ("04C") or DryContact ("04I") as open/closed,
            // FluidDisconnect ("04J") or Panic (all other codes) as yes/no; all four share
            // _hadPanic.
            if (tag.TreatCode == "04C")
            {
                if (tag.Door)
                {
                    this.panic.Text = "open";
                    if (!_hadPanic)
                    {
                        _hadPanic = true;
                        alert = true;
                    }
                }
                else
                {
                    this.panic.Text = "closed";
                    _hadPanic = false;
                }
            }
            else if (tag.TreatCode == "04I")
            {
                if (tag.DryContact)
                {
                    this.panic.Text = "open";
                    if (!_hadPanic)
                    {
                        _hadPanic = true;
                        alert = true;
                    }
                }
                else
                {
                    this.panic.Text = "closed";
                    _hadPanic = false;
                }
            } 
            else if (tag.TreatCode == "04J")
            {
                if (tag.FluidDisconnect)
                {
                    this.panic.Text = "yes";
                    if (!_hadPanic)
                    {
                        _hadPanic = true;
                        alert = true;
                    }
                }
                else
                {
                    this.panic.Text = "no";
                    _hadPanic = false;
                }
            } 
            else
            {
				if (tag.Panic)
				{
					this.panic.Text = "yes";
					if (!_hadPanic)
					{
						_hadPanic = true;
						alert = true;
					}
				}
				else
				{
					this.panic.Text = "no";
					_hadPanic = false;
				}
            }

            // LowBattery is checked for every TreatCode.
            if (tag.LowBattery)
            {
                this.lowBattery.Text = "yes";
                if (!_hadLowBattery)
                {
                    _hadLowBattery = true;
                    alert = true;
                }
            }
            else
            {
                this.lowBattery.Text = "no";
                _hadLowBattery = false;
            }

            // Update sensor readings.
            if (tag.HasTemp)
            {
                double celsius = 0;

                // Units 0 shows Temp as-is in Celsius; any other value converts with 1.8x+32, so
                // 20.0 becomes 68 and shows "68F", rounded to one decimal.
                if (_options.Units == 0)
                {
                    // Celsius.
                    celsius = tag.Temp;
                    tempLabel.Text = Math.Round(celsius, 1).ToString() + "C";
                }
                else
                {
                    // Fahrenheit.
                    celsius = (1.8 * tag.Temp) + 32;
                    tempLabel.Text = Math.Round(celsius, 1).ToString() + "F";
                }

            }
            else
            {
                tempLabel.Text = "";
            }
            
            
            if (tag.HasHum)
            {
                // Shown rounded to one decimal with a percent sign, in either unit mode.
                double hum = tag.Humidity;
                humLabel.Text = Math.Round(hum, 1).ToString() + "%";
            }
            else
            {
                humLabel.Text = "";
            }

            if (tag.HasPressure)
            {
                if (_options.Units == 0)
                {
                    // Pressure is held in PSI: the metric path multiplies by 6.894757 and rounds
                    // to whole kPa, so 30 gives 206.84 and "207 kPa"; the other path prints the
                    // raw value unrounded.
                    double kpa = tag.Pressure * 6.894757;
                    pressureLabel.Text = Math.Round(kpa, 0).ToString() + " kPa";
                }
                else
                {
                    pressureLabel.Text = tag.Pressure + " PSI";
                }
            }
            else
            {
                pressureLabel.Text = "";
            }

            // Sound 2 sounds only on an alert; Sound 1 plays on every update, passing the bar
            // count minus one, so 3 bars gives 2; any other value is silent.
            if (_options.Sound == 2)
            {
                if (alert)
                {
                    _sound.alert();
                }
            }
            else if (_options.Sound == 1)
            {
                int bars = SignalField.getSignalBars(tag.SSID, signalField1.SignalBars);
                _sound.play(bars -1);
            }

            // Vibrate 2 vibrates only on an alert, Vibrate 1 on every update, both with argument
            // 500; other values never vibrate.
            if (_options.Vibrate == 2)
            {
                if (alert)
                {
                    _sound.vibrate(500);
                }
            }
            else if (_options.Vibrate == 1)
            {
                _sound.vibrate(500);                
            }
        }


        private void descriptionMenuItem_Click(object sender, System.EventArgs e)
        {
            AddDescriptionDialog dlg = new AddDescriptionDialog();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (dlg.Description != null)
                {
                    // Changes the Tag object in place, then reruns updateTag so the label shows
                    // the new text.
                    this.Tag.Description = dlg.Description;

                    // Update UI.
                    updateTag(this.tag);
                }
            }
            dlg.Dispose();
        }

        private void zoneMenuItem_Click(object sender, System.EventArgs e)
        {
            // The dialog gets the current tag and the configuration's zone list to choose from.
            AddZoneDialog dlg = new AddZoneDialog(this.Tag, this._config.Zones);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                solrilin.minicooper.model.Zone zone = dlg.Zone;
                // A zone the dialog created is added to the shared configuration before the tag is
                // pointed at it.
                if (dlg.NewZone)
                {
                    this._config.addZone(zone);
                }

                if (zone != null)
                {
                    // Id, name and the UserSetZone flag are set together so the zone row and the
                    // tag stay consistent.
                    this.tag.UserSetZone = true;
                    this.tag.ZoneId = zone.Id;
                    this.tag.ZoneName = zone.Name;

                    // Update UI.
                    updateTag(this.tag);
                }
            }
            dlg.Dispose();
        }

        /// <summary>
        /// The panel height changes by 80 each time the input panel toggles; for example, a client
        /// height of 268 becomes 188 when the input panel appears.
        /// </summary>
        private void inputPanel1_EnabledChanged(object sender, EventArgs e)
        {
            if (inputPanel1.Enabled)
            {
                detailsPanel.Height = detailsPanel.ClientSize.Height - 80;
            }
            else
            {
                detailsPanel.Height = detailsPanel.ClientSize.Height + 80;
            }

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // inputPanel1 is created without the components container, so it is disposed
                // explicitly here.
                inputPanel1.Dispose();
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
            this.signalField1 = new SignalField();
            this.detailsPanel = new System.Windows.Forms.Panel();
            this.pressureLabel = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.humLabel = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.tempLabel = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this.detailsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.closeMenuItem);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // closeMenuItem
            // 
            this.closeMenuItem.Text = "OK";
            this.closeMenuItem.Click += new System.EventHandler(this.closeMenuItem_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.descriptionMenuItem);
            this.menuItem2.MenuItems.Add(this.zoneMenuItem);
            this.menuItem2.Text = "Menu";
            // 
            // descriptionMenuItem
            // 
            this.descriptionMenuItem.Text = "Add Description";
            this.descriptionMenuItem.Click += new System.EventHandler(this.descriptionMenuItem_Click);
            // 
            // zoneMenuItem
            // 
            this.zoneMenuItem.Text = "Assign Zone";
            this.zoneMenuItem.Click += new System.EventHandler(this.zoneMenuItem_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(4, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 16);
            this.label1.Text = "Tag Id:";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 16);
            this.label2.Text = "Group Id:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(4, 36);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 16);
            this.label3.Text = "Asset Name:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(4, 53);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 16);
            this.label4.Text = "Description:";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(4, 69);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(100, 16);
            this.label5.Text = "Last Beacon:";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(4, 85);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(100, 16);
            this.label6.Text = "Beacon Count:";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(4, 101);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(100, 16);
            this.label7.Text = "Zone:";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(4, 117);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(100, 32);
            this.label8.Text = "Signal Strength:";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(4, 149);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(100, 16);
            this.label9.Text = "Motion:";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(4, 165);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(144, 16);
            this.label10.Text = "Tamper:";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(4, 181);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(144, 16);
            this.label11.Text = "Panic:";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(4, 197);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(100, 16);
            this.label12.Text = "Low Battery:";
            // 
            // tagId
            // 
            this.tagId.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tagId.Location = new System.Drawing.Point(53, 4);
            this.tagId.Name = "tagId";
            this.tagId.Size = new System.Drawing.Size(184, 16);
            this.tagId.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // groupId
            // 
            this.groupId.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupId.Location = new System.Drawing.Point(65, 20);
            this.groupId.Name = "groupId";
            this.groupId.Size = new System.Drawing.Size(172, 16);
            this.groupId.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // assetName
            // 
            this.assetName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.assetName.Location = new System.Drawing.Point(78, 37);
            this.assetName.Name = "assetName";
            this.assetName.Size = new System.Drawing.Size(159, 16);
            this.assetName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // description
            // 
            this.description.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.description.Location = new System.Drawing.Point(78, 53);
            this.description.Name = "description";
            this.description.Size = new System.Drawing.Size(159, 16);
            this.description.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lastBeacon
            // 
            this.lastBeacon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lastBeacon.Location = new System.Drawing.Point(137, 69);
            this.lastBeacon.Name = "lastBeacon";
            this.lastBeacon.Size = new System.Drawing.Size(100, 16);
            this.lastBeacon.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // beaconCount
            // 
            this.beaconCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.beaconCount.Location = new System.Drawing.Point(137, 85);
            this.beaconCount.Name = "beaconCount";
            this.beaconCount.Size = new System.Drawing.Size(100, 16);
            this.beaconCount.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // zone
            // 
            this.zone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.zone.Location = new System.Drawing.Point(53, 101);
            this.zone.Name = "zone";
            this.zone.Size = new System.Drawing.Size(184, 16);
            this.zone.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // motion
            // 
            this.motion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.motion.Location = new System.Drawing.Point(137, 149);
            this.motion.Name = "motion";
            this.motion.Size = new System.Drawing.Size(100, 16);
            this.motion.Text = "no";
            this.motion.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // tamper
            // 
            this.tamper.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.tamper.Location = new System.Drawing.Point(166, 165);
            this.tamper.Name = "tamper";
            this.tamper.Size = new System.Drawing.Size(71, 16);
            this.tamper.Text = "no";
            this.tamper.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // panic
            // 
            this.panic.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.panic.Location = new System.Drawing.Point(154, 181);
            this.panic.Name = "panic";
            this.panic.Size = new System.Drawing.Size(83, 16);
            this.panic.Text = "no";
            this.panic.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lowBattery
            // 
            this.lowBattery.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lowBattery.Location = new System.Drawing.Point(137, 197);
            this.lowBattery.Name = "lowBattery";
            this.lowBattery.Size = new System.Drawing.Size(100, 16);
            this.lowBattery.Text = "no";
            this.lowBattery.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // signalField1
            // 
            this.signalField1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.signalField1.Location = new System.Drawing.Point(175, 117);
            this.signalField1.Name = "signalField1";
            this.signalField1.Size = new System.Drawing.Size(62, 32);
            this.signalField1.TabIndex = 23;
            this.signalField1.Text = "signalField1";
            // 
            // detailsPanel
            // 
            this.detailsPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.detailsPanel.AutoScroll = true;
            this.detailsPanel.Controls.Add(this.pressureLabel);
            this.detailsPanel.Controls.Add(this.label15);
            this.detailsPanel.Controls.Add(this.humLabel);
            this.detailsPanel.Controls.Add(this.label14);
            this.detailsPanel.Controls.Add(this.tempLabel);
            this.detailsPanel.Controls.Add(this.label13);
            this.detailsPanel.Controls.Add(this.signalField1);
            this.detailsPanel.Controls.Add(this.lowBattery);
            this.detailsPanel.Controls.Add(this.panic);
            this.detailsPanel.Controls.Add(this.tamper);
            this.detailsPanel.Controls.Add(this.motion);
            this.detailsPanel.Controls.Add(this.zone);
            this.detailsPanel.Controls.Add(this.beaconCount);
            this.detailsPanel.Controls.Add(this.lastBeacon);
            this.detailsPanel.Controls.Add(this.description);
            this.detailsPanel.Controls.Add(this.assetName);
            this.detailsPanel.Controls.Add(this.groupId);
            this.detailsPanel.Controls.Add(this.tagId);
            this.detailsPanel.Controls.Add(this.label12);
            this.detailsPanel.Controls.Add(this.label11);
            this.detailsPanel.Controls.Add(this.label10);
            this.detailsPanel.Controls.Add(this.label9);
            this.detailsPanel.Controls.Add(this.label8);
            this.detailsPanel.Controls.Add(this.label7);
            this.detailsPanel.Controls.Add(this.label6);
            this.detailsPanel.Controls.Add(this.label5);
            this.detailsPanel.Controls.Add(this.label4);
            this.detailsPanel.Controls.Add(this.label3);
            this.detailsPanel.Controls.Add(this.label2);
            this.detailsPanel.Controls.Add(this.label1);
            this.detailsPanel.Location = new System.Drawing.Point(0, 0);
            this.detailsPanel.Name = "detailsPanel";
            this.detailsPanel.Size = new System.Drawing.Size(240, 268);
            // 
            // pressureLabel
            // 
            this.pressureLabel.Location = new System.Drawing.Point(137, 245);
            this.pressureLabel.Name = "pressureLabel";
            this.pressureLabel.Size = new System.Drawing.Size(100, 16);
            this.pressureLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(4, 245);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(100, 16);
            this.label15.Text = "Pressure:";
            // 
            // humLabel
            // 
            this.humLabel.Location = new System.Drawing.Point(154, 229);
            this.humLabel.Name = "humLabel";
            this.humLabel.Size = new System.Drawing.Size(83, 16);
            this.humLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(4, 229);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(100, 16);
            this.label14.Text = "Humidity:";
            // 
            // tempLabel
            // 
            this.tempLabel.Location = new System.Drawing.Point(154, 213);
            this.tempLabel.Name = "tempLabel";
            this.tempLabel.Size = new System.Drawing.Size(83, 16);
            this.tempLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(4, 213);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(100, 16);
            this.label13.Text = "Temperature:";
            // 
            // inputPanel1
            // 
            this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
            // 
            // TagDetailsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.detailsPanel);
            this.Menu = this.mainMenu1;
            this.Name = "TagDetailsForm";
            this.Text = "Asset Details";
            this.detailsPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
