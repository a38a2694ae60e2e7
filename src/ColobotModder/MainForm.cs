/*
 * Main window that creates one Colobot tap and shares it with the research/build panel and the
 * speed slider. It shows the connection state in the status bar, driven by the tap's started and
 * exited events.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ProcessTap;

namespace ColobotModder
{
    public class MainForm : System.Windows.Forms.Form
    {
        private ColobotTappingBase mColobotTap;

		private System.Windows.Forms.StatusBar mStatusBar;
		private System.Windows.Forms.StatusBarPanel mStatusBarPanel;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private ResearchAndBuildState mResearchAndBuildState;
        private System.Windows.Forms.Label label1;
        private GameSpeedMultiplierSlider mGameSpeedMultiplierSlider;
        private System.ComponentModel.IContainer components = null;

        public MainForm()
        {
			InitializeComponent();

            mColobotTap = new ColobotTap();

            // Both child controls subscribe to this same tap instance, so they see the same
            // process and the same sync calls.
            mResearchAndBuildState.ColobotTap = mColobotTap;
            mGameSpeedMultiplierSlider.ColobotTap = mColobotTap;

			mColobotTap.ProcessStarted += new ProcessTappingBase.ProcessStartedHandler(mColobotTap_ProcessStarted);
			mColobotTap.ProcessExited += new ProcessTappingBase.ProcessExitedHandler(mColobotTap_ProcessExited);

			// If the game was found during construction, the started event has already passed, so
			// the status text is set directly.
			if (mColobotTap.HasProcessStarted)
			{
				mColobotTap_ProcessStarted(null);
			}
        }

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
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
            this.mStatusBar = new System.Windows.Forms.StatusBar();
            this.mStatusBarPanel = new System.Windows.Forms.StatusBarPanel();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.mResearchAndBuildState = new ResearchAndBuildState();
            this.label1 = new System.Windows.Forms.Label();
            this.mGameSpeedMultiplierSlider = new ColobotModder.GameSpeedMultiplierSlider();
            ((System.ComponentModel.ISupportInitialize)(this.mStatusBarPanel)).BeginInit();
            this.SuspendLayout();
            // 
            // mStatusBar
            // 
            this.mStatusBar.Location = new System.Drawing.Point(0, 227);
            this.mStatusBar.Name = "mStatusBar";
            this.mStatusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.mStatusBarPanel});
            this.mStatusBar.ShowPanels = true;
            this.mStatusBar.Size = new System.Drawing.Size(496, 22);
            this.mStatusBar.TabIndex = 0;
            // 
            // mStatusBarPanel
            // 
            this.mStatusBarPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            this.mStatusBarPanel.Text = "Not Connected to Colobot.";
            this.mStatusBarPanel.Width = 480;
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2});
            this.menuItem1.Text = "File";
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 0;
            this.menuItem2.Text = "E&xit";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // mResearchAndBuildState
            // 
            this.mResearchAndBuildState.Enabled = false;
            this.mResearchAndBuildState.Location = new System.Drawing.Point(8, 0);
            this.mResearchAndBuildState.Name = "mResearchAndBuildState";
            this.mResearchAndBuildState.Size = new System.Drawing.Size(480, 224);
            this.mResearchAndBuildState.TabIndex = 31;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 264);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(128, 23);
            this.label1.TabIndex = 6;
            this.label1.Text = "Game Speed Multiplier:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label1.Visible = false;
            // 
            // mGameSpeedMultiplierSlider
            // 
            this.mGameSpeedMultiplierSlider.Enabled = false;
            this.mGameSpeedMultiplierSlider.Location = new System.Drawing.Point(120, 272);
            this.mGameSpeedMultiplierSlider.Name = "mGameSpeedMultiplierSlider";
            this.mGameSpeedMultiplierSlider.Size = new System.Drawing.Size(368, 16);
            this.mGameSpeedMultiplierSlider.TabIndex = 32;
            this.mGameSpeedMultiplierSlider.Visible = false;
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(496, 249);
            this.Controls.Add(this.mGameSpeedMultiplierSlider);
            this.Controls.Add(this.mResearchAndBuildState);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.mStatusBar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.Name = "MainForm";
            this.Text = "Colobot Modder";
            ((System.ComponentModel.ISupportInitialize)(this.mStatusBarPanel)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion

		[STAThread]
		static void Main()
		{
			// Closing this form ends Application.Run and with it the program.
			Application.Run(new MainForm());
		}

		protected void mColobotTap_ProcessExited(object sender)
		{
			mStatusBar.Panels[0].Text = "Not Connected to Colobot.";
		}

		protected void mColobotTap_ProcessStarted(object sender)
		{
			mStatusBar.Panels[0].Text = "Connected to Colobot.";
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
            Close();
		}
	}
}
