using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ClassLog;
using ClassPacket;
using ClassXml;
using Xunit;

namespace PacketReplay.Tests
{
	public class StartTests
	{
		[Fact]
		public void Start_fills_the_device_list_writes_log_and_config_and_asks_for_a_capture()
		{
			using (var h = new FormHarness())
			{
				var combo = h.Get<ComboBox>("comboBox_Device");
				Assert.Contains("lo", combo.Items.Cast<string>());
				Assert.Equal(0, combo.SelectedIndex);
				Assert.StartsWith("Pcap形式のファイルを開いてください。", h.Status);
				Assert.True(h.Get<Button>("button_FileOpen").Enabled);
				Assert.True(h.Get<Button>("button_Reload").Enabled);
				Assert.False(h.Get<Button>("button_SendStart").Enabled);
				Assert.False(h.Get<Button>("button_SendStop").Enabled);
				Assert.Equal("送信中の状態を停止させます。", h.Get<ToolTip>("toolTip").GetToolTip(h.Get<Button>("button_SendStop")));
				Assert.True(File.Exists("config.xml"));
				// The log is written on its own thread, so the test waits for the line to appear.
				FormHarness.Pump(() => File.Exists("csLOG/app.log") && File.ReadAllText("csLOG/app.log").Contains("設定を読み込みます。"));
			}
		}

		[Fact]
		public void Log_init_rotates_app_log_keeps_ten_logs_and_the_writer_keeps_every_line()
		{
			Environment.CurrentDirectory = FormHarness.NewDir();
			Directory.CreateDirectory("csLOG");
			// Creates app.log.0 to app.log.10, each one day older than the one before.
			for (int i = 0; i < 11; i++)
			{
				File.WriteAllText("csLOG/app.log." + i, "");
				File.SetLastWriteTime("csLOG/app.log." + i, DateTime.Now.AddDays(-1 - i));
			}
			File.WriteAllText("csLOG/app.log", "last run");
			csLOG.init();
			// "app.log.*" takes in app.log too, so ten rotated logs are left in all.
			Assert.Equal(10, Directory.GetFiles("csLOG", "app.log.*").Length);
			Assert.False(File.Exists("csLOG/app.log.9"));
			// The previous run's app.log is kept under a rotated name.
			Assert.Contains(Directory.GetFiles("csLOG", "app.log.*"), f => File.ReadAllText(f) == "last run");

			// Lines written from several threads at once each reach the file.
			Task.WaitAll(Enumerable.Range(0, 4).Select(t => Task.Run(() => { for (int i = 0; i < 2500; i++) csLOG.write("line " + t + "-" + i); })).ToArray());
			// list_log is empty once every queued line has been taken by the writer.
			FormHarness.Pump(() => csLOG.list_log.Count == 0);
			Assert.Equal(10000, File.ReadAllLines("csLOG/app.log").Where(l => l.Contains("] : line ")).Distinct().Count());

			// While app.log cannot be written, the writer waits between tries instead of spinning.
			File.Delete("csLOG/app.log");
			// A directory named app.log makes every write to the file fail.
			Directory.CreateDirectory("csLOG/app.log");
			csLOG.write("kept");
			var cpu = Process.GetCurrentProcess().TotalProcessorTime;
			Thread.Sleep(1000);
			// Less than 500 ms of CPU time in 1 s of waiting.
			Assert.True(Process.GetCurrentProcess().TotalProcessorTime - cpu < TimeSpan.FromMilliseconds(500));
			Directory.Delete("csLOG/app.log");
			// A line queued while writing failed is still written once the file can be created.
			FormHarness.Pump(() => File.Exists("csLOG/app.log") && File.ReadAllText("csLOG/app.log").Contains("] : kept"));
		}

		[Fact]
		public void Command_line_capture_is_opened_at_start()
		{
			var capture = FormHarness.WritePcap(1, 1.25);
			var dir = FormHarness.NewDir();
			var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PacketReplay.exe");
			// Runs in its own process and working directory, so its config.xml and csLOG stay
			// apart from the test's.
			using (var app = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + capture + "\"") { WorkingDirectory = dir, UseShellExecute = false }))
			{
				try
				{
					var log = Path.Combine(dir, "csLOG", "app.log");
					// Startup of a new process gets 30 s. The sort line shows that the load has
					// reached its last step.
					FormHarness.Pump(() => File.Exists(log) && File.ReadAllText(log).Contains("設定を読み込みます。") && File.ReadAllText(log).Contains("ソートを行います。"), 30000);
					Assert.Contains("ファイルの起動読み込みに成功しました。", File.ReadAllText(log));
					var config = new Form_PacketReplay.LoadConfig();
					csXML.load(Path.Combine(dir, "config.xml"), ref config);
					Assert.Equal(capture, config.prev_open_directory);
				}
				finally
				{
					// The app keeps its window open, so it is ended here.
					app.Kill();
				}
			}
		}

		[Fact]
		public void Reload_lists_the_devices_again()
		{
			using (var h = new FormHarness())
			{
				var before = h.Get<csPacket>("pcap");
				h.Click("button_Reload");
				var combo = h.Get<ComboBox>("comboBox_Device");
				Assert.Contains("lo", combo.Items.Cast<string>());
				Assert.Equal(0, combo.SelectedIndex);
				// Reload replaces pcap with a new csPacket.
				Assert.NotSame(before, h.Get<csPacket>("pcap"));
				h.SelectLo();
			}
		}

		[Fact]
		public void Closing_the_window_cancels_the_replay_and_flushes_the_log()
		{
			var capture = FormHarness.WritePcap(0, 0.2);
			using (var tcpdump = new TcpdumpLo())
			using (var h = new FormHarness())
			{
				h.Drop(capture);
				h.SelectLo();
				h.Click("button_SendLoop");
				FormHarness.Pump(() => tcpdump.Sequence.Count >= 3);
				try
				{
					h.Form.Close();
					// The exit line is already in the file when Close returns.
					Assert.Contains("アプリケーションを終了します。", File.ReadAllText("csLOG/app.log"));
					FormHarness.Pump(() => !h.Get<System.ComponentModel.BackgroundWorker>("backgroundWorker_PacketReplay").IsBusy);
				}
				finally
				{
					// The log thread ends with the window, once a process; the next form starts it anew.
					typeof(csLOG).GetField("log_write_thread", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				}
			}
		}
	}
}
