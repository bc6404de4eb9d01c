/*
 * Lets the user pick an XML file from the Import menu, loads it through an ImportContainer and
 * reports the outcome in a label that fills the form. Only a load whose key count reaches 4
 * replaces the Configuration property, which the caller can read once the form closes. Close
 * always returns DialogResult.OK, so an OK result alone does not mean anything was imported.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using solrilin.minicooper.model;
using solrilin.minicooper.ui;
using solrilin.minicooper.util;

namespace solrilin.minicooper.ui
{
    public class ImportConfigForm : System.Windows.Forms.Form
    {
        private int _selectedRb;
        /// <summary>
        /// Holds the last successfully imported configuration; apart from the public setter, only
        /// onFileMenuClick assigns it, and it stays null if no import succeeds.
        /// </summary>
        private solrilin.minicooper.model.Configuration _configuration;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem _closeMenu;
        private System.Windows.Forms.MenuItem _saveMenu;
        private System.Windows.Forms.MenuItem _fileMenu;
        private Label _label;
        private EmailImportForm _emailForm;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public solrilin.minicooper.model.Configuration Configuration
		{
			set
			{
                _configuration = value;
			}
			get
			{
				return _configuration;
			}
		}
		
		public ImportConfigForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// These localised texts must come after InitializeComponent, which creates the menu
			// items and gives them English defaults that these lines overwrite.
			this.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.ImportConfigLabel;
            _closeMenu.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.CloseLabel;
            _saveMenu.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.ImportLabel;
			_fileMenu.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.ImportFromFileLabel;

            // The label is built here rather than in InitializeComponent; DockStyle.Fill makes it
            // cover the client area as the form's only status display.
            _label = new Label();
            _label.Dock = DockStyle.Fill;
            this.Controls.Add(_label);

            _label.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.ImportFileMsg;
		}

        private void onCloseMenuClick(object sender, System.EventArgs e)
        {
            // Setting DialogResult on a modal form closes it.
            this.DialogResult = DialogResult.OK;
        }

        private void onSaveMenuClick(object sender, EventArgs e)
        {
        }

		private void onRbCheckedChanged(object sender, System.EventArgs e)
		{
			RadioButton rb = (RadioButton) sender;
			// Turns TabIndex into a zero-based index, so a button with TabIndex 1 gives 0.
			_selectedRb = rb.TabIndex - 1;			
		}

		private void onFileMenuClick(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "XML Format (*.xml)|*.xml";
			if (dlg.ShowDialog() == DialogResult.OK)
			{		
                ImportContainer importContainer = new ImportContainer();
				int keyCount = importContainer.loadFromFile(dlg.FileName);
				// A key count of 0 to 3 counts as failure; the message then shows XmlError when
				// the container set one, and otherwise the no-groups message.
				if (keyCount >= 4)
				{   
                    _label.Text = dlg.FileName + MobileTrakLite.solrilin.minicooper.localisation.Resource1.ImportSuccessMsg + "\n\n";
					this.Configuration = importContainer.Configuration;
                    
				}
				else if (importContainer.XmlError != null)
				{
                    _label.Text = dlg.FileName + MobileTrakLite.solrilin.minicooper.localisation.Resource1.ImportNotSuccessMsg + "\n\n";
					_label.Text += importContainer.XmlError;
				}
				else
				{	
                    _label.Text = dlg.FileName + MobileTrakLite.solrilin.minicooper.localisation.Resource1.ImportNotSuccessMsg + "\n\n";
                    _label.Text += MobileTrakLite.solrilin.minicooper.localisation.Resource1.NoGroupsMessage;
				}
			}
			// Reached whether the file dialog was confirmed or cancelled.
			dlg.Dispose();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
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
            this._saveMenu = new System.Windows.Forms.MenuItem();
            this._fileMenu = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
			// mainMenu1
			// 
            this.mainMenu1.MenuItems.Add(this._closeMenu);
            this.mainMenu1.MenuItems.Add(this._saveMenu);
			// 
			// _closeMenu
            // 
            this._closeMenu.Text = "Close";
            this._closeMenu.Click += new System.EventHandler(this.onCloseMenuClick);
			// 
			// _saveMenu
			// 
            this._saveMenu.MenuItems.Add(this._fileMenu);
            this._saveMenu.Text = "Import";
            this._saveMenu.Click += new System.EventHandler(this.onSaveMenuClick);
			// 
			// _fileMenu
			// 
            this._fileMenu.Text = "Import From File";
            this._fileMenu.Click += new System.EventHandler(this.onFileMenuClick);
			// 
			// ImportConfigForm
			//
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
			this.Menu = this.mainMenu1;
            this.Name = "ImportConfigForm";
            this.Text = "Import Configuration";
            this.ResumeLayout(false);
        }
		#endregion
	}
}
