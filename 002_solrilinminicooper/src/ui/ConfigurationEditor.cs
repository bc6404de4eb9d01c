/*
 * Keeps a working Configuration, rebuilds the asset list view from it after every change, and
 * returns it through the Configuration property once the form closes. Each menu handler edits the
 * working copy, then calls fillAssetList, so the rows always match its Tags. OK and Cancel only
 * set DialogResult, and the caller decides from that result whether to take the edited
 * configuration.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using solrilin.minicooper.model;

namespace solrilin.minicooper.ui
{
    /// <summary>
    /// Lists the configuration's assets and lets the user add, delete or import them. The edits
    /// are made on a copy, so Cancel leaves the caller's configuration as it was; after OK the
    /// edited copy is read through Configuration.
    /// </summary>
    public class ConfigurationEditor : Form
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem _cancelMenu;
        private System.Windows.Forms.MenuItem _menu;
        private System.Windows.Forms.MenuItem _addMenu;
        private System.Windows.Forms.MenuItem _deleteMenu;
        private System.Windows.Forms.MenuItem _importMenu;
        private System.Windows.Forms.MenuItem _okMenu;
        private System.Windows.Forms.ListView _assetList;
        private System.Windows.Forms.ColumnHeader _idColumn;
        private System.Windows.Forms.ColumnHeader _groupColumn;
        private System.Windows.Forms.ColumnHeader _nameColumn;

        private Configuration _configuration;

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this._cancelMenu = new System.Windows.Forms.MenuItem();
            this._menu = new System.Windows.Forms.MenuItem();
            this._addMenu = new System.Windows.Forms.MenuItem();
            this._deleteMenu = new System.Windows.Forms.MenuItem();
            this._importMenu = new System.Windows.Forms.MenuItem();
            this._okMenu = new System.Windows.Forms.MenuItem();
            this._assetList = new System.Windows.Forms.ListView();
            this._idColumn = new System.Windows.Forms.ColumnHeader();
            this._groupColumn = new System.Windows.Forms.ColumnHeader();
            this._nameColumn = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            this.mainMenu1.MenuItems.Add(this._cancelMenu);
            this.mainMenu1.MenuItems.Add(this._menu);
            this._cancelMenu.Text = "Cancel";
            this._cancelMenu.Click += new System.EventHandler(this.onCancelMenuClick);
            this._menu.MenuItems.Add(this._addMenu);
            this._menu.MenuItems.Add(this._deleteMenu);
            this._menu.MenuItems.Add(this._importMenu);
            this._menu.MenuItems.Add(this._okMenu);
            this._menu.Text = "Menu";
            this._addMenu.Text = "Add Asset";
            this._addMenu.Click += new System.EventHandler(this.onAddMenuClick);
            this._deleteMenu.Text = "Delete Asset";
            this._deleteMenu.Click += new System.EventHandler(this.onDeleteMenuClick);
            this._importMenu.Text = "Import";
            this._importMenu.Click += new System.EventHandler(this.onImportMenuClick);
            this._okMenu.Text = "OK";
            this._okMenu.Click += new System.EventHandler(this.onOkMenuClick);
            this._idColumn.Text = "Tag Id";
            this._idColumn.Width = 70;
            this._groupColumn.Text = "Group";
            this._groupColumn.Width = 60;
            this._nameColumn.Text = "Asset Name";
            this._nameColumn.Width = 100;
            this._assetList.Columns.Add(this._idColumn);
            this._assetList.Columns.Add(this._groupColumn);
            this._assetList.Columns.Add(this._nameColumn);
            this._assetList.Dock = System.Windows.Forms.DockStyle.Fill;
            this._assetList.FullRowSelect = true;
            this._assetList.View = System.Windows.Forms.View.Details;
            this._assetList.Name = "_assetList";
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this._assetList);
            this.Menu = this.mainMenu1;
            this.Name = "ConfigurationEditor";
            this.Text = "Edit Configuration";
            this.ResumeLayout(false);
        }

        public ConfigurationEditor(Configuration configuration)
        {
            InitializeComponent();
            // A new Configuration is built from the caller's parts so that addTag, deleteTag and
            // an import act on this instance and not on the caller's.
            _configuration = new Configuration(configuration.Tags, configuration.Groups, configuration.Zones,
                configuration.Readers, configuration.FileName, configuration.ReaderFamily);
            fillAssetList();
        }

        public Configuration Configuration
        {
            get { return _configuration; }
        }

        private void fillAssetList()
        {
            // Every edit calls this again, so the rows are cleared first; without this each refill
            // would add the tags twice.
            _assetList.Items.Clear();
            foreach (Tag t in _configuration.Tags)
            {
                ListViewItem item = new ListViewItem(new string[] { t.Id, t.Group, t.AssetName });
                // The row keeps the Tag instance itself, because deleteTag removes only that
                // listed instance and leaves an equal but separate Tag in place.
                item.Tag = t;
                _assetList.Items.Add(item);
            }
        }

        private void onAddMenuClick(object sender, System.EventArgs e)
        {
            // The dialog is given the configuration's groups; when there are none, its OK is
            // refused with a message and nothing is added.
            AddTagDialog form = new AddTagDialog(_configuration.Groups);
            if (form.ShowDialog() == DialogResult.OK)
            {
                _configuration.addTag(form.Tag);
                fillAssetList();
            }
            // The dialog is disposed whether or not OK was pressed, since ShowDialog does not
            // dispose the form it shows.
            form.Dispose();
        }

        private void onDeleteMenuClick(object sender, System.EventArgs e)
        {
            // Every selected row is deleted; with nothing selected the list is only rebuilt
            // unchanged.
            foreach (ListViewItem item in _assetList.SelectedItems)
            {
                _configuration.deleteTag((Tag)item.Tag);
            }
            fillAssetList();
        }

        private void onImportMenuClick(object sender, System.EventArgs e)
        {
            ImportConfigForm form = new ImportConfigForm();
            form.ShowDialog();
            // A failed import leaves Configuration null and the edited copy as it was.
            if (form.Configuration != null)
            {
                // The import replaces the working copy whole rather than merging it, so Add and
                // Delete edits made earlier in this editor are dropped.
                _configuration = form.Configuration;
                fillAssetList();
            }
        }

        private void onOkMenuClick(object sender, System.EventArgs e)
        {
            // Setting DialogResult closes the modal form; the caller then reads Configuration.
            DialogResult = DialogResult.OK;
        }

        private void onCancelMenuClick(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
