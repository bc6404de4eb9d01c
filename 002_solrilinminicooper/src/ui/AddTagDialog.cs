/*
 * Collects an asset name, a tag id, a group and a description, and builds a Tag from them. The
 * combo lists the Id of each group passed in. OK validates the input, makes the id 8 characters
 * long, and exposes the new Tag through the Tag property. Tag stays null unless OK succeeded.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using solrilin.minicooper.util;

namespace solrilin.minicooper.ui
{
    public class AddTagDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem _cancelMenu;
        private System.Windows.Forms.MenuItem _okMenu;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _descTextBox;
        private System.Windows.Forms.ComboBox _groupComboBox;
        private System.Windows.Forms.Label _groupLabel;
        private System.Windows.Forms.TextBox _tagIdTextBox;
        private System.Windows.Forms.Label _tagIdLabel;
        private System.Windows.Forms.TextBox _assetNameTextBox;
        private System.Windows.Forms.Label _assetNameLabel;

        /// <summary>
        /// Stays null until a successful OK, so a cancelled dialog returns null from Tag.
        /// </summary>
        private model.Tag _tag;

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
            this._cancelMenu = new System.Windows.Forms.MenuItem();
            this._okMenu = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this._descTextBox = new System.Windows.Forms.TextBox();
            this._groupComboBox = new System.Windows.Forms.ComboBox();
            this._groupLabel = new System.Windows.Forms.Label();
            this._tagIdTextBox = new System.Windows.Forms.TextBox();
            this._tagIdLabel = new System.Windows.Forms.Label();
            this._assetNameTextBox = new System.Windows.Forms.TextBox();
            this._assetNameLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this._cancelMenu);
            this.mainMenu1.MenuItems.Add(this._okMenu);
            // 
            // _cancelMenu
            // 
            this._cancelMenu.Text = "Cancel";
            this._cancelMenu.Click += new System.EventHandler(this.onCancelMenuClick);
            // 
            // _okMenu
            // 
            this._okMenu.Text = "OK";
            this._okMenu.Click += new System.EventHandler(this.onOkMenuClick);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 36);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 13);
            this.label1.Text = "Description:";
            // 
            // _descTextBox
            // 
            this._descTextBox.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this._descTextBox.Location = new System.Drawing.Point(121, 32);
            this._descTextBox.Name = "_descTextBox";
            this._descTextBox.Size = new System.Drawing.Size(116, 21);
            this._descTextBox.TabIndex = 10;
            // 
            // _groupComboBox
            // 
            this._groupComboBox.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this._groupComboBox.Location = new System.Drawing.Point(121, 87);
            this._groupComboBox.Name = "_groupComboBox";
            this._groupComboBox.Size = new System.Drawing.Size(116, 22);
            this._groupComboBox.TabIndex = 12;
            // 
            // _groupLabel
            // 
            this._groupLabel.Location = new System.Drawing.Point(0, 89);
            this._groupLabel.Name = "_groupLabel";
            this._groupLabel.Size = new System.Drawing.Size(100, 20);
            this._groupLabel.Text = "Group Code:";
            // 
            // _tagIdTextBox
            // 
            this._tagIdTextBox.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this._tagIdTextBox.Location = new System.Drawing.Point(121, 60);
            this._tagIdTextBox.Name = "_tagIdTextBox";
            this._tagIdTextBox.Size = new System.Drawing.Size(116, 21);
            this._tagIdTextBox.TabIndex = 11;
            // 
            // _tagIdLabel
            // 
            this._tagIdLabel.Location = new System.Drawing.Point(0, 61);
            this._tagIdLabel.Name = "_tagIdLabel";
            this._tagIdLabel.Size = new System.Drawing.Size(100, 20);
            this._tagIdLabel.Text = "Tag Id:";
            // 
            // _assetNameTextBox
            // 
            this._assetNameTextBox.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this._assetNameTextBox.Location = new System.Drawing.Point(121, 6);
            this._assetNameTextBox.Name = "_assetNameTextBox";
            this._assetNameTextBox.Size = new System.Drawing.Size(116, 21);
            this._assetNameTextBox.TabIndex = 9;
            // 
            // _assetNameLabel
            // 
            this._assetNameLabel.Location = new System.Drawing.Point(0, 9);
            this._assetNameLabel.Name = "_assetNameLabel";
            this._assetNameLabel.Size = new System.Drawing.Size(100, 20);
            this._assetNameLabel.Text = "Asset Name:";
            // 
            // AddTagDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._descTextBox);
            this.Controls.Add(this._groupComboBox);
            this.Controls.Add(this._groupLabel);
            this.Controls.Add(this._tagIdTextBox);
            this.Controls.Add(this._tagIdLabel);
            this.Controls.Add(this._assetNameTextBox);
            this.Controls.Add(this._assetNameLabel);
            this.Menu = this.mainMenu1;
            this.Name = "AddTagDialog";
            this.Text = "Add Asset";
            this.ResumeLayout(false);
        }

        public AddTagDialog(List<model.Group> groups)
        {
            InitializeComponent();

            // set some language
            this.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.AddAssetLabel;
            _assetNameLabel.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.AssetNameLabel + ":";
            _tagIdLabel.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.TagIdLabel + ":";
            _groupLabel.Text = MobileTrakLite.solrilin.minicooper.localisation.Resource1.GroupIdsLabel + ":";
            // A null group list shows a message and closes the dialog as soon as it is shown, so
            // the caller's ShowDialog returns Cancel. Otherwise each group's Id becomes one combo
            // entry, in list order.
            if (groups != null)
            {
                foreach (model.Group g in groups)
                    _groupComboBox.Items.Add(g.Id);
            }

            else
            {
                MessageBox.Show(MobileTrakLite.solrilin.minicooper.localisation.Resource1.NoTagGroupInfoMsg);
                Load += delegate { Close(); };
            }
            
        }

        public model.Tag Tag
        {
            get { return _tag; }
        }

        private void onOkMenuClick(object sender, System.EventArgs e)
        {
            // Both a tag id and a selected group are required. Otherwise a message is shown and
            // the dialog stays open, because DialogResult is not set.
            if (_tagIdTextBox.Text.Length > 0
                && _groupComboBox.SelectedIndex >= 0)
            {
                string tagId = "";

                // pad the uid
                if (_tagIdTextBox.Text.Length < 8)
                {
                    int n = 8 - _tagIdTextBox.Text.Length;
                    for (int i = 0; i < n; i++)
                        tagId += '0';
                    tagId += _tagIdTextBox.Text;
                }
                else if (_tagIdTextBox.Text.Length >= 8)
                    tagId = _tagIdTextBox.Text.Substring(_tagIdTextBox.Text.Length - 8);

                // The cast relies on each combo item, a group Id added in the constructor, being a
                // string.
                _tag = new model.Tag(tagId, (string)_groupComboBox.Items[_groupComboBox.SelectedIndex]);
                if (_tag != null)
                {
                    _tag.AssetName = _assetNameTextBox.Text;
                    _tag.Description = _descTextBox.Text;
                }

                DialogResult = DialogResult.OK;
            }
            else
                MessageBox.Show("A Tag ID and Group Code are required.", "Add Tag Error");
        }

        private void onCancelMenuClick(object sender, System.EventArgs e)
        {
            // Closes the modal dialog without building a Tag.
            DialogResult = DialogResult.Cancel;
        }
    }
}
