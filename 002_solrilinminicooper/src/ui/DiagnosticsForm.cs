/*
 * Diagnostics screen that reads a ReaderStatus and shows its two noise-floor values as signal
 * bars, plus its event counts and tag-use percentage as labels. Creating the form switches the
 * StreamEngine into diagnostic mode. The owner calls refreshData whenever new status should
 * appear, and the OK menu item closes the form.
 */
using System.Drawing;
using System.Windows.Forms;
using System;
using solrilin.minicooper.reader;

namespace solrilin.minicooper.ui
{
    public class DiagnosticsForm : Form
    {
        private ReaderStatus _readerStatus;
        private StreamEngine _streamEngine;

        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private Label tagUseLabel;
        private Label label7;
        private Label eventsBLabel;
        private Label label5;
        private Label label4;
        private Label eventsALabel;
        private Label label2;
        private Label label1;
        private SignalField signalField2;
        private SignalField signalField1;
        private MenuItem menuItem1;

        public DiagnosticsForm(ReaderStatus status, StreamEngine engine)
        {
            _readerStatus = status;
            _streamEngine = engine;

            InitializeComponent();

            // Both bars start at strength -1, in colour code 2, before any data is shown.
            signalField1.setStrength(-1);
            signalField2.setStrength(-1);
            signalField1.setColor(2);
            signalField2.setColor(2);

            // Constructing this form is what switches the engine into diagnostic mode.
            _streamEngine.DiagnosticMode = true;
        }

        /// <summary>
        /// Copies the current status into the controls. Each bar is invalidated after its strength
        /// changes so it repaints with the new value.
        /// </summary>
        public void refreshData()
        {
            signalField1.setStrength(_readerStatus.NoiseA);
			signalField1.Invalidate();
            signalField2.setStrength(_readerStatus.NoiseB);
			signalField2.Invalidate();
            eventsALabel.Text = _readerStatus.EventsA.ToString();
            eventsBLabel.Text = _readerStatus.EventsB.ToString();
            tagUseLabel.Text = _readerStatus.TagUse.ToString();
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            Close();
        }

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
            this.mainMenu1 = new MainMenu();
            this.menuItem1 = new MenuItem();
            this.tagUseLabel = new Label();
            this.label7 = new Label();
            this.eventsBLabel = new Label();
            this.label5 = new Label();
            this.label4 = new Label();
            this.eventsALabel = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.signalField2 = new SignalField();
            this.signalField1 = new SignalField();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "OK";
            this.menuItem1.Click += new EventHandler(this.menuItem1_Click);
            // 
            // tagUseLabel
            // 
            this.tagUseLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.tagUseLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            this.tagUseLabel.Location = new Point(177, 140);
            this.tagUseLabel.Name = "tagUseLabel";
            this.tagUseLabel.Size = new Size(41, 13);
            this.tagUseLabel.Text = "label8";
            this.tagUseLabel.TextAlign = ContentAlignment.TopRight;
            // 
            // label7
            // 
            this.label7.Location = new Point(18, 140);
            this.label7.Name = "label7";
            this.label7.Size = new Size(120, 13);
            this.label7.Text = "Tag Use %:";
            // 
            // eventsBLabel
            // 
            this.eventsBLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.eventsBLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            this.eventsBLabel.Location = new Point(177, 118);
            this.eventsBLabel.Name = "eventsBLabel";
            this.eventsBLabel.Size = new Size(41, 13);
            this.eventsBLabel.Text = "label6";
            this.eventsBLabel.TextAlign = ContentAlignment.TopRight;
            // 
            // label5
            // 
            this.label5.Location = new Point(18, 118);
            this.label5.Name = "label5";
            this.label5.Size = new Size(120, 13);
            this.label5.Text = "Events B:";
            // 
            // label4
            // 
            this.label4.Location = new Point(18, 96);
            this.label4.Name = "label4";
            this.label4.Size = new Size(120, 13);
            this.label4.Text = "Events A:";
            // 
            // eventsALabel
            // 
            this.eventsALabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.eventsALabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold);
            this.eventsALabel.Location = new Point(177, 96);
            this.eventsALabel.Name = "eventsALabel";
            this.eventsALabel.Size = new Size(41, 13);
            this.eventsALabel.Text = "label3";
            this.eventsALabel.TextAlign = ContentAlignment.TopRight;
            // 
            // label2
            // 
            this.label2.Location = new Point(19, 52);
            this.label2.Name = "label2";
            this.label2.Size = new Size(119, 13);
            this.label2.Text = "Noise Floor B:";
            // 
            // label1
            // 
            this.label1.Location = new Point(18, 13);
            this.label1.Name = "label1";
            this.label1.Size = new Size(120, 13);
            this.label1.Text = "Noise Floor A:";
            // 
            // signalField2
            // 
            this.signalField2.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.signalField2.Location = new Point(156, 52);
            this.signalField2.Name = "signalField2";
            this.signalField2.Size = new Size(62, 32);
            this.signalField2.TabIndex = 10;
            this.signalField2.TabStop = false;
            this.signalField2.Text = "signalField2";
            // 
            // signalField1
            // 
            this.signalField1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.signalField1.Location = new Point(156, 13);
            this.signalField1.Name = "signalField1";
            this.signalField1.Size = new Size(62, 32);
            this.signalField1.TabIndex = 8;
            this.signalField1.TabStop = false;
            this.signalField1.Text = "signalField1";
            // 
            // DiagnosticsForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(240, 268);
            this.Controls.Add(this.tagUseLabel);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.eventsBLabel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.eventsALabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.signalField2);
            this.Controls.Add(this.signalField1);
            this.Menu = this.mainMenu1;
            this.Name = "DiagnosticsForm";
            this.Text = "MobileTrak Lite";
            this.ResumeLayout(false);
        }
    }
}
