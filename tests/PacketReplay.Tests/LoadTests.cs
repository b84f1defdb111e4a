using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClassXml;
using Xunit;

namespace PacketReplay.Tests
{
	public class LoadTests
	{
		/// <summary>The seq carried by each loaded frame, in replay order.</summary>
		static int[] Loaded(FormHarness h)
		{
			// Reads the last byte of each frame's dat as its seq. This only holds for captures
			// from FormHarness.WritePcap, whose frames end in the index of their timestamp.
			return h.Get<IEnumerable>("replay_list").Cast<object>().Select(p => (int)((byte[])p.GetType().GetField("dat").GetValue(p)).Last()).ToArray();
		}

		[Fact]
		public void Load_sorts_frames_across_a_65536_second_boundary_and_replaces_the_previous_capture()
		{
			using (var h = new FormHarness())
			{
				h.Drop(FormHarness.WritePcap(5, 6));
				Assert.Contains("読み込みパケット数：2", h.Status);

				// The times straddle 131072 (2 × 65536) and are given out of order. Sorted, they
				// become 131071.5, 131072.0 and 131073.25, which gives seqs 1, 0, 2. The total
				// send time is 131073.25 − 131071.5 = 1.75 s = 1750 ms.
				var capture = FormHarness.WritePcap(131072.0, 131071.5, 131073.25);
				h.Drop(capture);
				Assert.Equal(new[] { 1, 0, 2 }, Loaded(h));
				Assert.Equal("読み込みファイル名：" + capture + Environment.NewLine + "読み込みパケット数：3" + Environment.NewLine + "トータル送信時間  ：1750ms", h.Status);
				// prev_open_directory keeps the full path of the last loaded file, not only its
				// directory.
				Assert.Equal(capture, h.Form.config.prev_open_directory);
			}
		}

		static byte[] Capture(params double[] seconds)
		{
			return File.ReadAllBytes(FormHarness.WritePcap(seconds));
		}

		/// <summary>
		/// The pcap global header is 24 bytes, and each record header after it is 16 bytes. Result
		/// 1 means missing, 2 means malformed, and 3 means an unsupported version.
		/// </summary>
		public static TheoryData<string, byte[], int> Broken()
		{
			var good = Capture(1, 2);
			var wrong_magic = (byte[])good.Clone();
			// Breaks the magic number in the first header byte.
			wrong_magic[0] = 0xA1;
			var version = (byte[])good.Clone();
			// Byte 6 is the low byte of the minor version, so the header now reads 2.3.
			version[6] = 0x03;
			var longer = (byte[])good.Clone();
			// Offset 8 in the first record header is its captured length. Raising it makes the
			// record claim more bytes than the file holds.
			longer[24 + 8] = 0xFF;
			return new TheoryData<string, byte[], int>
			{
				{ "missing", null, 1 },
				{ "too short", good.Take(23).ToArray(), 2 },
				{ "wrong magic", wrong_magic, 2 },
				{ "truncated record header", good.Concat(new byte[15]).ToArray(), 2 },
				{ "record longer than the file", longer, 2 },
				{ "version 2.3", version, 3 },
			};
		}

		[Theory]
		[MemberData(nameof(Broken))]
		public void Loader_gives_each_broken_file_its_result(string name, byte[] data, int result)
		{
			using (var h = new FormHarness())
			{
				var path = Path.Combine(h.Dir, name);
				if (data != null)
					File.WriteAllBytes(path, data);
				var e = new DoWorkEventArgs(path);
				// Runs the DoWork handler on the test thread with the form's own worker, so the
				// result code can be read from e.Result without starting the worker.
				h.Call("backgroundWorker_Load_DoWork", h.Get<BackgroundWorker>("backgroundWorker_Load"), e);
				Assert.Equal(result, e.Result);
			}
		}

		[Fact]
		public void Missing_file_is_refused_with_a_message_box()
		{
			using (var h = new FormHarness())
			{
				int shown = h.Dialogs.Count;
				Assert.False((bool)h.Call("LoadFile", Path.Combine(h.Dir, "none.pcap")));
				Assert.Equal(shown + 1, h.Dialogs.Count);
			}
		}

		[Fact]
		public void Open_button_starts_at_the_last_file_and_loads_the_one_picked()
		{
			var last = FormHarness.WritePcap(1, 2);
			var picked = FormHarness.WritePcap(1, 2, 3);
			var before = new Form_PacketReplay.LoadConfig { prev_open_directory = last };
			// config.xml is written before the form starts, so the form reads this
			// prev_open_directory at start.
			using (var h = new FormHarness(() => csXML.save("./config.xml", before)))
			{
				var dialog = h.Get<OpenFileDialog>("openFileDialog_PacketOpen");
				string initial = null, file = null;
				// Records InitialDirectory and FileName as the form set them, before the path is
				// changed.
				h.OnDialog = f =>
				{
					initial = dialog.InitialDirectory;
					file = dialog.FileName;
					// Types the path in as a user does, and opens it.
					f.Controls.OfType<ComboBox>().Single(c => c.Text == file).Text = picked;
					f.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
				};
				h.Click("button_FileOpen");
				// Loading runs in the background; progress returns to null once it has finished.
				FormHarness.Pump(() => h.Form.progress == null);
				Assert.Equal(Path.GetDirectoryName(last), initial);
				Assert.Equal(Path.GetFileName(last), file);
				Assert.Contains("読み込みパケット数：3", h.Status);
				Assert.True(h.Get<Button>("button_SendStart").Enabled);
			}
		}

		[Fact]
		public void Dropping_files_loads_the_first_one()
		{
			var capture = FormHarness.WritePcap(1, 2);
			using (var h = new FormHarness())
			{
				var enter = typeof(Form).GetMethod("OnDragEnter", BindingFlags.NonPublic | BindingFlags.Instance);
				// One missing file in the drop list refuses the whole drag, even though the first
				// file exists.
				var missing = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { capture, "missing.pcap" }), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
				enter.Invoke(h.Form, new object[] { missing });
				Assert.Equal(DragDropEffects.None, missing.Effect);

				var files = new[] { capture, FormHarness.WritePcap(1, 2, 3) };
				var drag = new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
				enter.Invoke(h.Form, new object[] { drag });
				Assert.Equal(DragDropEffects.Copy, drag.Effect);
				h.Drop(files);
				Assert.Contains("読み込みパケット数：2", h.Status);
				Assert.True(h.Get<Button>("button_SendStart").Enabled);

				// A broken file, or a capture with no packets, leaves nothing to send.
				var broken = Path.Combine(h.Dir, "broken.pcap");
				File.WriteAllText(broken, "not a capture");
				// WritePcap() with no times writes a capture that has no packets.
				foreach (var file in new[] { broken, capture, FormHarness.WritePcap() })
				{
					h.Drop(file);
					Assert.Equal(file == capture, h.Get<Button>("button_SendStart").Enabled);
					Assert.Equal(file == capture, h.Get<Button>("button_SendLoop").Enabled);
				}
			}
		}
	}
}
