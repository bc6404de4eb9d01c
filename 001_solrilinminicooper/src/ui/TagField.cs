/*
 * Displays one tag as a row holding a checkbox, a name, a zone, a sensor-reading label, status
 * icons and a signal-strength field. A static constructor loads nine embedded bitmaps into a
 * shared array indexed by TagStateImage. Each row keeps a parallel array of icon controls, which
 * setRFTag creates and removes as the tag's flags change. The constructor builds the children and
 * calls layout to split the free width between name and zone. setRFTag must run before Enabled is
 * set or ToString is called, since both read _tag. Clicks and focus are routed to the checkbox,
 * whose focus events switch the row's highlight colors.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using solrilin.minicooper.model;

namespace solrilin.minicooper.ui
{
	/// <summary>
	/// Tag row of the main form.
	/// </summary>
	public class TagField : UserControl
	{
		public bool ShowName
		{
			get { return _showName; }
			set { _showName = value; }
		}

		public bool ShowZone
		{
			get { return _showZone; }
			set { _showZone = value; }
		}

		/// <summary>
		/// Backed by _unitsType. setRFTag shows Celsius and kPa for 0, and Fahrenheit and PSI for
		/// any other value.
		/// </summary>
		public int TempType
		{
			get { return _unitsType; }
			set { _unitsType = value; }
		}

		/// <summary>
		/// Write-only; the value is passed straight to the signal field.
		/// </summary>
		public short Color
		{
			set { _signalField.setColor(value); }
		}

		/// <summary>
		/// Shared by all rows. Its nine slots are one per TagStateImage value.
		/// </summary>
		static private Image[] _images = new Image[9];
		private bool _showName = true;
		private bool _showZone = true;

		static TagField()
		{
			AddImage("motion.png", (int)TagStateImage.Motion);
			AddImage("tamper.png", (int)TagStateImage.Tamper);
			AddImage("panic.png", (int)TagStateImage.Panic);
			AddImage("lowbattery.png", (int)TagStateImage.LowBattery);
			AddImage("doorOpen.png", (int)TagStateImage.DoorOpen);
			AddImage("sensorlowbattery.png", (int)TagStateImage.SensorLowBattery);
			AddImage("drycontact_open.png", (int)TagStateImage.DryContactOpen);
			AddImage("drycontact_closed.png", (int)TagStateImage.DryContactClosed);
			AddImage("wet.png", (int)TagStateImage.Fluid);
		}

		private static void AddImage(String name, int index)
		{
			// The resource name is this fixed prefix plus the file name. If no resource matches,
			// the stream is null and the Bitmap constructor throws inside the static constructor.
			String path = "MobileTrak_Lite___Windows.solrilin.minicooper.ui.img." + name;
			_images[index] = new Bitmap(
				Assembly.GetExecutingAssembly().GetManifestResourceStream(path));
		}

		// Instance variables
		private Tag _tag = null;
		private RfCheckBox _enableTag;
		private Label _nameField;
		private Label _zoneField;
		private Label _tempField;
		private SignalField _signalField;
		/// <summary>
		/// Same length as _images. Slot i holds the icon shown for TagStateImage i, or null when
		/// that icon is not shown.
		/// </summary>
		private Control[] _imageControls;
		private int _unitsType;

		private int _preferredWidth;
		private int _preferredHeight;

		private int _nameWidth;
		private int _maxZoneWidth;
		private int _textHeight;

		/// <summary>
		/// Incremented by AddImageControl and decremented by RemoveImageControl.
		/// </summary>
		private int _numImages = 0;

		/// <summary>
		/// One delegate is shared so the row and every child, including icons added later, send
		/// clicks to OnClick.
		/// </summary>
		private EventHandler _onClickEventHandler;

		public TagField(int preferredWidth)
		{
			// Settings
			this.BackColor = SystemColors.Window;
			_imageControls = new Control[_images.Length];
			_showZone = true;
			_preferredWidth = preferredWidth;

			// signal strength
			_signalField = new SignalField(10, 6, 3, true);
			// The right anchor keeps the signal field against the right edge when the row is
			// resized.
			_signalField.Location = new Point(this.Width - _signalField.Width, 0);
			_signalField.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			_preferredHeight = _signalField.Height;

			// enable tag checkbox
			_enableTag = new RfCheckBox();
			// (height - 16) / 2 centres a 16-pixel-high item in the signal field's height; for
			// example, a height of 20 gives y = 2.
			_enableTag.Location = new Point(0, (_preferredHeight - 16) / 2);
			_enableTag.Size = new Size(16, 16);
			_enableTag.Anchor = AnchorStyles.Top | AnchorStyles.Left;

			// tag name
			_nameField = new Label();
			_nameField.Location = new Point(_enableTag.Width + 2, (_preferredHeight - 16) / 2);
			_nameField.ForeColor = SystemColors.ControlText;
			_nameField.TextAlign = ContentAlignment.TopLeft;

			// temperature
			_tempField = new Label();
			_tempField.Width = 85;
			_tempField.ForeColor = _nameField.ForeColor;
			_tempField.TextAlign = ContentAlignment.TopRight;
			_tempField.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			// Placed 64 pixels left of the signal field; setRFTag draws the status icons in that
			// gap.
			_tempField.Location = new Point(
				_signalField.Location.X - 64 - _tempField.Width,
				(_preferredHeight - 16) / 2);
			Controls.Add(_tempField);

			// zone name
			_zoneField = new Label();
			_zoneField.ForeColor = SystemColors.ControlText;

			_enableTag.Checked = true;
			_enableTag.CheckStateChanged += new EventHandler(this.enableTagCheckStateChanged);
			_enableTag.GotFocus += new EventHandler(_enableTag_GotFocus);
			_enableTag.LostFocus += new EventHandler(_enableTag_LostFocus);

			SuspendLayout();
			Controls.Add(_enableTag);
			Controls.Add(_nameField);
			Controls.Add(_zoneField);
			Controls.Add(_signalField);
			layout(_preferredWidth);
			ResumeLayout(true);

			_onClickEventHandler = new EventHandler(OnClick);
			this.Click += _onClickEventHandler;
			_signalField.Click += _onClickEventHandler;
			_nameField.Click += _onClickEventHandler;
			_zoneField.Click += _onClickEventHandler;
			_tempField.Click += _onClickEventHandler;
		}

		/// <summary>
		/// Measures the height of "W" in the name font to size the labels. It then takes
		/// _preferredWidth, removes the signal field, the checkbox, the 64-pixel icon gap and the
		/// 85-pixel temperature label, and splits the rest in half. For example, a width of 300
		/// with a 40-pixel signal field and a 16-pixel checkbox leaves 95, giving 47 to the name
		/// and 48 to the zone.
		/// </summary>
		private void layout(int preferredWidth)
		{
			Graphics g = this.CreateGraphics();
			_textHeight = (int)g.MeasureString("W", _nameField.Font).Height;
			g.Dispose();

			_preferredHeight = _signalField.Height;
			int remaining = _preferredWidth - _signalField.Width - _enableTag.Width;
			int controlX = 0;
			controlX += _enableTag.Width;
			remaining -= 64 + _tempField.Width;
			_nameWidth = remaining / 2;
			_maxZoneWidth = remaining - _nameWidth;

			controlX += _nameWidth;

			_nameField.Size = new Size(_nameWidth, _textHeight);
			_zoneField.Location = new Point(controlX, (_preferredHeight - 16) / 2);
			_zoneField.Size = new Size(_maxZoneWidth, _textHeight);
			_zoneField.TextAlign = ContentAlignment.TopLeft;
		}

		/// <summary>
		/// _tag must already be set. Setting Checked raises CheckStateChanged only when the state
		/// changes, and that event calls this setter again. The repeated call makes no further
		/// change, so the recursion stops.
		/// </summary>
		public bool Enabled
		{
			get { return _enableTag.Checked; }
			set
			{
				_tag.Enabled = value;
				_signalField.Enabled = _tag.Enabled;

				_enableTag.Checked = value;
				_nameField.Enabled = value;
				_zoneField.Enabled = value;
				_tempField.Enabled = value;
				// Icons are hidden rather than removed, so they show again when the row is
				// re-enabled.
				foreach (Control imageControl in _imageControls)
				{
					if (imageControl != null)
						imageControl.Visible = value;
				}
			}
		}

		public int PreferredWidth
		{
			get
			{
				return _preferredWidth;
			}
			set
			{
				// Re-runs layout so the name and zone widths follow the new width.
				_preferredWidth = value;
				SuspendLayout();
				layout(_preferredWidth);
				ResumeLayout(true);
			}
		}

		public int PreferredHeight
		{
			get
			{
				return _preferredHeight;
			}
		}

		public bool Selected
		{
			// The checkbox holds focus for the whole row, so its focus stands for the row being
			// selected.
			get { return _enableTag.Focused; }
		}

		public Tag Tag
		{
			get { return _tag; }
		}

		/// <summary>
		/// If the tag is online and has beaconed, it is marked offline when the last beacon is
		/// stale. The row is rebuilt only when the tag reports NeedUpdate or forceUpdate is true,
		/// and NeedUpdate is cleared so the next call skips the rebuild.
		/// </summary>
		public void setRFTag(Tag tag, bool forceUpdate)
		{
			// update offline flag if necessary
			if (!tag.Offline && tag.LastBeacon != 0)
			{
				// Ticks / TicksPerMillisecond gives milliseconds. The tag is marked offline once
				// more than 30,000 ms have passed since LastBeacon, which must therefore be in the
				// same millisecond scale.
				if (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond - tag.LastBeacon > 30 * 1000 && //30 seconds
						!tag.Offline)
				{
					tag.setOffline();
				}
			}

			if ((tag.NeedUpdate || forceUpdate))
			{
				SuspendLayout();
				tag.NeedUpdate = false;

				_tag = tag;

				if (_tag != null)
				{
					_enableTag.Checked = _tag.Enabled;
					// Shows AssetName when ShowName is set, otherwise Id.
					_nameField.Text = _showName ? _tag.AssetName : _tag.Id;
					_signalField.Enabled = _tag.Enabled;
					_tempField.Enabled = _tag.Enabled;
					_signalField.setStrength(_tag.SSID);
					_signalField.Invalidate();
					_zoneField.Text = _tag.ZoneName;

					int tt = 0;
					int zw = 0;
					tt = _maxZoneWidth;
					// When the zone is hidden, the name takes the zone's width as well.
					zw = _nameWidth + (_showZone ? 0 : tt);

					if (_tag.Enabled)
					{
						if (_tag.HasTemp)
						{
							double cel = 0;
							if (_unitsType == 0) //Celsius
							{
								cel = _tag.Temp;
								cel = Math.Round(cel, 1);
								_tempField.Text = cel.ToString() + "C";
							}
							else
							{
								// Converts Celsius to Fahrenheit and rounds to one decimal; for
								// example, 21.5 becomes 70.7F.
								cel = 1.8 * _tag.Temp + 32;
								cel = Math.Round(cel, 1);
								_tempField.Text = cel.ToString() + "F";
							}
						}
						else
						{
							_tempField.Text = "";
						}

						if (_tag.HasHum)
						{
							double hum = 0;
							hum = _tag.Humidity;
							hum = Math.Round(hum, 1);
							// Humidity is appended only when a temperature is already shown,
							// giving text such as "21.5C 40%".
							if (_tempField != null && _tempField.Text != "")
							{
								_tempField.Text = _tempField.Text + " " + hum.ToString() + "%";
							}
						}

						if (_tag.HasPressure)
						{
							// Pressure replaces any temperature or humidity text. In metric units
							// the PSI value is converted to kPa and rounded to a whole number; for
							// example, 30 PSI shows as 207 kPa.
							if (_unitsType == 0)
								_tempField.Text = Math.Round(_tag.Pressure * 6.894757, 0).ToString() + " kPa"; //kPa
							else
								_tempField.Text = _tag.Pressure.ToString() + " PSI";
						}
						else if (!_tag.HasTemp && _tempField != null)
							_tempField.Text = "";

						if (_tag.Motion)
							AddImageControl(TagStateImage.Motion);
						else
							RemoveImageControl(TagStateImage.Motion);

						if (_tag.Tamper)
							AddImageControl(TagStateImage.Tamper);
						else
							RemoveImageControl(TagStateImage.Tamper);

						if (_tag.Panic)
							AddImageControl(TagStateImage.Panic);
						else
							RemoveImageControl(TagStateImage.Panic);

						if (_tag.LowBattery)
							AddImageControl(TagStateImage.LowBattery);
						else
							RemoveImageControl(TagStateImage.LowBattery);

						if (_tag.Door)
							AddImageControl(TagStateImage.DoorOpen);
						else
							RemoveImageControl(TagStateImage.DoorOpen);

						if (_tag.SensorLowBattery)
							AddImageControl(TagStateImage.SensorLowBattery);
						else
							RemoveImageControl(TagStateImage.SensorLowBattery);

						if (_tag.Fluid)
							AddImageControl(TagStateImage.Fluid);
						else
							RemoveImageControl(TagStateImage.Fluid);

						// The dry-contact icons are shown only when TreatCode equals "04I". The
						// opposite icon is removed first, so at most one of open or closed is
						// shown.
						if (_tag.TreatCode == "04I")
						{
							if (_tag.DryContact)
							{
								RemoveImageControl(TagStateImage.DryContactClosed);
								AddImageControl(TagStateImage.DryContactOpen);
							}
							else
							{
								RemoveImageControl(TagStateImage.DryContactOpen);
								AddImageControl(TagStateImage.DryContactClosed);
							}
						}
						else
						{
							RemoveImageControl(TagStateImage.DryContactClosed);
							RemoveImageControl(TagStateImage.DryContactOpen);
						}
					}
					else
					{
						// For a disabled tag, every icon is removed outright and the reading text
						// is cleared.
						for (int i = 0; i < _imageControls.Length; i++)
						{
							if (_imageControls[i] != null)
							{
								this.Controls.Remove(_imageControls[i]);
								_imageControls[i] = null;
							}
						}
						if (_tempField != null)
							_tempField.Text = "";
					}

					int x = 0;
					if (_showZone)
					{
						_zoneField.Size = new Size(tt, _zoneField.Size.Height);
						_zoneField.Visible = true;
						x = _zoneField.Left + tt;
					}
					else
					{
						_zoneField.Visible = false;
						_nameField.Size = new Size(zw, _nameField.Size.Height);
						x = _nameField.Left + zw;
					}

					// Icons are centred vertically and placed left to right in enum order, 16
					// pixels apart. They start 64 pixels left of the signal field; for example,
					// with a width of 240 and a 40-pixel signal field, the first icon sits at x =
					// 136 and the next at 152.
					int iy = PreferredHeight / 2 - 8;
					x = this.Width - _signalField.Width - 64;
					foreach (Control c in _imageControls)
					{
						if (c != null)
						{
							c.Location = new Point(x, iy);
							x += 16;
						}
					}
				}
			}
			ResumeLayout();
		}

		/// <summary>
		/// The enum value is used as the index into both _images and _imageControls.
		/// </summary>
		private enum TagStateImage
		{
			Motion,
			Tamper,
			Panic,
			LowBattery,
			DoorOpen,
			SensorLowBattery,
			DryContactOpen,
			DryContactClosed,
			Fluid,
		}

		/// <summary>
		/// Does nothing if the icon is already shown, so calling it on every update adds no
		/// duplicates.
		/// </summary>
		private void AddImageControl(TagStateImage image)
		{
			int imageIndex = (int)image;
			if (_imageControls[imageIndex] == null)
			{
				ImageControl ctl = new ImageControl();
				ctl.Image = _images[imageIndex];
				ctl.Size = ctl.Image.Size;
				ctl.Anchor = AnchorStyles.Right;
				ctl.Click += _onClickEventHandler;

				_imageControls[imageIndex] = ctl;
				Controls.Add(ctl);
				_numImages++;
			}
		}

		/// <summary>
		/// Does nothing if the icon is not shown.
		/// </summary>
		private void RemoveImageControl(TagStateImage image)
		{
			int imageIndex = (int)image;
			Control ctl = _imageControls[imageIndex];
			if (ctl != null)
			{
				this.Controls.Remove(ctl);
				_imageControls[imageIndex] = null;
				_numImages--;
			}
		}

		private void enableTagCheckStateChanged(Object sender, EventArgs e)
		{
			// Toggling the checkbox goes through the Enabled setter, which also writes the state
			// to the tag.
			Enabled = _enableTag.Checked;
		}

		private void _enableTag_GotFocus(Object sender, EventArgs e)
		{
			// Highlight colors apply while the checkbox has focus, so the whole row looks
			// selected.
			BackColor = SystemColors.Highlight;
			_nameField.ForeColor = SystemColors.HighlightText;
			_zoneField.ForeColor = SystemColors.HighlightText;
			_signalField.TextColor = SystemColors.HighlightText;
			_tempField.ForeColor = SystemColors.HighlightText;
		}

		private void _enableTag_LostFocus(Object sender, EventArgs e)
		{
			BackColor = SystemColors.Window;
			_nameField.ForeColor = SystemColors.WindowText;
			_zoneField.ForeColor = SystemColors.WindowText;
			_signalField.TextColor = SystemColors.WindowText;
			_tempField.ForeColor = SystemColors.WindowText;
		}

		protected override void OnGotFocus(EventArgs e)
		{
			// Focus given to the row is passed to the checkbox, which is what Selected reports.
			_enableTag.Focus();
		}

		private void OnClick(Object sender, EventArgs e)
		{
			_enableTag.Focus();
		}

		public override String ToString()
		{
			// Needs a tag set by setRFTag first.
			return _tag.Id;
		}
	}

	/// <summary>
	/// The checkbox that holds the row's focus.
	/// </summary>
	internal class RfCheckBox : CheckBox
	{
		/// <summary>
		/// Up and Down are kept as input keys, so normal dispatch raises them once as KeyDown and
		/// the parent can move between rows instead of letting the focus leave the checkbox.
		/// </summary>
		protected override bool IsInputKey(Keys key)
		{
			switch (key)
			{
				case Keys.Up:
					return true;
				case Keys.Down:
					return true;
			}
			return base.IsInputKey(key);
		}
	}
}
