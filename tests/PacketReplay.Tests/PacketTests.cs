using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using ClassPacket;
using PacketDotNet;
using Xunit;

namespace PacketReplay.Tests
{
	/// <summary>csPacket's own calls, on "lo" only.</summary>
	public class PacketTests
	{
		/// <summary>
		/// Frames on "lo" need no real hardware address, so both ends use this one.
		/// </summary>
		static readonly PhysicalAddress zero_mac = PhysicalAddress.Parse("000000000000");

		[Fact]
		public void SendUdp_and_SendTcp_frames_are_caught_with_payload_source_address_and_port()
		{
			var got = new List<Tuple<string, IPAddress, ushort>>();
			var pcap = FormHarness.LoPacket();
			// The handler runs off the test thread, so got is locked. The filter lets through only
			// frames sent to port 45679.
			Assert.True(pcap.OnReceive_Init((data, ip, port) => { lock (got) got.Add(Tuple.Create(Encoding.ASCII.GetString(data), ip, port)); }, "dst port 45679"));
			try
			{
				pcap.SendUdp("127.0.0.1", 40001, zero_mac, "127.0.0.2", 45679, zero_mac, Encoding.ASCII.GetBytes("udp payload"));
				pcap.SendTcp("127.0.0.3", 40002, zero_mac, "127.0.0.2", 45679, zero_mac, Encoding.ASCII.GetBytes("tcp payload"));
				FormHarness.Pump(() => { lock (got) return got.Count >= 2; });
			}
			finally
			{
				// Released in finally so that capture stops even when a send throws.
				pcap.OnReceive_Release();
			}
			Assert.Contains(Tuple.Create("udp payload", IPAddress.Parse("127.0.0.1"), (ushort)40001), got);
			Assert.Contains(Tuple.Create("tcp payload", IPAddress.Parse("127.0.0.3"), (ushort)40002), got);
		}

		[Fact]
		public void OnReceive_Init_refuses_a_filter_that_does_not_parse()
		{
			var pcap = FormHarness.LoPacket();
			try
			{
				// The port number is missing, so the filter does not compile and Init returns
				// false.
				Assert.False(pcap.OnReceive_Init((data, ip, port) => { }, "udp dst port"));
			}
			finally
			{
				pcap.OnReceive_Release();
			}
		}

		[Fact]
		public void ChangeDevice_refuses_an_open_device_an_index_past_the_list_and_an_empty_list()
		{
			// A csPacket whose device list was never filled has no index 0 to take.
			Assert.False(new csPacket().ChangeDevice(0));
			var pcap = FormHarness.LoPacket();
			// Count is one past the last valid index.
			Assert.False(pcap.ChangeDevice(new csPacket().InitDevice().Count));
			Assert.True(pcap.OpenDevice());
			try
			{
				// While a device is open it cannot be changed, and "lo" stays selected.
				Assert.False(pcap.ChangeDevice(0));
				Assert.Equal("lo", FormHarness.DeviceName(pcap));
			}
			finally
			{
				pcap.CloseDevice();
			}
		}

		[Fact]
		public void GetPacketDetail_takes_udp_and_tcp_frames_apart_and_leaves_others()
		{
			byte[] payload = null;
			string my_ip = null, target_ip = null;
			ushort my_port = 0, target_port = 0;
			PhysicalAddress my_mac = null, target_mac = null;

			Assert.Equal(ProtocolType.Udp, csPacket.GetPacketDetail(FormHarness.UdpFrame(7), ref payload, ref my_ip, ref my_port, ref my_mac, ref target_ip, ref target_port, ref target_mac));
			Assert.Equal(new byte[] { (byte)'P', (byte)'R', 7 }, payload);
			Assert.Equal(new object[] { "127.0.0.1", (ushort)40007, "127.0.0.2", (ushort)45678 }, new object[] { my_ip, my_port, target_ip, target_port });

			var tcp = new TcpPacket(1234, 80) { PayloadData = new byte[] { 1, 2 } };
			var eth = new EthernetPacket(PhysicalAddress.Parse("020000000001"), PhysicalAddress.Parse("020000000002"), EthernetType.IPv4)
				{ PayloadPacket = new IPv4Packet(IPAddress.Parse("127.0.0.5"), IPAddress.Parse("127.0.0.6")) { PayloadPacket = tcp } };
			Assert.Equal(ProtocolType.Tcp, csPacket.GetPacketDetail(eth.Bytes, ref payload, ref my_ip, ref my_port, ref my_mac, ref target_ip, ref target_port, ref target_mac));
			Assert.Equal(new object[] { "127.0.0.5", (ushort)1234, "127.0.0.6", (ushort)80 }, new object[] { my_ip, my_port, target_ip, target_port });
			Assert.Equal(new object[] { "020000000001", "020000000002" }, new object[] { my_mac.ToString(), target_mac.ToString() });

			var arp = new EthernetPacket(zero_mac, PhysicalAddress.Parse("FFFFFFFFFFFF"), EthernetType.Arp)
				{ PayloadPacket = new ArpPacket(ArpOperation.Request, zero_mac, IPAddress.Parse("127.0.0.9"), zero_mac, IPAddress.Parse("127.0.0.1")) };
			// A frame that is neither UDP nor TCP yields IPv6NoNextHeader. The ref values from the
			// TCP call are left as they were.
			Assert.Equal(ProtocolType.IPv6NoNextHeader, csPacket.GetPacketDetail(arp.Bytes, ref payload, ref my_ip, ref my_port, ref my_mac, ref target_ip, ref target_port, ref target_mac));
			Assert.Equal("127.0.0.5", my_ip);
		}

		[Fact]
		public void GetMacaddress_resolves_an_address_with_arp()
		{
			var answer = PhysicalAddress.Parse("02000000AB09");
			var responder = FormHarness.LoPacket();
			// Answers each ARP request sent from 127.0.0.1 for 127.0.0.9 on "lo".
			Assert.True(responder.OnReceive_Init((data, ip, port) =>
			{
				// The replies sent below are caught by the same "arp" filter. This check keeps the
				// handler from answering them.
				if (!ip.Equals(IPAddress.Parse("127.0.0.1")))
					return;
				var reply = new EthernetPacket(answer, zero_mac, EthernetType.Arp)
					{ PayloadPacket = new ArpPacket(ArpOperation.Response, zero_mac, IPAddress.Parse("127.0.0.1"), answer, IPAddress.Parse("127.0.0.9")) };
				responder.SendPacket(reply.Bytes);
			}, "arp"));
			try
			{
				// A second csPacket sends the request, so that the responder is never the one
				// asking.
				Assert.Equal(answer, FormHarness.LoPacket().GetMacaddress("127.0.0.9"));
			}
			finally
			{
				responder.OnReceive_Release();
			}
		}
	}
}
