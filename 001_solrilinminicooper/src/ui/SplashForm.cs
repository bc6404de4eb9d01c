/*
 * Shows a borderless splash form whose size follows an image embedded in the assembly. The
 * constructor builds the controls, loads the image and records its pixel size. The Load handler
 * wired in InitializeComponent then applies that size to both the form and the picture box.
 * Dispose frees the image along with the designer components.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO; 
using System.Reflection;

namespace solrilin.minicooper.ui {
    public class SplashForm : System.Windows.Forms.Form {
    	/// <summary>
    	/// Pixel size of the splash image, set in the constructor and applied on Load; both stay 0
    	/// when the resource is not found.
    	/// </summary>
    	private int width;
		private int height;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.PictureBox _pictureBox;

		public SplashForm()
		{
            InitializeComponent();      
       		getApplicationDirectory();
       		
       		Assembly assembly = Assembly.GetExecutingAssembly();
       		// The manifest resource name must match the embedded path exactly; on a mismatch the
       		// stream is null and no image is assigned.
       		Stream stream = assembly.GetManifestResourceStream( 
       			"MobileTrakLite.solrilin.minicooper.ui.img.mobiletrak_splash_320x240.jpg" );
       		if( stream != null ){
	    		Image image = new Bitmap( stream );
	    		width = image.Width;
	    		height = image.Height;
	    		
	   			this._pictureBox.Image = image;
			}
        }
                
		private void onLoad(object sender, System.EventArgs e) {
			// Chained assignment gives the form and the picture box the same size, so the
			// stretched image fills the whole borderless form.
			this.Width = this._pictureBox.Width = width;
		   	this.Height = this._pictureBox.Height = height;
		   	this._pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
		}

		private string getApplicationDirectory() {
		    return System.IO.Path.GetDirectoryName( Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName );
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                if (components != null) 
                {
                    components.Dispose();
                }
                // The splash image is released with the form.
                if (this._pictureBox.Image != null)
                {
                    // The Bitmap created in the constructor is not added to components, so it is
                    // released here explicitly.
                    this._pictureBox.Image.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this._pictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// _pictureBox
			// 
			this._pictureBox.BackColor = System.Drawing.SystemColors.Window;
			this._pictureBox.Location = new System.Drawing.Point(0, 0);
			this._pictureBox.Name = "_pictureBox";
			this._pictureBox.Size = new System.Drawing.Size(301, 229);
			this._pictureBox.TabIndex = 1;
			this._pictureBox.TabStop = false;
			// 
			// SplashForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(320, 240);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this._pictureBox});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashForm";
			this.Load += new System.EventHandler(this.onLoad);
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
    }
}
