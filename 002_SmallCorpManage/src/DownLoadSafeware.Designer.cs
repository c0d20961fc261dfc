namespace SmallCorpManage
{
    partial class DownLoadSafeware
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownLoadSafeware));
            this.BarDownload = new System.Windows.Forms.ProgressBar();
            this.lblMessage = new System.Windows.Forms.Label();
            this.lblDownloadMessage = new System.Windows.Forms.Label();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.btnMin = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // BarDownload
            // 
            this.BarDownload.BackColor = System.Drawing.SystemColors.Control;
            this.BarDownload.Location = new System.Drawing.Point(71, 79);
            this.BarDownload.Name = "BarDownload";
            this.BarDownload.Size = new System.Drawing.Size(350, 23);
            this.BarDownload.TabIndex = 0;
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblMessage.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lblMessage.Location = new System.Drawing.Point(180, 54);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(203, 12);
            this.lblMessage.TabIndex = 1;
            this.lblMessage.Text = "正在下载最新版安装程序,请稍等……";
            // 
            // lblDownloadMessage
            // 
            this.lblDownloadMessage.AutoSize = true;
            this.lblDownloadMessage.BackColor = System.Drawing.Color.Transparent;
            this.lblDownloadMessage.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.lblDownloadMessage.Location = new System.Drawing.Point(69, 114);
            this.lblDownloadMessage.Name = "lblDownloadMessage";
            this.lblDownloadMessage.Size = new System.Drawing.Size(173, 12);
            this.lblDownloadMessage.TabIndex = 2;
            this.lblDownloadMessage.Text = "剩余时间:小于1 分钟(2M,共3M)";
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            // 
            // btnMin
            // 
            this.btnMin.BackColor = System.Drawing.Color.White;
            this.btnMin.Location = new System.Drawing.Point(256, 138);
            this.btnMin.Name = "btnMin";
            this.btnMin.Size = new System.Drawing.Size(106, 23);
            this.btnMin.TabIndex = 3;
            this.btnMin.Text = "最小化到任务栏";
            this.btnMin.UseVisualStyleBackColor = false;
            this.btnMin.Click += new System.EventHandler(this.btnMin_Click_1);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.White;
            this.btnCancel.Location = new System.Drawing.Point(385, 138);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // DownLoadSafeware
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::SmallCorpManage.Properties.Resources.Download;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(492, 192);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnMin);
            this.Controls.Add(this.lblDownloadMessage);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.BarDownload);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownLoadSafeware";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "客户端更新";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DownLoadSafeware_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ProgressBar BarDownload;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Label lblDownloadMessage;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Button btnMin;
        private System.Windows.Forms.Button btnCancel;
    }
}
