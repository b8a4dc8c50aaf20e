namespace updater
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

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
            this.btnGetUpdate = new System.Windows.Forms.Button();
            this.pbUpdate = new System.Windows.Forms.ProgressBar();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnCheckForUpdate = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnGetUpdate
            // 
            this.btnGetUpdate.Enabled = false;
            this.btnGetUpdate.Location = new System.Drawing.Point(104, 14);
            this.btnGetUpdate.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.btnGetUpdate.Name = "btnGetUpdate";
            this.btnGetUpdate.Size = new System.Drawing.Size(113, 29);
            this.btnGetUpdate.TabIndex = 0;
            this.btnGetUpdate.Text = "دریافت نسخه جدید";
            this.btnGetUpdate.UseVisualStyleBackColor = true;
            this.btnGetUpdate.Click += new System.EventHandler(this.btnGetUpdate_Click);
            // 
            // pbUpdate
            // 
            this.pbUpdate.Location = new System.Drawing.Point(12, 429);
            this.pbUpdate.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.pbUpdate.Maximum = 110;
            this.pbUpdate.Name = "pbUpdate";
            this.pbUpdate.Size = new System.Drawing.Size(285, 10);
            this.pbUpdate.Step = 1;
            this.pbUpdate.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.pbUpdate.TabIndex = 1;
            this.pbUpdate.Visible = false;
            // 
            // txtLog
            // 
            this.txtLog.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtLog.Location = new System.Drawing.Point(12, 52);
            this.txtLog.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.txtLog.Size = new System.Drawing.Size(285, 377);
            this.txtLog.TabIndex = 2;
            this.txtLog.TabStop = false;
            this.txtLog.Text = "متن موقت\r\n02F7009F586719E2061FDC88C2870DE1334B0C24";
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(223, 14);
            this.btnExit.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(74, 29);
            this.btnExit.TabIndex = 3;
            this.btnExit.Text = "خروج";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnCheckForUpdate
            // 
            this.btnCheckForUpdate.Location = new System.Drawing.Point(18, 14);
            this.btnCheckForUpdate.Name = "btnCheckForUpdate";
            this.btnCheckForUpdate.Size = new System.Drawing.Size(80, 29);
            this.btnCheckForUpdate.TabIndex = 4;
            this.btnCheckForUpdate.Text = "بررسی";
            this.btnCheckForUpdate.UseVisualStyleBackColor = true;
            this.btnCheckForUpdate.Click += new System.EventHandler(this.btnCheckForUpdate_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 22F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(308, 443);
            this.ControlBox = false;
            this.Controls.Add(this.btnCheckForUpdate);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.pbUpdate);
            this.Controls.Add(this.btnGetUpdate);
            this.Font = new System.Drawing.Font("IRMitra", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(178)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.Name = "Form1";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.RightToLeftLayout = true;
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "بروزرسانی نرم‌افزار آموزش";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btnGetUpdate;
        private System.Windows.Forms.ProgressBar pbUpdate;
        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnCheckForUpdate;
    }
}
