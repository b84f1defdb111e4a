namespace PacketReplay
{
	partial class Form_PacketReplay
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.OpenFileDialog openFileDialog_PacketOpen;
		private System.ComponentModel.BackgroundWorker backgroundWorker_PacketReplay;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Button button_SendPause;
		private System.Windows.Forms.Label label_SendedPacket;
		private System.Windows.Forms.ProgressBar progressBar_Sending;
		private System.Windows.Forms.Button button_FileOpen;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox_Status;
		private System.Windows.Forms.ComboBox comboBox_Device;
		private System.Windows.Forms.Button button_SendStop;
		private System.Windows.Forms.Button button_SendLoop;
		private System.Windows.Forms.Button button_FastSendStart;
		private System.Windows.Forms.Button button_SendStart;
		private System.Windows.Forms.Button button_Reload;
		private System.ComponentModel.BackgroundWorker backgroundWorker_Load;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_PacketReplay));
			this.openFileDialog_PacketOpen = new System.Windows.Forms.OpenFileDialog();
			this.backgroundWorker_PacketReplay = new System.ComponentModel.BackgroundWorker();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.button_SendPause = new System.Windows.Forms.Button();
			this.label_SendedPacket = new System.Windows.Forms.Label();
			this.progressBar_Sending = new System.Windows.Forms.ProgressBar();
			this.button_FileOpen = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox_Status = new System.Windows.Forms.TextBox();
			this.comboBox_Device = new System.Windows.Forms.ComboBox();
			this.button_SendStop = new System.Windows.Forms.Button();
			this.button_SendLoop = new System.Windows.Forms.Button();
			this.button_FastSendStart = new System.Windows.Forms.Button();
			this.button_SendStart = new System.Windows.Forms.Button();
			this.button_Reload = new System.Windows.Forms.Button();
			this.backgroundWorker_Load = new System.ComponentModel.BackgroundWorker();
			this.SuspendLayout();
			//
			// openFileDialog_PacketOpen
			//
			this.openFileDialog_PacketOpen.Filter = "(*.pcap)|*.pcap";
			this.openFileDialog_PacketOpen.Title = "再送パケットを選択";
			//
			// backgroundWorker_PacketReplay
			//
			this.backgroundWorker_PacketReplay.WorkerReportsProgress = true;
			this.backgroundWorker_PacketReplay.WorkerSupportsCancellation = true;
			this.backgroundWorker_PacketReplay.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_PacketReplay_DoWork);
			this.backgroundWorker_PacketReplay.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_PacketReplay_ProgressChanged);
			this.backgroundWorker_PacketReplay.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_PacketReplay_RunWorkerCompleted);
			//
			// button_SendPause
			//
			this.button_SendPause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_SendPause.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_SendPause.BackgroundImage")));
			this.button_SendPause.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button_SendPause.Location = new System.Drawing.Point(228, 140);
			this.button_SendPause.Name = "button_SendPause";
			this.button_SendPause.Size = new System.Drawing.Size(42, 36);
			this.button_SendPause.TabIndex = 22;
			this.button_SendPause.UseVisualStyleBackColor = true;
			this.button_SendPause.Click += new System.EventHandler(this.button_SendPause_Click);
			//
			// label_SendedPacket
			//
			this.label_SendedPacket.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label_SendedPacket.AutoSize = true;
			this.label_SendedPacket.Location = new System.Drawing.Point(52, 151);
			this.label_SendedPacket.Name = "label_SendedPacket";
			this.label_SendedPacket.Size = new System.Drawing.Size(0, 12);
			this.label_SendedPacket.TabIndex = 21;
			//
			// progressBar_Sending
			//
			this.progressBar_Sending.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar_Sending.Location = new System.Drawing.Point(52, 166);
			this.progressBar_Sending.Name = "progressBar_Sending";
			this.progressBar_Sending.Size = new System.Drawing.Size(108, 10);
			this.progressBar_Sending.TabIndex = 18;
			//
			// button_FileOpen
			//
			this.button_FileOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.button_FileOpen.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_FileOpen.BackgroundImage")));
			this.button_FileOpen.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button_FileOpen.Location = new System.Drawing.Point(5, 140);
			this.button_FileOpen.Name = "button_FileOpen";
			this.button_FileOpen.Size = new System.Drawing.Size(41, 36);
			this.button_FileOpen.TabIndex = 11;
			this.button_FileOpen.UseVisualStyleBackColor = true;
			this.button_FileOpen.Click += new System.EventHandler(this.button_FileOpen_Click);
			//
			// label1
			//
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(5, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(221, 12);
			this.label1.TabIndex = 15;
			this.label1.Text = "使用するデバイスを選択してください。";
			//
			// textBox_Status
			//
			this.textBox_Status.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_Status.Location = new System.Drawing.Point(6, 57);
			this.textBox_Status.Multiline = true;
			this.textBox_Status.Name = "textBox_Status";
			this.textBox_Status.ReadOnly = true;
			this.textBox_Status.Size = new System.Drawing.Size(433, 77);
			this.textBox_Status.TabIndex = 20;
			this.textBox_Status.TabStop = false;
			//
			// comboBox_Device
			//
			this.comboBox_Device.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.comboBox_Device.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_Device.FormattingEnabled = true;
			this.comboBox_Device.Location = new System.Drawing.Point(5, 31);
			this.comboBox_Device.Name = "comboBox_Device";
			this.comboBox_Device.Size = new System.Drawing.Size(386, 20);
			this.comboBox_Device.TabIndex = 19;
			this.comboBox_Device.SelectedIndexChanged += new System.EventHandler(this.comboBox_Device_SelectedIndexChanged);
			//
			// button_SendStop
			//
			this.button_SendStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_SendStop.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_SendStop.BackgroundImage")));
			this.button_SendStop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button_SendStop.Location = new System.Drawing.Point(166, 140);
			this.button_SendStop.Name = "button_SendStop";
			this.button_SendStop.Size = new System.Drawing.Size(56, 36);
			this.button_SendStop.TabIndex = 12;
			this.button_SendStop.UseVisualStyleBackColor = true;
			this.button_SendStop.Click += new System.EventHandler(this.button_SendStop_Click);
			//
			// button_SendLoop
			//
			this.button_SendLoop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_SendLoop.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_SendLoop.BackgroundImage")));
			this.button_SendLoop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button_SendLoop.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.button_SendLoop.Location = new System.Drawing.Point(397, 140);
			this.button_SendLoop.Name = "button_SendLoop";
			this.button_SendLoop.Size = new System.Drawing.Size(42, 36);
			this.button_SendLoop.TabIndex = 16;
			this.button_SendLoop.UseVisualStyleBackColor = true;
			this.button_SendLoop.Click += new System.EventHandler(this.button_SendLoop_Click);
			//
			// button_FastSendStart
			//
			this.button_FastSendStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_FastSendStart.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_FastSendStart.BackgroundImage")));
			this.button_FastSendStart.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button_FastSendStart.Location = new System.Drawing.Point(349, 140);
			this.button_FastSendStart.Name = "button_FastSendStart";
			this.button_FastSendStart.Size = new System.Drawing.Size(42, 36);
			this.button_FastSendStart.TabIndex = 14;
			this.button_FastSendStart.UseVisualStyleBackColor = true;
			this.button_FastSendStart.Click += new System.EventHandler(this.button_FastSendStart_Click);
			//
			// button_SendStart
			//
			this.button_SendStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_SendStart.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button_SendStart.BackgroundImage")));
			this.button_SendStart.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button_SendStart.Location = new System.Drawing.Point(276, 140);
			this.button_SendStart.Name = "button_SendStart";
			this.button_SendStart.Size = new System.Drawing.Size(67, 36);
			this.button_SendStart.TabIndex = 13;
			this.button_SendStart.UseVisualStyleBackColor = true;
			this.button_SendStart.Click += new System.EventHandler(this.button_SendStart_Click);
			//
			// button_Reload
			//
			this.button_Reload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.button_Reload.Location = new System.Drawing.Point(397, 29);
			this.button_Reload.Name = "button_Reload";
			this.button_Reload.Size = new System.Drawing.Size(42, 23);
			this.button_Reload.TabIndex = 23;
			this.button_Reload.Text = "更新";
			this.button_Reload.UseVisualStyleBackColor = true;
			this.button_Reload.Click += new System.EventHandler(this.button_Reload_Click);
			//
			// backgroundWorker_Load
			//
			this.backgroundWorker_Load.WorkerReportsProgress = true;
			this.backgroundWorker_Load.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_Load_DoWork);
			this.backgroundWorker_Load.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_Load_ProgressChanged);
			this.backgroundWorker_Load.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_Load_RunWorkerCompleted);
			//
			// Form_PacketReplay
			//
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(444, 185);
			this.Controls.Add(this.button_Reload);
			this.Controls.Add(this.button_SendPause);
			this.Controls.Add(this.label_SendedPacket);
			this.Controls.Add(this.progressBar_Sending);
			this.Controls.Add(this.button_FileOpen);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBox_Status);
			this.Controls.Add(this.comboBox_Device);
			this.Controls.Add(this.button_SendStop);
			this.Controls.Add(this.button_SendLoop);
			this.Controls.Add(this.button_FastSendStart);
			this.Controls.Add(this.button_SendStart);
			this.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form_PacketReplay";
			this.Text = "PacketReplay";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_PacketReplay_FormClosing);
			this.Load += new System.EventHandler(this.Form_PacketReplay_Load);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Form_PacketReplay_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Form_PacketReplay_DragEnter);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
