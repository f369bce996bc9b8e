/*
 * Test window for two MiningHelpers calls: one button passes an address to DownloadImage and shows
 * the result in a zooming picture box, and the other passes a site root to HasRobotRules and
 * prints the returned flag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace WebMinerDemo
{
    public class TestHelperForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        private TextBox txtImageAdress;
        private Button btnDownloadImage;
        private PictureBox picImage;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private TextBox txtSiteRoot;
        private Label label1;
        private Label lblHasRobot;
        private Button btnCheck;

        public TestHelperForm()
        {
            InitializeComponent();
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
            this.txtImageAdress = new TextBox();
            this.btnDownloadImage = new Button();
            this.picImage = new PictureBox();
            this.groupBox1 = new GroupBox();
            this.groupBox2 = new GroupBox();
            this.txtSiteRoot = new TextBox();
            this.label1 = new Label();
            this.lblHasRobot = new Label();
            this.btnCheck = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtImageAdress
            // 
            this.txtImageAdress.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                | AnchorStyles.Right)));
            this.txtImageAdress.Location = new Point(6, 19);
            this.txtImageAdress.Name = "txtImageAdress";
            this.txtImageAdress.Size = new Size(433, 20);
            this.txtImageAdress.TabIndex = 0;
            // 
            // btnDownloadImage
            // 
            this.btnDownloadImage.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnDownloadImage.Location = new Point(445, 17);
            this.btnDownloadImage.Name = "btnDownloadImage";
            this.btnDownloadImage.Size = new Size(88, 23);
            this.btnDownloadImage.TabIndex = 1;
            this.btnDownloadImage.Text = "Download";
            this.btnDownloadImage.UseVisualStyleBackColor = true;
            this.btnDownloadImage.Click += new EventHandler(this.btnDownloadImage_Click);
            // 
            // picImage
            // 
            this.picImage.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                | AnchorStyles.Left)
                | AnchorStyles.Right)));
            this.picImage.BackColor = SystemColors.ControlDark;
            this.picImage.Location = new Point(6, 45);
            this.picImage.Name = "picImage";
            this.picImage.Size = new Size(527, 231);
            this.picImage.SizeMode = PictureBoxSizeMode.Zoom;
            this.picImage.TabIndex = 2;
            this.picImage.TabStop = false;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnDownloadImage);
            this.groupBox1.Controls.Add(this.picImage);
            this.groupBox1.Controls.Add(this.txtImageAdress);
            this.groupBox1.Location = new Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(539, 282);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Image Download";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnCheck);
            this.groupBox2.Controls.Add(this.lblHasRobot);
            this.groupBox2.Controls.Add(this.txtSiteRoot);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Location = new Point(12, 300);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(539, 72);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Robot.txt Checker";
            // 
            // txtSiteRoot
            // 
            this.txtSiteRoot.Location = new Point(267, 13);
            this.txtSiteRoot.Name = "txtSiteRoot";
            this.txtSiteRoot.Size = new Size(266, 20);
            this.txtSiteRoot.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(6, 16);
            this.label1.Name = "label1";
            this.label1.Size = new Size(255, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Enter the root of the website (usually the homepage):\r\n";
            // 
            // lblHasRobot
            // 
            this.lblHasRobot.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                | AnchorStyles.Right)));
            this.lblHasRobot.BorderStyle = BorderStyle.FixedSingle;
            this.lblHasRobot.Location = new Point(90, 38);
            this.lblHasRobot.Name = "lblHasRobot";
            this.lblHasRobot.Size = new Size(443, 23);
            this.lblHasRobot.TabIndex = 2;
            this.lblHasRobot.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // btnCheck
            // 
            this.btnCheck.Location = new Point(6, 38);
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.Size = new Size(75, 23);
            this.btnCheck.TabIndex = 3;
            this.btnCheck.Text = "Check";
            this.btnCheck.UseVisualStyleBackColor = true;
            this.btnCheck.Click += new EventHandler(this.btnCheck_Click);
            // 
            // TestHelperForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(682, 518);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "TestHelperForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Helper Testing";
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        private void btnDownloadImage_Click(object sender, EventArgs e)
        {
            // The old image is disposed only after the new one is assigned, so the picture box
            // never holds a disposed image; if the download call throws, the old image stays in
            // place.
            Image oldImage = picImage.Image;
            picImage.Image = MiningHelpers.DownloadImage(txtImageAdress.Text);
            if (oldImage != null)
                oldImage.Dispose();
        }

        private void btnCheck_Click(object sender, EventArgs e)
        {
            bool has = MiningHelpers.HasRobotRules(txtSiteRoot.Text);
            lblHasRobot.Text = "Has robot rules = " + has.ToString();
        }
    }
}
