using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PacketReplay.Tests
{
	/// <summary>Replays on "lo" only, caught by tcpdump.</summary>
	public class ReplayTests
	{
		[Fact]
		public void Play_sends_the_frames_in_order_and_fast_sends_them_sooner()
		{
			// The frames span 1 s (10 to 11), so a normal replay takes at least 1000 ms.
			var capture = FormHarness.WritePcap(10, 10.5, 11);
			using (var tcpdump = new TcpdumpLo())
			using (var h = new FormHarness())
			{
				h.Drop(capture);
				h.SelectLo();
				var normal = h.Replay("button_SendStart");
				Assert.False(h.ReplayCancelled);
				Assert.True(h.Get<Button>("button_SendStart").Enabled);
				Assert.False(h.Get<Button>("button_SendStop").Enabled);
				FormHarness.Pump(() => tcpdump.Sequence.Count >= 3);

				var fast = h.Replay("button_FastSendStart");
				Assert.False(h.ReplayCancelled);
				FormHarness.Pump(() => tcpdump.Sequence.Count >= 6);
				// The list is kept after a replay ends, so the second run sends the same three
				// frames again.
				Assert.Equal(new[] { 0, 1, 2, 0, 1, 2 }, tcpdump.Sequence);
				Assert.True(normal.TotalMilliseconds >= 1000, normal.ToString());
				// A fast replay must finish in under half the normal time.
				Assert.True(fast.TotalMilliseconds * 2 < normal.TotalMilliseconds, fast + " / " + normal);

				// Frames all captured within one millisecond still move the "sent / total" label.
				h.Drop(FormHarness.WritePcap(Enumerable.Repeat(20.0, 150).ToArray()));
				h.Replay("button_SendStart");
				Assert.EndsWith(" / 150", h.Get<Label>("label_SendedPacket").Text);
			}
		}

		[Fact]
		public void Loop_repeats_the_capture_until_stopped()
		{
			// Two frames 200 ms apart make each loop short.
			var capture = FormHarness.WritePcap(0, 0.2);
			using (var tcpdump = new TcpdumpLo())
			using (var h = new FormHarness())
			{
				h.Drop(capture);
				h.SelectLo();
				h.Click("button_SendLoop");
				FormHarness.Pump(() => tcpdump.Sequence.Count >= 5);
				Assert.True(h.Get<Button>("button_SendStop").Enabled);
				// A file dropped during the replay is not loaded over the frames being sent.
				var status = h.Status;
				h.Drop(FormHarness.WritePcap(1, 2, 3));
				Assert.Equal(status, h.Status);
				// replay_list still holds the two looped frames, not the three from the dropped
				// file.
				Assert.Equal(2, h.Get<System.Collections.IList>("replay_list").Count);
				h.Click("button_SendStop");
				// ReplayCancelled stays null until the worker has finished.
				FormHarness.Pump(() => h.ReplayCancelled != null);
				Assert.True(h.ReplayCancelled);
				// Only the first five are checked, because frames sent while the stop is being
				// handled may still arrive.
				Assert.Equal(new[] { 0, 1, 0, 1, 0 }, tcpdump.Sequence.Take(5));
				Assert.True(h.Get<Button>("button_SendLoop").Enabled);
			}
		}

		[Fact]
		public void Pause_holds_the_replay_and_play_resumes_it_from_the_same_frame()
		{
			// The 1.5 s gap after frame 0 leaves time to pause before frame 1. The 2.5 s wait is
			// longer than that gap.
			var capture = FormHarness.WritePcap(0, 1.5, 1.6);
			using (var tcpdump = new TcpdumpLo())
			using (var h = new FormHarness())
			{
				h.Drop(capture);
				h.SelectLo();
				h.Click("button_SendStart");
				var sent = h.Get<Label>("label_SendedPacket");
				FormHarness.Pump(() => sent.Text == "1 / 3");
				h.Click("button_SendPause");
				FormHarness.Wait(2500);
				Assert.Equal("1 / 3", sent.Text);
				Assert.Equal(new[] { 0 }, tcpdump.Sequence);
				// While paused, the replay has not ended.
				Assert.Null(h.ReplayCancelled);

				h.Replay("button_SendStart");
				Assert.False(h.ReplayCancelled);
				FormHarness.Pump(() => tcpdump.Sequence.Count >= 3);
				Assert.Equal(new[] { 0, 1, 2 }, tcpdump.Sequence);
			}
		}
	}
}
