/*
 * Shows one tag as a selectable row: an enable checkbox, name and zone labels, an optional label
 * for temperature, humidity or pressure, a strip of 16-pixel status icons and a signal-strength
 * field. The static constructor loads the nine icon bitmaps once for all rows. layout sets the
 * fixed geometry from the preferred width, and setRFTag then copies a Tag's values into the
 * controls, adds or disposes icons and the reading label, and shrinks the text labels so the icons
 * and reading fit beside them. Focus is always handed to the checkbox, whose focus events paint
 * the highlight, and Return toggles it, which writes the enabled state back to the Tag.
 */
using System.Reflection;
using solrilin.minicooper.model;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace solrilin.minicooper.ui
{
    public class TagField : UserControl
    {
        /// <summary>
        /// Values double as indexes into _images and _imageControls, so they must stay below 9.
        /// </summary>
        private enum TagStateImage
        {
            Motion = 0,
            Tamper = 1,
            Panic = 2,
            LowBattery = 3,
            Door = 4,
            SensorLowBattery = 5,
            DryContactOpen = 6,
            DryContactClosed = 7,
            FluidDetected = 8
        }

        /// <summary>
        /// One bitmap per TagStateImage value, shared by every row and loaded once by the static
        /// constructor.
        /// </summary>
        private static Image[] _images;
        /// <summary>
        /// Set only by setRFTag. The Enabled setter and ToString dereference it, so a row must be
        /// given its tag before either is used.
        /// </summary>
        private Tag _tag;
        private CheckBox _enableTag;
        private Label _nameField;
        private Label _zoneField;
        private Label _tempField;
        private SignalField _signalField;
        /// <summary>
        /// 0 shows Celsius and kPa; any other value shows Fahrenheit and PSI, as chosen in
        /// setRFTag.
        /// </summary>
        private int _unitsType;
        private int _preferredWidth;
        private int _preferredHeight;
        private int _nameWidth;
        private int _maxZoneWidth;
        private int _textHeight;
        /// <summary>
        /// True when the preferred width is 240 or less. Name and zone then sit on two lines, one
        /// above the other, instead of side by side.
        /// </summary>
        private bool _narrowLayout;
        /// <summary>
        /// Slot i holds the icon for TagStateImage value i, or null when that state is not shown.
        /// The count of non-null slots decides how much width the text labels give up.
        /// </summary>
        private Control[] _imageControls;
        private bool _showName = true;
        private bool _showZone = true;

        /// <summary>
        /// Kept as a single delegate so the same handler can be hooked to the row, the signal field
        /// and each icon created later.
        /// </summary>
        private EventHandler _onClickEventHandler;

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

        public int UnitsType
        {
            get { return _unitsType; }
            set { _unitsType = value; }
        }

        /// <summary>
        /// Passes the colour code straight through to the signal field.
        /// </summary>
        public short Color
        {
            set
            {
                _signalField.setColor(value);
            }
        }

        static TagField()
        {
            // Sized to the nine TagStateImage values, so every enum value is a valid index.
            _images = new Image[9];

            AddImage("motion.gif", (int)TagStateImage.Motion);
            AddImage("tamper.gif", (int)TagStateImage.Tamper);
            AddImage("panic.gif", (int)TagStateImage.Panic);
            AddImage("lowbattery.gif", (int)TagStateImage.LowBattery);
            AddImage("dooropen.gif", (int)TagStateImage.Door);
            AddImage("sensorlowbattery.gif", (int)TagStateImage.SensorLowBattery);
            AddImage("drycontact_open.gif", (int)TagStateImage.DryContactOpen);
            AddImage("drycontact_closed.gif", (int)TagStateImage.DryContactClosed);
            AddImage("wet.gif", (int)TagStateImage.FluidDetected);
        }

        private static void AddImage(string name, int index)
        {
            // The icons are embedded resources; the manifest name is the fixed namespace prefix
            // plus the file name.
            string imageName = "MobileTrakLite.solrilin.minicooper.ui.img."
                                + name;
            _images[index] =
                new Bitmap(Assembly.GetExecutingAssembly().
                               GetManifestResourceStream(imageName));
        }

        public TagField(int preferredWidth)
        {
            // the default background might not be white
            this.BackColor = SystemColors.Window;

            // One slot per image, all null until setRFTag adds icons.
            _imageControls = new Control[_images.Length];

            _showZone = true;

            _preferredWidth = preferredWidth;

            _enableTag = new CheckBox();
            _nameField = new Label();
            _zoneField = new Label();
            _signalField = new SignalField(10, 6, 3, true);

            _narrowLayout = (_preferredWidth <= 240);

            // The box is checked before its CheckStateChanged handler is attached. Because that
            // handler writes to the Tag, it must not run here while no Tag has been set yet.
            _enableTag.Checked = true;
            _enableTag.CheckStateChanged += new EventHandler(enableTagCheckStateChanged);
            // Return pressed on either the row or the checkbox toggles the checkbox.
            this.KeyDown += new KeyEventHandler(onKeyDown);
            _enableTag.KeyDown += new KeyEventHandler(onKeyDown);
            _enableTag.GotFocus += new EventHandler(_enableTag_GotFocus);
            _enableTag.LostFocus += new EventHandler(_enableTag_LostFocus);

            this.Controls.Add(_enableTag);
            this.Controls.Add(_nameField);
            this.Controls.Add(_zoneField);
            this.Controls.Add(_signalField);

            // Runs before any tag is set, so no icons or reading label exist yet and the text
            // labels get their full widths. setRFTag narrows them later.
            layout(_preferredWidth);

            _onClickEventHandler = new EventHandler(OnClick);
            this.Click += _onClickEventHandler;
            // A click on the row or on the signal field moves focus to the checkbox (see OnClick),
            // which selects the row.
            _signalField.Click += _onClickEventHandler;
        }

        /// <summary>
        /// Places the checkbox, name, zone and signal field for the given width. Text height comes
        /// from measuring "W" in the name font. The row is as tall as the signal field, or, in the
        /// narrow layout, as tall as two text lines if those are taller.
        /// </summary>
        private void layout(int preferredWidth)
        {
            _narrowLayout = (preferredWidth <= 240);

            Graphics g = this.CreateGraphics();
            _textHeight = (int) g.MeasureString("W", _nameField.Font).Height;
            g.Dispose();

            _preferredHeight = _signalField.Height;
            if (_narrowLayout && ((_textHeight*2) > _preferredHeight))
                _preferredHeight = _textHeight*2;

            // Width left for the checkbox, name and zone after reserving room for the signal field
            // at the right end.
            int remWidth = _preferredWidth - _signalField.Width;
            int tempFieldWidth = (_tempField == null ? 0 : _tempField.Width);
            int left = 0;

            // Centers the 16x16 checkbox vertically; in a 32-pixel row it sits at y 8. The
            // 18-pixel step adds a 2-pixel gap after it.
            _enableTag.Location = new Point(left, (_preferredHeight - 16)/2);
            _enableTag.Size = new Size(16, 16);
            _enableTag.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            left += 18;
            remWidth -= 18;

            if (_narrowLayout)
            {
                // Narrow: name and zone are on separate lines, so each may use the whole remaining
                // width.
                _nameWidth = remWidth;
                _maxZoneWidth = remWidth;
            }
            else
            {
                // Wide: the name gets 40% and the zone the rest. With 200 pixels left, the name is
                // 80 wide and the zone 120.
                _nameWidth = remWidth*4/10; // favor zone a little bit
                _maxZoneWidth = remWidth - _nameWidth;
            }

            if (_narrowLayout) // multiple lines, set the top line
                _nameField.Location = new Point(left,
                                                (_preferredHeight -
                                                 (2*_textHeight)) /
                                                2);
            else // one line only
            {
                _nameField.Location = new Point(left,
                                                (_preferredHeight/2) -
                                                (_textHeight/2));
                // In the wide layout the zone starts right after the name's share.
                left += _nameWidth;
            }
            // In the narrow layout the name also gives up 16 pixels per icon plus the reading
            // label's width, leaving room at the right edge. In the wide layout the name keeps its
            // full share.
            _nameField.Size = new Size(_nameWidth - (_narrowLayout
                                                      ? (
                                                          (
                                                              GetImageControlCount
                                                                  () *
                                                              16) +
                                                          tempFieldWidth)
                                                      : 0), _textHeight);
            _nameField.TextAlign = ContentAlignment.TopLeft;

            // The two lines are centered as a block. With a 32-pixel row and 13-pixel text, the
            // name starts at y 3 and the zone at y 16.
            if (_narrowLayout) // second line
                _zoneField.Location = new Point(left,
                                                ((_preferredHeight -
                                                  (2*_textHeight)) /
                                                 2) + _textHeight);
            else // same line as name
                _zoneField.Location = new Point(left,
                                                (_preferredHeight -
                                                 _textHeight) /2);

            // same either way
            _zoneField.Size = new Size(
                _maxZoneWidth - ((GetImageControlCount()*16) + tempFieldWidth),
                _textHeight);
            _zoneField.TextAlign = ContentAlignment.TopLeft;
            // After the zone's share, left is where the signal field begins.
            left += _maxZoneWidth;

            _signalField.Location = new Point(left, 0);
            _signalField.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        }


        /// <summary>
        /// The getter reads the checkbox. The setter writes the value into the Tag, greys out the
        /// labels and signal field, and hides or shows the icons. Setting Checked raises
        /// CheckStateChanged only when the value actually changes, so the round trip through
        /// enableTagCheckStateChanged ends after one pass.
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
                foreach (Control c in _imageControls)
                {
                    if (c != null)
                        c.Visible = value;
                }
            }
        }

        /// <summary>
        /// Setting it re-runs layout between SuspendLayout and ResumeLayout, so all the moves are
        /// applied in one pass. Icon and reading-label positions are only set by setRFTag.
        /// </summary>
        public int PreferredWidth
        {
            get { return _preferredWidth; }
            set
            {
                _preferredWidth = value;
                this.SuspendLayout();
                layout(_preferredWidth);
                this.ResumeLayout(true);
            }
        }

        public int PreferredHeight
        {
            get { return _preferredHeight; }
        }

        /// <summary>
        /// A row counts as selected while its checkbox has focus, since every click and focus on
        /// the row is forwarded there.
        /// </summary>
        public bool Selected
        {
            get { return _enableTag.Focused; }
        }

        public Tag Tag
        {
            get { return _tag; }
        }

        /// <summary>
        /// Refreshes the row from a tag. Work is done only when the tag's NeedUpdate flag is set or
        /// forceUpdate is true, and the flag is cleared first. The tag is stored before the
        /// checkbox is set, because setting the checkbox can fire enableTagCheckStateChanged, which
        /// writes back through _tag.
        /// </summary>
        public void setRFTag(Tag tag, bool forceUpdate)
        {
            // LastBeacon is in milliseconds (Ticks/TicksPerMillisecond), so a tag not heard for
            // over 30 seconds is marked offline once; 0 means never heard and is skipped.
            if (tag.LastBeacon != 0 &&
                (((DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond) - tag.LastBeacon) > 30000) &&
                !tag.Offline) // declare ourselves offline
            {
                tag.setOffline();
            }

            if (tag.NeedUpdate || forceUpdate)
            {
                tag.NeedUpdate = false;
                _tag = tag;
                if (_tag != null)
                {
                    _enableTag.Checked = _tag.Enabled;
                    _nameField.Text = (_showName ? _tag.AssetName : _tag.Id);
                    _signalField.Enabled = _tag.Enabled;
                    _signalField.setStrength(_tag.SSID);
					_signalField.Invalidate();
                    _zoneField.Text = _tag.ZoneName;
                    // maxLen is the width of the label left of the icons when the zone shows.
                    // maxLenPrev is the name's width for when the zone is hidden; in the wide
                    // layout it also takes over the zone's space.
                    int maxLen = 0;
                    int maxLenPrev = 0;
                    if (_narrowLayout)
                    {
                        maxLen = _nameWidth;
                        maxLenPrev = _nameWidth;
                    }
                    else
                    {
                        maxLen = _maxZoneWidth;
                        maxLenPrev = _nameWidth + (_showZone ? 0 : maxLen);
                    }
                    // update the status images
                    if (_tag.Enabled)
                    {
                        if (_tag.HasTemp)
                        {
                            double temp = 0;
                            // make the label if we don't have one
                            if (_tempField == null)
                            {
                                _tempField = new Label();
                                _tempField.Anchor = AnchorStyles.Top |
                                                    AnchorStyles.Right;
                                // Created for temperature, the label is as tall as the signal
                                // field; created for pressure (below), it uses the row height.
                                _tempField.Size = new Size(48, _signalField.Height);
                                _tempField.TextAlign = ContentAlignment.TopRight;
                                this.Controls.Add(_tempField);
                            }
                            // Units 0 shows Celsius to one decimal. Otherwise the value is
                            // converted, so 25 C becomes 25*1.8+32 = 77F.
                            if (_unitsType == 0)
                            {
                                temp = _tag.Temp;
                                temp = Math.Round(temp, 1);
                                _tempField.Text = temp.ToString() + "C";
                            }
                            else
                            {
                                temp = (_tag.Temp*1.8) + 32;
                                temp = Math.Round(temp, 1);
                                _tempField.Text = temp.ToString() + "F";
                            }
                        }
                        else if ((_tempField != null) && !_tag.HasPressure)
                        {
                            // The reading label is dropped only when there is neither temperature
                            // nor pressure. When the tag has pressure, the label is kept for the
                            // pressure text below.
                            _tempField.Text = "";
                            this.Controls.Remove(_tempField);
                            _tempField = null;
                        }
                        if (_tag.HasHum)
                        {
                            double hum = 0;
                            hum = _tag.Humidity;
                            hum = Math.Round(hum, 1);
                            // Humidity is added as a second line only under a temperature text
                            // that is already there, giving for example "21.5C" then "40%".
                            if (_tag.HasTemp && (_tempField != null) &&
                                 (_tempField.Text != ""))
                            {
                                _tempField.Text = _tempField.Text + "\n" +
                                                   hum.ToString() + "%";
                            }
                        }
                        // The pressure text replaces whatever the label holds, so a tag with both
                        // temperature and pressure shows only the pressure.
                        if (_tag.HasPressure)
                        {
                            // make the label if we don't have one
                            if (_tempField == null)
                            {
                                _tempField = new Label();
                                _tempField.Anchor = AnchorStyles.Top |
                                                    AnchorStyles.Right;
                                _tempField.Size = new Size(48,
                                                           _preferredHeight);
                                _tempField.TextAlign = ContentAlignment.TopRight;
                                this.Controls.Add(_tempField);
                            }
                            if (_unitsType == 0)
                            {
                                // Converts to kPa rounded to a whole number; a value of 10 shows
                                // as 69 kPa (10*6.894757 = 68.9).
                                _tempField.Text = Math.Round((_tag.Pressure*6.894757),
                                                             0).ToString() +
                                                   "\nkPa";
                            }
                            else
                            {
                                _tempField.Text = _tag.Pressure.ToString() + "\nPSI";
                            }
                        }
                        else if (!_tag.HasTemp && (_tempField != null))
                        {
                            _tempField.Text = "";
                            this.Controls.Remove(_tempField);
                            _tempField = null;
                        }

                        // Each flag either adds its icon when missing or disposes it when present,
                        // so repeated updates leave at most one icon per state.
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
                            AddImageControl(TagStateImage.Door);
                        else
                            RemoveImageControl(TagStateImage.Door);
                        if (_tag.SensorLowBattery)
                            AddImageControl(TagStateImage.SensorLowBattery);
                        else
                            RemoveImageControl(TagStateImage.SensorLowBattery);
                        if (_tag.Fluid)
                            AddImageControl(TagStateImage.FluidDetected);
                        else
                            RemoveImageControl(TagStateImage.FluidDetected);
                        // Only tags with this treat code show a dry-contact icon, and the open and
                        // closed icons are kept mutually exclusive.
                        if (_tag.TreatCode == "04I")
                        {
                            if (_tag.DryContact)
                            {
                                RemoveImageControl(TagStateImage.
                                                       DryContactClosed);
                                AddImageControl(TagStateImage.DryContactOpen);
                            }
                            else
                            {
                                RemoveImageControl(TagStateImage.
                                                       DryContactOpen);
                                AddImageControl(
                                    TagStateImage.DryContactClosed);
                            }
                        }
                        else
                        {
                            RemoveImageControl(TagStateImage.DryContactClosed);
                            RemoveImageControl(TagStateImage.DryContactOpen);
                        }
                    }
                    else // disabled, remove all images
                    {
                        // A disabled tag loses all its icons and its reading text. The empty
                        // reading label itself stays and still takes up its width.
                        for (int i = 0; i < _imageControls.Length; i++)
                        {
                            if (_imageControls[i] != null)
                            {
                                _imageControls[i].Dispose();
                                _imageControls[i] = null;
                            }
                        }
                        if (_tempField != null)
                            _tempField.Text = "";
                    }

                    int numImageControls = GetImageControlCount();
                    // Counts 48 pixels whenever the reading label exists, even when its text is
                    // empty.
                    int tempFieldWidth = (_tempField == null ? 0 : 48);

                    int left = 0;
                    if (_showZone)
                    {
                        // Example, wide layout, zone 120 wide, two icons and a reading label: 120
                        // - (2*16 + 48) = 40. The zone becomes 40 wide and the icons start 40
                        // pixels after its left edge.
                        maxLen -= ((numImageControls*16) + tempFieldWidth);

                        if (_narrowLayout)
                            _nameField.Size = new Size(maxLen,
                                                       _nameField.Size.
                                                           Height);
                        _zoneField.Size = new Size(maxLen,
                                                   _zoneField.Size.Height);
                        _zoneField.Visible = true;
                        left = _zoneField.Left + maxLen;
                    }
                    else
                    {
                        // With the zone hidden in the wide layout (name 80, zone 120), the name
                        // takes 80 + 120 minus the icon and label widths.
                        maxLenPrev -= ((numImageControls*16) + tempFieldWidth);
                        _zoneField.Visible = false;
                        _nameField.Size = new Size(maxLenPrev,
                                                   _nameField.Size.Height);
                        left = _nameField.Left + maxLenPrev;
                    }

                    // Centers the 16-pixel icons vertically in the row.
                    int top = (PreferredHeight/2) - 8;

                    // Icons are placed left to right in TagStateImage order, skipping empty slots,
                    // 16 pixels apart. The reading label follows them at y 2.
                    foreach (Control c in _imageControls)
                    {
                        if (c != null)
                        {
                            c.Location = new Point(left, top);
                            left += 16;
                        }
                    }
                    if (_tempField != null)
                        _tempField.Location = new Point(left, 2);
                }
            }
        }

        /// <summary>
        /// Number of icons shown now. Each one takes 16 pixels in the width sums of layout and
        /// setRFTag.
        /// </summary>
        private int GetImageControlCount()
        {
            int count = 0;
            foreach (Control c in _imageControls)
            {
                if (c != null)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Creates the icon only if its slot is empty, sizes it to its bitmap, and hooks the shared
        /// click handler so that clicking an icon selects the row. Its position is set later by
        /// setRFTag.
        /// </summary>
        private void AddImageControl(TagStateImage image)
        {
            int iimage = (int) image;
            if (_imageControls[iimage] == null)
            {
                ImageControl ic = new ImageControl();
                ic.Image = _images[iimage];
                ic.Anchor = AnchorStyles.Right;
                ic.Size = ic.Image.Size;
                ic.Click += _onClickEventHandler;
                _imageControls[iimage] = ic;
                this.Controls.Add(ic);
            }
        }

        /// <summary>
        /// Frees the icon for this state, if there is one, and clears its slot so the width sums
        /// stop counting it.
        /// </summary>
        private void RemoveImageControl(TagStateImage image)
        {
            int iimage = (int) image;
            Control ic = _imageControls[iimage];
            if (ic != null)
            {
                // Dispose takes it off the row and ends its window; a control only removed was
                // still painted, without a parent.
                ic.Dispose();
                _imageControls[iimage] = null;
            }
        }

        /// <summary>
        /// Turns a checkbox change, by mouse or by Return, into a call to the Enabled setter, which
        /// updates the Tag and greys out the row.
        /// </summary>
        private void enableTagCheckStateChanged(object sender, EventArgs e)
        {
            Enabled = _enableTag.Checked; // for grey-out effect
        }

        private void onKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // fake the check, so that the event in the form is still valid
                _enableTag.Checked = !_enableTag.Checked;
                e.Handled = true;
            }
        }

        /// <summary>
        /// The checkbox's focus marks the selected row. Gaining it paints the whole row in
        /// highlight colours; losing it (below) restores the window colours.
        /// </summary>
        private void _enableTag_GotFocus(object sender, EventArgs e)
        {
            BackColor = SystemColors.Highlight;
            _nameField.ForeColor = SystemColors.HighlightText;
            _zoneField.ForeColor = SystemColors.HighlightText;
            _signalField.TextColor = SystemColors.HighlightText;
            if (_tempField != null)
                _tempField.ForeColor = SystemColors.HighlightText;
        }

        private void _enableTag_LostFocus(object sender, EventArgs e)
        {
            this.BackColor = SystemColors.Window;
            _nameField.ForeColor = SystemColors.WindowText;
            _zoneField.ForeColor = SystemColors.WindowText;
            _signalField.TextColor = SystemColors.WindowText;
            if (_tempField != null)
                _tempField.ForeColor = SystemColors.WindowText;
        }

        /// <summary>
        /// Hands focus to the checkbox so the highlight handlers run; the base handler is not
        /// called.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            _enableTag.Focus();
        }

        private void OnClick(object sender, EventArgs e)
        {
            _enableTag.Focus();
        }

        /// <summary>
        /// Needs a Tag from setRFTag, and shows its Id whatever ShowName says.
        /// </summary>
        public override string ToString()
        {
            return _tag.Id;
        }
    }
}
