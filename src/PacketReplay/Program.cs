using System;
using System.Windows.Forms;

namespace PacketReplay
{
	static class Program
	{
		/// <summary>
		/// The form reads its own command-line argument (Environment.GetCommandLineArgs).
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Form_PacketReplay());
		}
	}
}
