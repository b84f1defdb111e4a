using System.Windows.Forms;

namespace PacketReplay
{
	/// <summary>
	/// Progress window that LoadFile shows while a capture is parsed.
	/// </summary>
	public partial class Form_Progress : Form
	{
		public Form_Progress()
		{
			InitializeComponent();
		}

		public void SetMessage(string msg)
		{
			label_Message.Text = msg;
		}

		public void SetProgressMax(int max)
		{
			progressBar_Progress.Maximum = max;
		}

		public void SetProgress(int value)
		{
			progressBar_Progress.Value = value;
		}
	}
}
