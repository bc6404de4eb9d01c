/*
 * A Windows CE form that lists up to 25 radio tags as TagField rows in a scrolling panel, fed by a
 * StreamEngine whose tag and status events arrive on threads other than the UI thread. Each tag
 * event is matched by Id plus Group against the configuration's TagHash and merged into a Tag by
 * updateTag. In inventory mode, unseen tags are appended through Invoke into addTag. A background
 * thread wakes every second: it plays any pending beep, alert or vibration, re-sorts _tagList with
 * TagComparer under lock(this), and marshals RefreshLayout onto the UI thread, which pushes each
 * sorted Tag into the row at the same index. Callers must call setUtility before setConfiguration,
 * because setConfiguration writes to the Store, and setEngine before the form loads, because
 * OnLoad uses the engine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MobileTrakLite.solrilin.minicooper.localisation;
using solrilin.minicooper.model;
using solrilin.minicooper.util;
using solrilin.minicooper.reader;
using Microsoft.WindowsCE.Forms;

namespace solrilin.minicooper.ui {
    public class TagListForm : System.Windows.Forms.Form {
        /// <summary>
        /// Caps both the rows addTag will create and the figure shown in the count label; addTag
        /// ignores any tag past this limit.
        /// </summary>
        private static int  MAXTAGLIST = 25;
    	

        /// <summary>
        /// These delegates are used with Invoke so that addTag, RefreshLayout and UpdateStatus run
        /// on the UI thread when called from the engine's event threads or from the timer thread.
        /// </summary>
        private delegate void AddTagHandler(Tag t);
        private delegate void GUIRefreshDelegate(bool forceRefresh, Options options);
    	public delegate void UpdateStatusHandler(ReaderStatus s);
        


        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem _closeMenu;
        private System.Windows.Forms.MenuItem _rightMenu;
        private System.Windows.Forms.MenuItem _detailsMenu;
        private System.Windows.Forms.MenuItem _optionsMenu;
        private System.Windows.Forms.MenuItem _addDescMenu;
        private System.Windows.Forms.MenuItem _assignZoneMenu;
        private System.Windows.Forms.MenuItem _editConfigurationMenu;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.Label _deviceNameLabel;
        private System.Windows.Forms.MenuItem _startReaderMenu;
        private System.Windows.Forms.MenuItem _enableAllMenu;
        private System.Windows.Forms.MenuItem _disableAllMenu;
        private System.Windows.Forms.MenuItem _deleteMenu;
        private System.Windows.Forms.MenuItem _deleteAllMenu;
        private System.Windows.Forms.Panel _statusPanel;
        private BatteryField _batteryField;
        private System.Windows.Forms.Label _assetCountLabel;
        private System.Windows.Forms.Label _readerStatusLabel;
        private TagListPanel _tagListPanel;
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel1;
        private System.Windows.Forms.MenuItem _diagnosticsMenu;
        /// <summary>
        /// List order is display order: entry i is shown by the TagField at
        /// _tagListPanel.Controls[i], and the timer thread re-sorts the list under lock(this).
        /// </summary>
        private List<Tag> _tagList;
        private Configuration _configuration;
        private ReaderStatus  _readerStatus;
        private StreamEngine  _engine;
        private Options       _options;
        /// <summary>
        /// When true, the list starts empty and grows from incoming tag events; when false, it is
        /// filled from the configuration's tags.
        /// </summary>
        private bool          _inventoryMode;
        /// <summary>
        /// These flags are set by updateTag on the event thread and are read and cleared by
        /// timerFunction once per second, so many events within one second give at most one beep.
        /// </summary>
        private bool          _doBeep;
        private bool		  _soundAlert;
        private bool		  _vibrateAlert;
        private Store         _store;
        private Sound         _sound;
        /// <summary>
        /// Non-null only while the details dialog is open; while set, RefreshLayout forwards
        /// updates to it and updateTag suppresses beeps.
        /// </summary>
        private TagDetailsForm _detailsForm;
        private Thread		  _timerThread;
        /// <summary>
        /// Keyed by Id plus Group and filled only in inventory mode; onReaderTagEvent uses it to
        /// tell whether a tag already has a row.
        /// </summary>
        private Hashtable     _tagListHash;
        /// <summary>
        /// Null whenever no diagnostics window exists; the window's Disposed handler sets it back
        /// to null.
        /// </summary>
        private DiagnosticsForm _diagnosticForm;
        

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this._closeMenu = new System.Windows.Forms.MenuItem();
            this._rightMenu = new System.Windows.Forms.MenuItem();
            this._startReaderMenu = new System.Windows.Forms.MenuItem();
            this._diagnosticsMenu = new System.Windows.Forms.MenuItem();
            this._optionsMenu = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this._detailsMenu = new System.Windows.Forms.MenuItem();
            this._addDescMenu = new System.Windows.Forms.MenuItem();
            this._assignZoneMenu = new System.Windows.Forms.MenuItem();
            this._editConfigurationMenu = new System.Windows.Forms.MenuItem();
            this._enableAllMenu = new System.Windows.Forms.MenuItem();
            this._disableAllMenu = new System.Windows.Forms.MenuItem();
            this._deleteMenu = new System.Windows.Forms.MenuItem();
            this._deleteAllMenu = new System.Windows.Forms.MenuItem();
            this._deviceNameLabel = new System.Windows.Forms.Label();
            this._statusPanel = new System.Windows.Forms.Panel();
            this._readerStatusLabel = new System.Windows.Forms.Label();
            this._batteryField = new solrilin.minicooper.ui.BatteryField();
            this._assetCountLabel = new System.Windows.Forms.Label();
            this._tagListPanel = new solrilin.minicooper.ui.TagListPanel();
            this.inputPanel1 = new Microsoft.WindowsCE.Forms.InputPanel();
            this._statusPanel.SuspendLayout();
            this.SuspendLayout();
            this.mainMenu1.MenuItems.Add(this._closeMenu);
            this.mainMenu1.MenuItems.Add(this._rightMenu);
            this._closeMenu.Text = "Close";
            this._closeMenu.Click += new System.EventHandler(this.onCloseMenuClick);
            this._rightMenu.MenuItems.Add(this._startReaderMenu);
            this._rightMenu.MenuItems.Add(this._diagnosticsMenu);
            this._rightMenu.MenuItems.Add(this._optionsMenu);
            this._rightMenu.MenuItems.Add(this.menuItem1);
            this._rightMenu.MenuItems.Add(this._detailsMenu);
            this._rightMenu.MenuItems.Add(this._addDescMenu);
            this._rightMenu.MenuItems.Add(this._assignZoneMenu);
            this._rightMenu.MenuItems.Add(this._editConfigurationMenu);
            this._rightMenu.MenuItems.Add(this._enableAllMenu);
            this._rightMenu.MenuItems.Add(this._disableAllMenu);
            this._rightMenu.MenuItems.Add(this._deleteMenu);
            this._rightMenu.MenuItems.Add(this._deleteAllMenu);
            this._rightMenu.Text = "Menu";
            this._startReaderMenu.Text = "Start Reader";
            this._startReaderMenu.Click += new System.EventHandler(this.onStartReaderMenuClick);
            this._diagnosticsMenu.Text = "Diagnostics";
            this._diagnosticsMenu.Click += new System.EventHandler(this.onDiagnosticsMenuClick);
            this._optionsMenu.Text = "Options";
            this._optionsMenu.Click += new System.EventHandler(this.onOptionsMenuClick);
            this.menuItem1.Text = "-";
            this._detailsMenu.Text = "Details";
            this._detailsMenu.Click += new System.EventHandler(this.onDetailsMenuClick);
            this._addDescMenu.Text = "Add Description";
            this._addDescMenu.Click += new System.EventHandler(this.onAddDescMenuClick);
            this._assignZoneMenu.Text = "Assign Zone";
            this._assignZoneMenu.Click += new System.EventHandler(this.onAssignZoneMenuClick);
            this._editConfigurationMenu.Text = "Edit Configuration";
            this._editConfigurationMenu.Click += new System.EventHandler(this.onEditConfigMenuClick);
            this._enableAllMenu.Text = "Enable All";
            this._enableAllMenu.Click += new System.EventHandler(this.onEnableAllMenuClick);
            this._disableAllMenu.Text = "Disable All";
            this._disableAllMenu.Click += new System.EventHandler(this.onDisableAllMenuClick);
            this._deleteMenu.Text = "Delete";
            this._deleteMenu.Click += new System.EventHandler(this.onDeleteMenuClick);
            this._deleteAllMenu.Text = "Delete All";
            this._deleteAllMenu.Click += new System.EventHandler(this.onDeleteAllMenuClick);
            this._deviceNameLabel.BackColor = System.Drawing.Color.MediumAquamarine;
            this._deviceNameLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this._deviceNameLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this._deviceNameLabel.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this._deviceNameLabel.Location = new System.Drawing.Point(0, 0);
            this._deviceNameLabel.Name = "_deviceNameLabel";
            this._deviceNameLabel.Size = new System.Drawing.Size(176, 20);
            this._deviceNameLabel.Text = "No Associated Device";
            this._statusPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._statusPanel.Controls.Add(this._readerStatusLabel);
            this._statusPanel.Controls.Add(this._batteryField);
            this._statusPanel.Controls.Add(this._assetCountLabel);
            this._statusPanel.Location = new System.Drawing.Point(0, 250);
            this._statusPanel.Name = "_statusPanel";
            this._statusPanel.Size = new System.Drawing.Size(240, 18);
            this._readerStatusLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this._readerStatusLabel.Location = new System.Drawing.Point(61, 0);
            this._readerStatusLabel.Name = "_readerStatusLabel";
            this._readerStatusLabel.Size = new System.Drawing.Size(73, 18);
            this._readerStatusLabel.Text = "Offline";
            this._batteryField.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._batteryField.Location = new System.Drawing.Point(140, 3);
            this._batteryField.Name = "_batteryField";
            this._batteryField.Size = new System.Drawing.Size(100, 12);
            this._batteryField.TabIndex = 1;
            this._batteryField.Text = "batteryField";
            this._assetCountLabel.Location = new System.Drawing.Point(0, 0);
            this._assetCountLabel.Name = "_assetCountLabel";
            this._assetCountLabel.Size = new System.Drawing.Size(55, 18);
            this._assetCountLabel.Text = "0 of 25";
            this._tagListPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._tagListPanel.AutoScroll = true;
            this._tagListPanel.Location = new System.Drawing.Point(0, 0);
            this._tagListPanel.Name = "_tagListPanel";
            this._tagListPanel.Size = new System.Drawing.Size(240, 250);
            this.inputPanel1.EnabledChanged += new System.EventHandler(this.inputPanel1_EnabledChanged);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this._tagListPanel);
            this.Controls.Add(this._statusPanel);
            this.Menu = this.mainMenu1;
            this.Name = "TagListForm";
            this.Text = "MobileTrak Lite";
            this._statusPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

        /// <summary>
        /// Replaces the designer texts with Resource1 strings, creates the empty list and hash,
        /// loads the sound clips, and starts the timer thread at once, before any options, engine
        /// or configuration are set.
        /// </summary>
        public TagListForm() {
			InitializeComponent();

			this.Text = Resource1.AppName;
			_closeMenu.Text = Resource1.OKLabel;
			_rightMenu.Text = Resource1.MenuLabel;
			_startReaderMenu.Text = Resource1.StartReaderLabel;
			_optionsMenu.Text = Resource1.OptionsLabel;
			_detailsMenu.Text = Resource1.DetailsLabel;
			_addDescMenu.Text = Resource1.AddDescLabel;
			_assignZoneMenu.Text = Resource1.AssignZoneLabel;
			_enableAllMenu.Text = Resource1.EnableAllLabel;
			_disableAllMenu.Text = Resource1.DisableAllLabel;
			_deleteMenu.Text = Resource1.DeleteLabel;
			_deleteAllMenu.Text = Resource1.DeleteAllLabel;
			_readerStatusLabel.Text = Resource1.OfflineLabel;
            _tagList = new List<Tag>();
            _tagListHash = new Hashtable();

            // Form events
            this.Closing += new CancelEventHandler(onCloseMenuClick);

            this.BackColor = Color.LightSlateGray;
            // KeyPreview lets the form see key presses before the focused row does.
            this.KeyPreview = true;
            this.KeyDown += new KeyEventHandler(TagListForm_KeyDown);

            this._sound = new Sound();
            this.addSoundResources();

		    this._timerThread = new Thread(new ThreadStart( this.timerFunction));
		    // As a background thread it does not keep the process alive after the form exits.
		    this._timerThread.IsBackground = true;
		    this._timerThread.Start();
        }

        /// <summary>
        /// Menu item 0 is a start/stop toggle, and its current text decides which action runs.
        /// Starting in inventory mode wipes the list and rows through clearTags(true); otherwise
        /// the current list is handed to refreshTags. Starting then applies the range, starts the
        /// stream if it is off, and a positive result from startReadingTags flips the label to
        /// Stop; a result of zero or less shows the not-selected message. The count label is
        /// refreshed in every case, even when there is no engine.
        /// </summary>
        private void onStartReaderMenuClick(object sender, EventArgs e){
            if(_engine != null){
				// The comparison is against the Resource1 label set in the constructor, so the
				// toggle is judged by its displayed text.
				if(_rightMenu.MenuItems[0].Text == Resource1.StartReaderLabel){
					if(this._inventoryMode){
						this.clearTags(true);
					}else{
						_engine.refreshTags(_tagList);
					}
					_engine.setRange(_options.Range);
					if(!_engine.IsStreamOn){
						_engine.startStream();
					}
					if(_engine.startReadingTags() > 0){
						this.setStartReaderMenu(true);
					}else{
						MessageBox.Show(Resource1.DeviceNotSelectedMsg);
					}
				}else{
					_engine.stopReadingTags();
					this.setStartReaderMenu(false);
				}
			}
			this.updateAssetCount();
		}
        /// <summary>
        /// Runs forever with a one-second period. A pending _soundAlert plays the alert clip;
        /// otherwise an Options.Sound value of 1 plays the normal sound and any other value plays
        /// nothing here. Vibration lasts 500 ms and happens when a vibrate alert is pending or
        /// Options.Vibrate is 1.
        /// </summary>
        public void timerFunction(){

            while(true){
                Thread.Sleep(1000);
                if(_doBeep){
                    if(this._soundAlert){
						_sound.alert();
					}else{
						switch(_options.Sound){
							case 1:
								_sound.play();
								break;
						}
					}
					if(this._vibrateAlert || _options.Vibrate == 1){
	                    _sound.vibrate(500);
					}
					this._vibrateAlert = false;
					this._soundAlert = false;
					
                }
                this._doBeep = false;
                // Takes the same lock that addTag, updateTag and deleteTags hold, so the list
                // cannot change during the sort. Any tag whose position changed gets its new
                // SortIndex and NeedUpdate. For example, a tag moving from index 3 to 0 is flagged
                // so that the row it now occupies repaints it.
                lock(this){
                	TagComparer tc = new TagComparer(_options);
                    _tagList.Sort(tc);
					for(int jj=0;jj<_tagList.Count;jj++){
						if(_tagList[jj] != null){
                    		if(_tagList[jj].SortIndex != jj){
                        		_tagList[jj].SortIndex = jj;
                        		_tagList[jj].NeedUpdate = true;
	                    	}
						}
	                }
                }
                // Invoke blocks until RefreshLayout has run on the UI thread, and the null options
                // leave each row's display settings as they are. Once the form is disposed, Invoke
                // throws ObjectDisposedException and the thread aborts itself, which ends the
                // loop.
                try{
                    this.Invoke(new GUIRefreshDelegate(this.RefreshLayout), new object[]{false,null});
                }catch(ObjectDisposedException){
                    Thread.CurrentThread.Abort();
                }
            }
        }
				
	    /// <summary>
	    /// Pairs list entries with panel rows by index: the rows stay in place and setRFTag loads
	    /// each one with the tag now at its index, which is how a re-sort shows on screen. List
	    /// indices past the panel's row count are skipped. When options are passed, each row's
	    /// display settings are copied before the tag is set. The details form gets its tag when
	    /// references match, and any open diagnostics window is refreshed on every call.
	    /// </summary>
	    public void RefreshLayout(bool forceRefresh, Options options) {			
			for(int i=0;i < _tagList.Count; i++){
				if(i < this._tagListPanel.Controls.Count){
					Control c = this._tagListPanel.Controls[i];
					if( c is TagField ){
						TagField tf = (TagField)c;
						tf.SuspendLayout();
						if( options != null ){
							tf.ShowName = options.TagName;
							tf.ShowZone = options.ShowZone;
							tf.Color = options.Color;
							tf.UnitsType = options.Units;
						}
						tf.setRFTag(_tagList[i], forceRefresh);
						tf.ResumeLayout(true);
                    }
				}
				if(this._detailsForm != null && this._detailsForm.Tag == this._tagList[i]){
					this._detailsForm.updateTag(this._tagList[i]);
				}
			}
			if(_diagnosticForm != null){
				_diagnosticForm.refreshData();
			}
		}
		/// <summary>
		/// Read by OnLoad, addTag, clearTags, deleteTags and the tag event handler;
		/// setConfiguration takes its own inventory flag instead.
		/// </summary>
		public bool Inventory {set { this._inventoryMode = value;}}
        public void setUtility(Store store){
        	this._store = store;
        }
        /// <summary>
        /// The engine raises these events from its own threads, so the handlers marshal to the UI
        /// thread before touching controls.
        /// </summary>
        public void setEngine(StreamEngine engine){
        	this._engine = engine;
        	this._engine.ReaderTagEvent += new ReaderTagHandler(onReaderTagEvent);
        	this._engine.ReaderStatusEvent += new ReaderStatusHandler(onReaderStatusEvent);
        }
        /// <summary>
        /// On the first call the options object is adopted as it is, range and status bar are
        /// applied, and changed is set to 255 to force a full refresh. Later calls merge through
        /// _options.update, which returns a bit mask: bit 4 re-applies the range and bit 128
        /// re-applies the status bar, so a mask of 132 does both. Any nonzero mask force-refreshes
        /// every row and serializes the Store if one is set.
        /// </summary>
        public void setOptions(Options options){
        	uint OPT_RANGE_ADJUST = 4;
        	uint OPT_STATUS_BAR = 128;
        	uint changed = 0;
        	if(_options == null){
        		if(this._engine != null){
        			this._engine.setRange(options.Range);
				}
        		this.setStatusBar(options.StatusBar);
        		this._options = options;
        		changed = 255;
        	}else{
        		changed = this._options.update(options);
        		if((changed & OPT_RANGE_ADJUST) > 0 && this._engine != null){
					this._engine.setRange(_options.Range);
        		}
        		if((changed & OPT_STATUS_BAR) > 0){
		    		this.setStatusBar(this._options.StatusBar);
        		}
        	}
    		if(changed > 0){
    			this.RefreshLayout(true,_options);
    			if(this._store != null){
     				this._store.serialize();
    			}
    		}
        }
        

        
        /// <summary>
        /// Marks Escape as handled so that it does nothing; every other key passes through
        /// unchanged.
        /// </summary>
        public void onKeyPress(object sender, KeyPressEventArgs e){
        	char	k = e.KeyChar;
        	switch(k){
        		case (char)Keys.Escape:
        			e.Handled = true;
        			break;
        		default:
        			break;
        	}
        }
		/// <summary>
		/// Enables the status panel and shrinks the list to leave room for it; for example, a
		/// client height of 268 minus the panel's 18 leaves 250. Disabling gives the list the whole
		/// client area, and the panel stays where it is.
		/// </summary>
		public void setStatusBar(bool statusBar){
			if(statusBar){
				this._statusPanel.Enabled = true;
				this._tagListPanel.Size = new Size(this.ClientSize.Width,this.ClientSize.Height - this._statusPanel.Size.Height);
			}else{
				this._statusPanel.Enabled = false;
				this._tagListPanel.Size = this.ClientSize;
			}
			// The list size was just reset, so its 80-pixel soft-keyboard shift is applied again
			// while the input panel is up; the status bar is already raised.
			if(this.inputPanel1.Enabled){
                this._tagListPanel.Height = this._tagListPanel.ClientSize.Height - 80;
			}
		}
        /// <summary>
        /// A null configuration returns without touching the Store or the rows. Otherwise the tags,
        /// groups, zones, file name and reader family are copied into the Store and saved, then the
        /// list, hash and rows are cleared. Outside inventory mode, one row is rebuilt per non-null
        /// configured tag, up to the 25-row cap; in inventory mode the list is left empty for
        /// events to fill.
        /// </summary>
        public void setConfiguration(Configuration configuration, bool inventory){
            _configuration = configuration;
            if(_configuration == null)
                return;
            List<Tag> tagList = new List<Tag>();
            foreach( Tag tag in _configuration.Tags){
                tagList.Add(tag);
			}
		    _store.Tags = tagList;
		    _store.Groups = _configuration.Groups;
		    _store.Zones = _configuration.Zones;
		    _store.FileName = _configuration.FileName;
		    _store.ReaderFamily = _configuration.ReaderFamily;
			_store.serialize();
			
			this._tagList.Clear();
			_tagListHash.Clear();
			this._tagListPanel.Controls.Clear();
            if(!inventory && _configuration.Tags != null){
				this.SuspendLayout();
	            foreach( Tag tag in _configuration.Tags){
					if(tag != null){
						this.addTag(tag);
	            	}
				}
				this.ResumeLayout(true);
			}
        }
        /// <summary>
        /// Tags beyond MAXTAGLIST are dropped without notice. Under lock(this), the method builds a
        /// row as wide as the panel, copies the display options if they are set, appends the tag,
        /// and renumbers every SortIndex to match its list position.
        /// </summary>
        public void addTag(Tag tag){
            if(this._tagList.Count < MAXTAGLIST){
                TagField t = null;
                lock(this){
                    t = new TagField(this._tagListPanel.ClientSize.Width);
					if( _options != null ){
						t.ShowName = _options.TagName;
						t.ShowZone = _options.ShowZone;
						t.Color = _options.Color;
						t.UnitsType = _options.Units;
					}
					t.setRFTag(tag, true);
                    t.Enabled = true;
                    t.ForeColor = Color.FromArgb(0,200,180);
                    // AutoScrollPosition.Y is zero or negative once the panel has scrolled, so the
                    // new row lands below the others in scrolled coordinates. For example, with
                    // Count 3, PreferredHeight 30 and scroll -40, the row is placed at y = 50.
                    t.Location = new Point(0, this._tagListPanel.AutoScrollPosition.Y + (this._tagList.Count*t.PreferredHeight));
                    t.Name = "TagField" + this._tagList.Count;
                    t.Size = new Size(this._tagListPanel.ClientSize.Width,t.PreferredHeight);

	                this._tagList.Add(tag);
					if(this._inventoryMode){
						String key = tag.Id + tag.Group;
						// Hashtable.Add throws on a duplicate key; onReaderTagEvent checks the
						// hash before it reaches this point.
						_tagListHash.Add(key,tag);
						tag.beacon(true);
					}
					for(int i=0;i<_tagList.Count;i++){
						if(_tagList[i] != null){
							_tagList[i].SortIndex = i;
						}
					}
	
	                // One context menu is shared by the row and all of its child controls, so the
	                // menu opens from any part of the row.
	                t.ContextMenu = new ContextMenu();
	                t.ContextMenu.MenuItems.Add(this.setupMenuItem(Resource1.DetailsLabel, new System.EventHandler(this.onDetailsMenuClick)));
	                t.ContextMenu.MenuItems.Add(this.setupMenuItem(Resource1.DeleteLabel, new System.EventHandler(this.onDeleteMenuClick)));
	                t.ContextMenu.MenuItems.Add(this.setupMenuItem("-", null));
	                t.ContextMenu.MenuItems.Add(this.setupMenuItem(Resource1.AddDescLabel, new System.EventHandler(this.onAddDescMenuClick)));
	                t.ContextMenu.MenuItems.Add(this.setupMenuItem(Resource1.AssignZoneLabel, new System.EventHandler(this.onAssignZoneMenuClick)));
	                foreach(Control c in t.Controls){
	                    c.ContextMenu = t.ContextMenu;
					}
					// The row is added right after the tag is appended, which keeps each panel
					// index equal to its list index.
					this._tagListPanel.Controls.Add(t);
                    t.setRFTag(tag, true);
                    this.updateAssetCount();
				}
			}
		}
		/// <summary>
		/// A null handler gives an item with no click action; addTag uses this for the "-"
		/// separator.
		/// </summary>
		public MenuItem setupMenuItem(String label, EventHandler onClick){
			MenuItem mi = new MenuItem();
			if(onClick!=null){
				mi.Click += onClick;
			}
            mi.Text = label;
            return mi;
        }
        
        /// <summary>
        /// Shows, for example, "7 of 25".
        /// </summary>
        public void updateAssetCount(){
        	this._assetCountLabel.Text = "" + this._tagList.Count + " of " + MAXTAGLIST;
        }
        
        /// <summary>
        /// Outside inventory mode, the engine is given the configured list. If the stream is off, a
        /// message is shown and reading is not started. Otherwise a positive result from
        /// startReadingTags turns the toggle into Stop; anything else shows a message.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
			if(!this._inventoryMode){
            	this._engine.refreshTags(this._tagList);
			}
            if(this._engine != null && this._engine.IsStreamOn == false){
                MessageBox.Show("Threads did not start");
            	return;
			}

            if(this._engine.startReadingTags() > 0){
                this._rightMenu.MenuItems[0].Text = "Stop Reader";
            }else{
                MessageBox.Show("Device hasn't been selected");
            }
        }
        
        /// <summary>
        /// Returns the Tag of the first selected row, or null when no row is selected; the Details,
        /// Delete, Add Description and Assign Zone actions all start here.
        /// </summary>
        public Tag getSelectedTag(){
			foreach( Control c in this._tagListPanel.Controls){
				if(c is TagField){
					TagField f = (TagField)c;
		            if(f.Selected){
		                return f.Tag;
		            }
				}
			}
            return null;
        }
        
        /// <summary>
        /// Runs on the engine's thread and needs setConfiguration to have run first, since it reads
        /// _configuration.TagHash. In inventory mode, an unseen key gets a Tag (the configured one,
        /// or a new one built from the event), is merged, and is added as a row on the UI thread; a
        /// seen key reuses the inventory copy. Outside inventory mode, a tag missing from the
        /// configuration gets a new Tag that is merged but never listed, so it does not appear.
        /// </summary>
        public void onReaderTagEvent(TagEvent t){
        	Tag tag = null;
        	String key = t.Id + t.Group;
        	if(_configuration.TagHash.Contains(key)){
        		tag = (Tag)_configuration.TagHash[key];
        	}
            if(this._inventoryMode){
				if(!this._tagListHash.Contains(key)){
					if(tag == null){
						tag = new Tag(t);
					}
					this.updateTag(tag,t);
					this.Invoke(new AddTagHandler(this.addTag),new object[]{tag});
					return;
				}else{
					tag = (Tag)this._tagListHash[key];
				}
            }
            if(tag == null){
                tag = new Tag(t);
            }
            this.updateTag(tag,t);
        }
        
    	/// <summary>
    	/// Hands the status to UpdateStatus through Invoke only when called off the UI thread.
    	/// </summary>
    	public void onReaderStatusEvent(ReaderStatus s){
    		if(this.InvokeRequired){
                this.Invoke(new UpdateStatusHandler(this.UpdateStatus), new object[]{s});
            }
        }
    	/// <summary>
    	/// Stores the status for the diagnostics window. When online, the reader's battery level is
    	/// shown; when offline, the charge shows as -1, any message is shown once and then emptied
    	/// so repeats stay silent, and the toggle is synced with whether the engine is still
    	/// reading.
    	/// </summary>
    	public void UpdateStatus(ReaderStatus s){
    		this._readerStatus = s;
            this._readerStatusLabel.Text = s.Online ? Resource1.OnlineLabel : Resource1.OfflineLabel;
            if(s.Online){
                this._batteryField.Charge = s.BatteryLevel;
            }else{
                this._batteryField.Charge = -1;
                if(s.Message.Length > 0){
                    MessageBox.Show(s.Message);
                    s.Message = "";
                }
                this.setStartReaderMenu(this._engine.IsReadingTags);
                
            }
				
        }
        
        private void setStartReaderMenu(bool startRead){
            if(startRead){
                this._rightMenu.MenuItems[0].Text = Resource1.StopReaderLabel;
                
            }else{
                this._rightMenu.MenuItems[0].Text = Resource1.StartReaderLabel;
            }
        }

        /// <summary>
        /// Merges one event into a tag under lock(this), setting update whenever anything visible
        /// changed and alert when an event flag changed.
        /// </summary>
        private void updateTag(Tag tag, TagEvent tagEvent){
            bool update = false;
			// The treat code is copied first so the code-specific checks below use the event's
			// code.
			tag.TreatCode = tagEvent.TreatCode;
			lock(this){
			  bool alert = false;
			tag.beacon(true);
            // The flags are compared before the setters run. A difference in any flag, in signal
            // strength, or a Clear event forces an update even when no setter reports a change.
            if( tagEvent.Tamper != tag.Tamper || 
                tagEvent.Panic != tag.Panic ||
                tagEvent.Motion != tag.Motion || 
                tagEvent.LowBattery != tag.LowBattery ||
                tagEvent.Door != tag.Door ||
				tagEvent.DryContact != tag.DryContact || 
				tagEvent.SensorLowBattery != tag.SensorLowBattery ||
				tagEvent.Fluid != tag.Fluid || 
				tagEvent.FluidDisconnect != tag.FluidDisconnect
            ) {
                update = true;
            }else{
                if(tag.SSID != tagEvent.SSI || tagEvent.Clear){
                    update = true;
                }
            }
            // A Clear event skips the setters, so it never raises an alert; the tag's events are
            // reset further down.
            if(tagEvent.Clear) {
                update = true;
            }else{
                if(tag.setLowBattery(tagEvent.LowBattery)) {
                    update = true;
                    alert = true;
                }
	            if(tag.setMotion(tagEvent.Motion)) {
	                update = true;
	            	alert = true;
	            }
	            if(tag.setPanic(tagEvent.Panic)) {
	                update = true;
	            	alert = true;
	            }
	            if(tag.setTamper(tagEvent.Tamper)) {
	                update = true;
	            	alert = true;
	        	}
				if(tag.setDoor(tagEvent.Door)){
					update = true;
					alert = true;
				}
				if(tag.setDryContact(tagEvent.DryContact)){
   					update = true;
					alert = true;				
				}
				if(tag.setSensorLowBattery(tagEvent.SensorLowBattery)){
					update = true;
					alert = true;
				}
				if(tag.setFluid(tagEvent.Fluid)){
					update = true;
					alert = true;
				}
				if(tag.setFluidDisconnect(tagEvent.FluidDisconnect)){
					update = true;
					alert = true;
				}
				// The treat code selects which extra sensor readings apply. These readings can set
				// update but never raise an alert.
				if(tag.TreatCode == "04D") { //vibra
					if(tag.setTemperature04D(tagEvent.HighTemp,tagEvent.LowTemp)){
						update = true;
					}
				}else if(tag.TreatCode == "04F") { //Agro
					if(tag.setTemperature04F(tagEvent.HighTemp,tagEvent.LowTemp)){
						update = true;
					}
					if(tag.setHumidity04F(tagEvent.HighHum,tagEvent.LowHum)){
						update = true;
					}
				}else if(tag.TreatCode == "04E") { //agro 16 pressure
					if(tag.setPressure04E(tagEvent.HighPressure,tagEvent.LowPressure)){
						update = true;
					}
				}else if(tag.TreatCode == "04H") { //digital signpost
					if(tag.setSignPost04H(tagEvent.HighSignPost,tagEvent.LowSignPost)){
						update = true;
					}
				}
            }
			// The signpost is checked even for Clear events, so zone placement keeps tracking.
			if(tag.setSignPost(tagEvent.SignPost)) {
                update = true;
			}
			if(update){
				// Only Sound or Vibrate values above 1 raise an alert; a value of 1 is handled by
				// the timer as a plain beep or buzz.
				if(alert){
					if(_options.Sound > 1){
						this._soundAlert = true;
					}
					if(_options.Vibrate > 1){
						this._vibrateAlert = true;
					}
				}
    			if(tagEvent.Clear) {
  					tag.forceResetEvents();
    			}
				tag.SSID = tagEvent.SSI;
				// The zone comes from the heard signpost when it matches a configured zone.
				Zone zone = null;
				if(_configuration.ZoneHash.Contains(tag.SignPost)){
					zone = (Zone)_configuration.ZoneHash[tag.SignPost];
					
				}
				if(zone != null) {
		            tag.ZoneId = zone.Id;
		            tag.ZoneName = zone.Name;
		        }else{
		        	// Without a matching zone, a zone the user assigned is kept only while no
		        	// signpost is heard. For example, signpost "12" with no match sets ZoneName to
		        	// "IR ID: 12" and leaves ZoneId as it was, while an empty signpost on a tag
		        	// with no user zone clears the zone to -1.
		        	if(!tag.UserSetZone || tag.SignPost != "") {
		        	    if(tag.SignPost == "") {
				        	tag.ZoneId = -1;
				        	tag.ZoneName = null;
		                } else if(tag.SignPost != ""){
		                    tag.ZoneName = "IR ID: " + tag.SignPost;
		                }
		            }
		        }
		        tag.NeedUpdate = true;
			}
			// _doBeep is written on every event, changed or not, so hearing an enabled tag leads
			// to a timer beep; an open details dialog keeps the form silent.
			if(this._detailsForm != null){//with detail information, no alerts.
				this._doBeep = false;
			}else{
				this._doBeep = tag.Enabled;
			}
			}
        }

        /// <summary>
        /// Stops reading if the engine is reading, aborts the timer thread, disposes the input
        /// panel, and returns OK. Because the Closing event uses this same handler, closing the
        /// window also takes this path.
        /// </summary>
        private void onCloseMenuClick(object sender, EventArgs e) {
            if(this._engine.IsReadingTags){
                this._engine.stopReadingTags();
            }
			if(this._timerThread != null){
				this._timerThread.Abort();
			}
            inputPanel1.Dispose();

            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Empties the list and hash. When clearScreen is true, the rows are removed too, and
        /// outside inventory mode each configured tag is reset and its row rebuilt.
        /// </summary>
        private void clearTags(bool clearScreen){
            this._tagList.Clear();
            this._tagListHash.Clear();
			if(clearScreen){
				this._tagListPanel.Controls.Clear();
				if(!this._inventoryMode && _configuration.Tags != null){
					this.SuspendLayout();
					foreach( Tag tag in _configuration.Tags){
						tag.reset(true);
						this.addTag(tag);
	            	}
					this.ResumeLayout(true);
				}
			}
        }
        
        /// <summary>
        /// The dialog starts from the current options, and on OK its result goes through
        /// setOptions, which refreshes and saves only when something changed.
        /// </summary>
        private void onOptionsMenuClick(object sender, EventArgs e) {
            OptionsForm form = new OptionsForm();
            form.setOptions(_options);
            if(form.ShowDialog() == DialogResult.OK) {
                this.setOptions(form.getOptions());
            }
            form.Dispose();
        }

        /// <summary>
        /// The dialog is modal, and _detailsForm stays set while it is open so that updates reach
        /// it and beeps are suppressed. The "no item selected" message appears only when the list
        /// has tags.
        /// </summary>
        private void onDetailsMenuClick(object sender, EventArgs e) {
            Tag tag = this.getSelectedTag();
            if(tag != null) {
	            this._detailsForm = new TagDetailsForm(tag, _configuration, this._sound, this._options);
	            this._detailsForm.ShowDialog();
	            this._detailsForm.Dispose();
    	        this._detailsForm = null;
            }else{
            	if(this._tagList != null && this._tagList.Count > 0){
            		MessageBox.Show(Resource1.NoItemSelectedMsg);
            	}
            }
        }

        /// <summary>
        /// The description changes only when the dialog returns OK.
        /// </summary>
        private void onAddDescMenuClick(object sender, EventArgs e) {
            Tag tag = this.getSelectedTag();
            if(tag != null) {
                AddDescriptionDialog form = new AddDescriptionDialog();
                if(form.ShowDialog() == DialogResult.OK) {
                    tag.Description = form.Description;
                }
                form.Dispose();
            }else{
            	if(this._tagList != null && this._tagList.Count > 0){
            		MessageBox.Show(Resource1.NoItemSelectedMsg);
            	}
            }
        }

        /// <summary>
        /// A newly created zone is added to the configuration. The tag is marked UserSetZone, so
        /// updateTag keeps this zone while no signpost is heard. A forced refresh then shows the
        /// new zone name.
        /// </summary>
        private void onAssignZoneMenuClick(object sender, EventArgs e) {
            Tag tag = this.getSelectedTag();
            if(tag != null) {
                AddZoneDialog form = new AddZoneDialog(tag, _configuration.Zones);
                if(form.ShowDialog() == DialogResult.OK) {
                    Zone zone = form.Zone;
                    if(zone != null) {
	                    if(form.NewZone) {
	                        _configuration.addZone(zone);
	                    }
                        tag.UserSetZone = true;
		                tag.ZoneId = zone.Id;
		                tag.ZoneName = zone.Name;
	                    this.RefreshLayout(true,this._options);
	                }
                }
                form.Dispose();
            }else{
            	if(this._tagList != null && this._tagList.Count > 0){
            		MessageBox.Show(Resource1.NoItemSelectedMsg);
            	}
            }
        }

        /// <summary>
        /// On OK, the form reloads through setConfiguration in the current mode, then the engine
        /// gets the new configuration, rebuilds its groups and refreshes its tags from it.
        /// </summary>
        private void onEditConfigMenuClick(object sender, EventArgs e) {
            ConfigurationEditor form = new ConfigurationEditor(_configuration);
            if(form.ShowDialog() == DialogResult.OK) {
                this.setConfiguration(form.Configuration,this._inventoryMode);
                this._engine.setConfiguration(_configuration);
                this._engine.setupGroups();
                this._engine.refreshTags(_configuration.Tags);
            }
        }

		/// <summary>
		/// The cast treats every panel control as a TagField; addTag is the only code shown that
		/// adds controls to the panel.
		/// </summary>
		private void onEnableAllMenuClick(object sender, EventArgs e) {
			foreach( Control c in this._tagListPanel.Controls){
                ((TagField)c).Enabled = true;
            }
        }

        private void onDisableAllMenuClick(object sender, EventArgs e) {
			foreach( Control c in this._tagListPanel.Controls){
                ((TagField)c).Enabled = false;
            }
        }

        private void onDeleteMenuClick(object sender, EventArgs e) {
            this.deleteTags(this.getSelectedTag(), false);
        }

        private void onDeleteAllMenuClick(object sender, EventArgs e) {
            this.deleteTags(null, true);
        }
        
		/// <summary>
		/// Runs under lock(this), the same lock the timer thread holds while sorting. A single
		/// delete finds the tag by reference, reports it to the engine, and removes the list entry,
		/// hash key and panel row at the same index, which relies on list and panel indices
		/// matching. Outside inventory mode the tag is also removed from the configuration. Delete
		/// All reports every tag and then clears everything. A null tag without deleteAll changes
		/// nothing but the count label.
		/// </summary>
		private void deleteTags(Tag tag, bool deleteAll) {
            // The timer thread sorts the list under the same lock.
            lock(this){
                if(tag != null) {
                    for(int i=0;i < this._tagList.Count; i++){
                        if(this._tagList[i] == tag) {
                            this._engine.addDeletedTag(tag);
                            this._tagList.RemoveAt(i);
							String key = tag.Id + tag.Group;
							if( key.Length > 0 && this._tagListHash.Contains(key)){
								this._tagListHash.Remove(key);
							}
                            this._tagListPanel.Controls.RemoveAt(i);
						    // Rows below the removed one move up to close the gap.
						    this.ResetTagFieldPlacement();
                        	break;
		                }
					}
					if(!this._inventoryMode){
						this._configuration.deleteTag(tag);
					}
                }else if(deleteAll) {
                	foreach(Tag t in this._tagList){
                		this._engine.addDeletedTag(t);
                	}
                    this._tagList.Clear();
					this._tagListHash.Clear();
                    this._tagListPanel.Controls.Clear();
					if(!this._inventoryMode){
						this._configuration.clearTags();
					}
                }
            }
            this.updateAssetCount();
        }

        /// <summary>
        /// Places each row at i × PreferredHeight; for example, the third row goes to 2 × 30 = 60
        /// when rows are 30 tall.
        /// </summary>
        private void ResetTagFieldPlacement(){
			for(int i=0;i<this._tagListPanel.Controls.Count;i++){
				Control c = this._tagListPanel.Controls[i];
				if(c is TagField){
					TagField tf = (TagField)c;
					tf.Location = new Point(0,(i*tf.PreferredHeight));
				}
			}
        }

        /// <summary>
        /// Up and Down move focus with wraparound. For example, with 5 rows and none selected, Down
        /// goes to row 0 and Up goes from -2 to row 4; Down from row 4 reaches 5, which wraps to 0.
        /// All other keys are ignored.
        /// </summary>
        private void TagListForm_KeyDown(object sender, KeyEventArgs e) {
            int inc = 0;
            if(e.KeyCode == Keys.Up) {
                inc = -1;
            }else if(e.KeyCode == Keys.Down) {
                inc = 1;
            }
            if(inc != 0){
                int index = -1;
                for(int j=0;j < this._tagListPanel.Controls.Count; j++){
                	TagField tf = (TagField)this._tagListPanel.Controls[j];
                    if(tf.Selected){
                        index = j;
                        break;
                    }
                }
                if(this._tagList.Count > 0){
	                index = index + inc;
	                if(index < 0){
	                    index = this._tagList.Count-1;
	                }else if(index == this._tagList.Count){
	                    index = 0;
	                }
	                ((TagField)this._tagListPanel.Controls[index]).Focus();
	                e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The focused row takes the arrow keys before KeyPreview sees them, so they are handed to
        /// TagListForm_KeyDown here.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            // Only Up and Down set Handled, so every other key still goes through base processing.
            KeyEventArgs e = new KeyEventArgs(keyData);
            TagListForm_KeyDown(this, e);
            return e.Handled || base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// When the soft keyboard opens, the status bar rises by 80 pixels and the list loses 80
        /// pixels of height (250 becomes 170); closing the keyboard reverses both changes.
        /// </summary>
        private void inputPanel1_EnabledChanged(object sender, System.EventArgs e) {
			if (this.inputPanel1.Enabled) {
                this._statusPanel.Location = new Point(this._statusPanel.Location.X, this._statusPanel.Location.Y - 80);
                this._tagListPanel.Height = this._tagListPanel.ClientSize.Height - 80;
			}
			else {
                this._statusPanel.Location = new Point(this._statusPanel.Location.X, this._statusPanel.Location.Y + 80);
                this._tagListPanel.Height = this._tagListPanel.ClientSize.Height + 80;
			}
        }
        /// <summary>
        /// Returns the live list, which the timer thread keeps re-sorting.
        /// </summary>
        public List<Tag> LastTagList { get { return _tagList; } }
        /// <summary>
        /// The names are embedded resource paths built from one prefix. One alert clip is
        /// registered, plus ten clips at slots 0 to 9, with 10ding at slot 0 down to 1ding at slot
        /// 9.
        /// </summary>
        private void addSoundResources() {
        	String nspace = "MobileTrakLite." + "solrilin.minicooper.ui.audio" + ".";
        	String fname = nspace + "Alert.wav";
        	this._sound.addAlertBytes(fname);
        	fname = nspace + "10ding.wav";
        	this._sound.addSoundBytes(fname,0);
        	fname = nspace + "9ding.wav";
        	this._sound.addSoundBytes(fname,1);
        	fname = nspace + "8ding.wav";
        	this._sound.addSoundBytes(fname,2);
        	fname = nspace + "7ding.wav";
        	this._sound.addSoundBytes(fname,3);
        	fname = nspace + "6ding.wav";
        	this._sound.addSoundBytes(fname,4);
        	fname = nspace + "5ding.wav";
        	this._sound.addSoundBytes(fname,5);
        	fname = nspace + "4ding.wav";
        	this._sound.addSoundBytes(fname,6);
        	fname = nspace + "3ding.wav";
        	this._sound.addSoundBytes(fname,7);
        	fname = nspace + "2ding.wav";
        	this._sound.addSoundBytes(fname,8);
        	fname = nspace + "1ding.wav";
        	this._sound.addSoundBytes(fname,9);
        }

        /// <summary>
        /// Only one modeless diagnostics window exists at a time; a second click brings it to the
        /// front. RefreshLayout refreshes it every second.
        /// </summary>
        private void onDiagnosticsMenuClick(object sender, System.EventArgs e)
        {
        	if(this._diagnosticForm == null){//disposed
				this._diagnosticForm = new DiagnosticsForm(this._readerStatus,this._engine);
				this._diagnosticForm.Show();
				this._diagnosticForm.Disposed += new EventHandler(this._diagnosticForm_Disposed);
			}else{
				this._diagnosticForm.BringToFront();
			}
        }

        /// <summary>
        /// Clearing the field lets the next click open a new window, and turning off the engine's
        /// DiagnosticMode ends diagnostics when the window goes away.
        /// </summary>
        private void _diagnosticForm_Disposed(object sender, System.EventArgs e)
        {
            this._diagnosticForm = null;
            this._engine.DiagnosticMode = false;
        }


	}
}
