namespace PlutoManager
{
    partial class FrmInitial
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
            this.statusStrip_Info = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel_status = new System.Windows.Forms.ToolStripStatusLabel();
            this.pictureBox_InitImage = new System.Windows.Forms.PictureBox();
            this.statusStrip_Info.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_InitImage)).BeginInit();
            this.SuspendLayout();
            // 
            // statusStrip_Info
            // 
            this.statusStrip_Info.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel_status});
            this.statusStrip_Info.Location = new System.Drawing.Point(0, 390);
            this.statusStrip_Info.Name = "statusStrip_Info";
            this.statusStrip_Info.Size = new System.Drawing.Size(492, 22);
            this.statusStrip_Info.TabIndex = 0;
            // 
            // toolStripStatusLabel_status
            // 
            this.toolStripStatusLabel_status.Name = "toolStripStatusLabel_status";
            this.toolStripStatusLabel_status.Size = new System.Drawing.Size(113, 17);
            this.toolStripStatusLabel_status.Text = "正在加载信息......";
            // 
            // pictureBox_InitImage
            // 
            this.pictureBox_InitImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pictureBox_InitImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox_InitImage.Location = new System.Drawing.Point(0, 0);
            this.pictureBox_InitImage.Name = "pictureBox_InitImage";
            this.pictureBox_InitImage.Size = new System.Drawing.Size(492, 390);
            this.pictureBox_InitImage.TabIndex = 1;
            this.pictureBox_InitImage.TabStop = false;
            // 
            // FrmInitial
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(492, 412);
            this.Controls.Add(this.pictureBox_InitImage);
            this.Controls.Add(this.statusStrip_Info);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmInitial";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FrmInitial";
            this.statusStrip_Info.ResumeLayout(false);
            this.statusStrip_Info.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_InitImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.StatusStrip statusStrip_Info;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel_status;
        private System.Windows.Forms.PictureBox pictureBox_InitImage;
    }
}
