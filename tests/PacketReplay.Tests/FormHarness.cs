using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ClassPacket;
using PacketDotNet;
using PacketReplay;
using SharpPcap.LibPcap;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PacketReplay.Tests
{
	/// <summary>
	/// A Form_PacketReplay shown as Application.Run shows it, in a fresh working directory, on this
	/// thread's message loop. The testhost's own arguments reach the form's start-up open as a
	/// missing file, so modal windows (message boxes, the file dialog) are recorded and closed.
	/// </summary>
	sealed class FormHarness : IDisposable
	{
		public readonly Form_PacketReplay Form;
		public readonly string Dir;
		public readonly List<string> Dialogs = new List<string>();
		public Action<Form> OnDialog = f => { };
		public bool? ReplayCancelled;
		readonly System.Windows.Forms.Timer dismiss = new System.Windows.Forms.Timer { Interval = 50 };

		public FormHarness(Action before = null)
		{
			Dir = NewDir();
			Environment.CurrentDirectory = Dir;
			before?.Invoke();
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			dismiss.Tick += (s, e) =>
			{
				foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
				{
					Dialogs.Add(f.GetType().Name);
					OnDialog(f);
					if (f.DialogResult == DialogResult.None)
						f.Close();
				}
			};
			dismiss.Start();
			Form = new Form_PacketReplay();
			Get<BackgroundWorker>("backgroundWorker_PacketReplay").RunWorkerCompleted += (s, e) => ReplayCancelled = e.Cancelled;
			Form.Show();
		}

		public static string NewDir()
		{
			var dir = Path.Combine(Path.GetTempPath(), "PacketReplay.Tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public T Get<T>(string field)
		{
			return (T)typeof(Form_PacketReplay).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
		}

		public object Call(string method, params object[] args)
		{
			return typeof(Form_PacketReplay).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args);
		}

		public void Click(string button)
		{
			Get<Button>(button).PerformClick();
		}

		public string Status => Get<TextBox>("textBox_Status").Text;

		/// <summary>Drops files on the window and waits for the progress window to close.</summary>
		public void Drop(params string[] files)
		{
			var drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
			typeof(Form).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, new object[] { drop });
			Pump(() => Form.progress == null);
		}

		/// <summary>The only device that tests send on.</summary>
		public void SelectLo()
		{
			var combo = Get<ComboBox>("comboBox_Device");
			combo.SelectedIndex = combo.Items.IndexOf("lo");
			Assert.Equal("lo", DeviceName(Get<csPacket>("pcap")));
		}

		public static string DeviceName(csPacket pcap)
		{
			return ((LibPcapLiveDevice)typeof(csPacket).GetField("use_device", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pcap)).Name;
		}

		/// <summary>A csPacket on "lo", picked by its name.</summary>
		public static csPacket LoPacket()
		{
			var pcap = new csPacket();
			Assert.True(pcap.ChangeDevice(pcap.InitDevice().IndexOf("lo")));
			Assert.Equal("lo", DeviceName(pcap));
			return pcap;
		}

		/// <summary>Presses a replay button and waits until the worker has ended.</summary>
		public TimeSpan Replay(string button)
		{
			ReplayCancelled = null;
			var sw = Stopwatch.StartNew();
			Click(button);
			Pump(() => ReplayCancelled != null);
			return sw.Elapsed;
		}

		public static void Pump(Func<bool> until, int timeout_ms = 15000)
		{
			var sw = Stopwatch.StartNew();
			while (!until() && sw.ElapsedMilliseconds < timeout_ms)
			{
				Application.DoEvents();
				Thread.Sleep(5);
			}
			Assert.True(until(), "timed out");
		}

		public static void Wait(int ms)
		{
			var sw = Stopwatch.StartNew();
			Pump(() => sw.ElapsedMilliseconds >= ms);
		}

		public void Dispose()
		{
			dismiss.Stop();
			if (!Form.IsDisposed)
			{
				Get<BackgroundWorker>("backgroundWorker_PacketReplay").CancelAsync();
				Pump(() => !Get<BackgroundWorker>("backgroundWorker_PacketReplay").IsBusy);
				Form.Dispose();
			}
		}

		/// <summary>A UDP frame 127.0.0.1:40000+seq -> 127.0.0.2:port whose payload is "PR" and seq.</summary>
		public static byte[] UdpFrame(int seq, ushort port = 45678)
		{
			var udp = new UdpPacket((ushort)(40000 + seq), port) { PayloadData = new byte[] { (byte)'P', (byte)'R', (byte)seq } };
			var ip = new IPv4Packet(IPAddress.Parse("127.0.0.1"), IPAddress.Parse("127.0.0.2")) { PayloadPacket = udp };
			udp.UpdateUdpChecksum();
			ip.UpdateIPChecksum();
			var eth = new EthernetPacket(PhysicalAddress.Parse("000000000000"), PhysicalAddress.Parse("000000000000"), EthernetType.IPv4) { PayloadPacket = ip };
			return eth.Bytes;
		}

		/// <summary>Writes a little-endian microsecond pcap 2.4 file; frame i carries seq i.</summary>
		public static string WritePcap(params double[] seconds)
		{
			var path = Path.Combine(NewDir(), "capture.pcap");
			using (var w = new BinaryWriter(File.Create(path)))
			{
				w.Write(0xA1B2C3D4u); w.Write((ushort)2); w.Write((ushort)4);
				w.Write(0); w.Write(0u); w.Write(65535u); w.Write(1u);
				for (int i = 0; i < seconds.Length; i++)
				{
					var frame = UdpFrame(i);
					w.Write((uint)Math.Floor(seconds[i]));
					w.Write((uint)Math.Round((seconds[i] - Math.Floor(seconds[i])) * 1e6));
					w.Write((uint)frame.Length); w.Write((uint)frame.Length);
					w.Write(frame);
				}
			}
			return path;
		}
	}

	/// <summary>
	/// tcpdump on "lo", inbound only so that each frame sent is seen once: the seq of each replayed
	/// frame in arrival order (its UDP source port is 40000 + seq).
	/// </summary>
	sealed class TcpdumpLo : IDisposable
	{
		readonly Process tcpdump;
		readonly List<int> seq = new List<int>();

		public TcpdumpLo()
		{
			var ready = new ManualResetEventSlim();
			tcpdump = new Process { StartInfo = new ProcessStartInfo("tcpdump", "-i lo -n -l -Q in --immediate-mode udp dst port 45678")
				{ UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } };
			tcpdump.OutputDataReceived += (s, e) =>
			{
				var m = Regex.Match(e.Data ?? "", @" 127\.0\.0\.1\.400(\d\d) > ");
				if (m.Success) lock (seq) seq.Add(int.Parse(m.Groups[1].Value));
			};
			tcpdump.ErrorDataReceived += (s, e) => { if ((e.Data ?? "").StartsWith("listening on")) ready.Set(); };
			tcpdump.Start();
			tcpdump.BeginOutputReadLine();
			tcpdump.BeginErrorReadLine();
			Assert.True(ready.Wait(10000), "tcpdump did not start");
		}

		public List<int> Sequence
		{
			get { lock (seq) return seq.ToList(); }
		}

		public void Dispose()
		{
			tcpdump.Kill();
			tcpdump.WaitForExit();
		}
	}
}
