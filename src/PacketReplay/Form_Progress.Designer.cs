namespace PacketReplay
{
	partial class Form_Progress
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label label_Message;
		private System.Windows.Forms.ProgressBar progressBar_Progress;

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
			this.label_Message = new System.Windows.Forms.Label();
			this.progressBar_Progress = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			//
			// label_Message
			//
			this.label_Message.AutoSize = true;
			this.label_Message.Location = new System.Drawing.Point(12, 12);
			this.label_Message.Name = "label_Message";
			this.label_Message.Size = new System.Drawing.Size(0, 12);
			this.label_Message.TabIndex = 0;
			//
			// progressBar_Progress
			//
			this.progressBar_Progress.Location = new System.Drawing.Point(12, 32);
			this.progressBar_Progress.Name = "progressBar_Progress";
			this.progressBar_Progress.Size = new System.Drawing.Size(296, 16);
			this.progressBar_Progress.TabIndex = 1;
			//
			// Form_Progress
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(320, 72);
			this.ControlBox = false;
			this.Controls.Add(this.label_Message);
			this.Controls.Add(this.progressBar_Progress);
			this.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "Form_Progress";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "PacketReplay";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
