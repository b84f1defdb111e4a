using SharpPcap;
using SharpPcap.LibPcap;
using System;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using PacketDotNet;
using System.Net;

namespace ClassPacket {
    /// <summary>
    /// Wraps one SharpPcap live device: selection, promiscuous open, capture with a callback, and
    /// sending raw or rebuilt TCP/UDP frames.
    /// </summary>
    class csPacket {
        private List<string> device_name_list = new List<string>();
        private FuncRecv edit_receive;
        private LibPcapLiveDevice use_device;

        /// <summary>
        /// Refresh rescans adapters, so indexes kept from an earlier InitDevice may no longer point
        /// at the same device.
        /// </summary>
        public static int GetDeviceCount() {
            LibPcapLiveDeviceList.Instance.Refresh();
            return LibPcapLiveDeviceList.Instance.Count;
        }

        #region Device設定
        /// <summary>
        /// Returns the adapter descriptions in list order; the index into this list is what
        /// ChangeDevice and select_index expect. An out-of-range index falls back to device 0.
        /// </summary>
        public List<string> InitDevice(int select_index = 0) {
            device_name_list.Clear();

            //アクティブなデバイスが見つからなかったら処理を抜ける
            if (LibPcapLiveDeviceList.Instance.Count < 1) {
                ClassLog.csLOG.write("使用できるデバイスが見つかりません。処理を終了します。");
                return device_name_list;
            }
            try {
                foreach (LibPcapLiveDevice dev in LibPcapLiveDeviceList.Instance) {
                    device_name_list.Add(dev.Description);
                }
            } catch (Exception ex) {
                ClassLog.csLOG.write("デバイスを調べている間に例外が発生しました。\r\n" + ex.ToString());
                return device_name_list;
            }
            if (select_index >= device_name_list.Count) {
                ClassLog.csLOG.write("指定されたデバイスは現在使用できません。\r\n最初に見つかったデバイスを使用デバイスとして扱います。");
                use_device = LibPcapLiveDeviceList.Instance[0];  // select first capture device
            } else {
                use_device = LibPcapLiveDeviceList.Instance[select_index];
            }

            ClassLog.csLOG.write("[" + device_name_list.Count.ToString() + "]個のデバイスが見つかりました。処理を継続します");
            return device_name_list;
        }
        /// <summary>
        /// Only allowed while the current device is closed; also fails if InitDevice found no
        /// devices, since device_name_list is then empty.
        /// </summary>
        public bool ChangeDevice(int select_index) {
            if (use_device.Opened) {
                return false;   //すでに開かれているため変更できない
            }
            if (select_index >= device_name_list.Count) {
                ClassLog.csLOG.write("指定されたデバイスは現在使用できません。デバイス変更処理を中断します。");
                return false;
            }
            use_device = LibPcapLiveDeviceList.Instance[select_index];
            return true;    //デバイス変更成功
        }
        //MACアドレス取得
        public PhysicalAddress GetMacaddress(string target_ip_address) {
            SharpPcap.ARP aq = new SharpPcap.ARP(use_device);
            var ret = (aq.Resolve(System.Net.IPAddress.Parse(target_ip_address)));
            return ret;
        }
        #endregion

        #region パケット送出処理
        //TCP送出
        public void SendTcp(
               string my_ip, ushort my_port, PhysicalAddress my_macaddress,
               string target_ip, ushort target_port, PhysicalAddress target_macaddress, byte[] packet
        ) {
            // A new TcpPacket has Syn clear, so this toggle always sets SYN; each frame goes out
            // as a bare SYN segment carrying the payload.
            var tcpPacket = new PacketDotNet.TcpPacket(my_port, target_port);
            tcpPacket.Syn = tcpPacket.Syn ? false : true;
            tcpPacket.WindowSize = 4096;
            tcpPacket.PayloadData = (byte[])packet.Clone();
            var ipPacket = new PacketDotNet.IPv4Packet(System.Net.IPAddress.Parse(my_ip), System.Net.IPAddress.Parse(target_ip));
            var ethPacket = new PacketDotNet.EthernetPacket(my_macaddress, target_macaddress, PacketDotNet.EthernetPacketType.None);
            // The TCP checksum covers an IPv4 pseudo-header, so the TCP packet must be attached to
            // the IP packet before UpdateTCPChecksum.
            ipPacket.PayloadPacket = tcpPacket;
            tcpPacket.UpdateTCPChecksum();
            ethPacket.PayloadPacket = ipPacket;
            // The IP checksum is computed after the whole chain is assembled so header length
            // fields are final.
            ipPacket.UpdateIPChecksum();
            use_device.SendPacket(ethPacket);
            return;
        }
        //UDP送出
        public void SendUdp(
               string my_ip, ushort my_port, PhysicalAddress my_macaddress,
               string target_ip, ushort target_port, PhysicalAddress target_macaddress, byte[] packet
        ) {
            var udpPacket = new PacketDotNet.UdpPacket(my_port, target_port);
            udpPacket.PayloadData = (byte[])packet.Clone();
            var ipPacket = new PacketDotNet.IPv4Packet(System.Net.IPAddress.Parse(my_ip), System.Net.IPAddress.Parse(target_ip));
            var ethPacket = new PacketDotNet.EthernetPacket(my_macaddress, target_macaddress, PacketDotNet.EthernetPacketType.None);
            // As with TCP, the UDP checksum needs the parent IPv4 packet attached first for its
            // pseudo-header.
            ipPacket.PayloadPacket = udpPacket;
            udpPacket.UpdateUDPChecksum();
            ethPacket.PayloadPacket = ipPacket;
            ipPacket.UpdateIPChecksum();
            use_device.SendPacket(ethPacket);
            return;
        }
        //パケット生送出
        public void SendPacket(byte[] p) {
            use_device.SendPacket(p);
            return;
        }
        #endregion

        #region パケット受信処理
        /// <summary>
        /// Runs on SharpPcap's capture thread, so the callback must marshal to the UI itself. Each
        /// case reports the source address and port of the parsed layer; protocols without ports
        /// report port 0.
        /// </summary>
        private void OnReceive(object sender, CaptureEventArgs e) {
            var packet = Packet.ParsePacket(LinkLayers.Ethernet, e.Packet.Data);
            EthernetPacket ether_packet = (EthernetPacket)packet.Extract(typeof(EthernetPacket));
            switch (ether_packet.Type) {
                case EthernetPacketType.IpV4:
                    IPv4Packet ipv4Packet = (IPv4Packet)ether_packet.Extract(typeof(IPv4Packet));
                    switch (ipv4Packet.Protocol) {
                        case PacketDotNet.IPProtocolType.UDP:
                            PacketDotNet.UdpPacket udpPacket = (PacketDotNet.UdpPacket)packet.Extract(typeof(PacketDotNet.UdpPacket));
                            IpPacket ip_packet = (IpPacket)udpPacket.ParentPacket;
                            edit_receive(udpPacket.PayloadData, ip_packet.SourceAddress, udpPacket.SourcePort);
                            break;
                        case PacketDotNet.IPProtocolType.TCP:
                            PacketDotNet.TcpPacket tcpPacket = (PacketDotNet.TcpPacket)packet.Extract(typeof(PacketDotNet.TcpPacket));
                            ip_packet = (IpPacket)tcpPacket.ParentPacket;
                            edit_receive(tcpPacket.PayloadData, ip_packet.SourceAddress, tcpPacket.SourcePort);
                            break;
                        case PacketDotNet.IPProtocolType.IGMP:
                            PacketDotNet.IGMPv2Packet igmpPacket = (PacketDotNet.IGMPv2Packet)packet.Extract(typeof(PacketDotNet.IGMPv2Packet));
                            ip_packet = (IpPacket)igmpPacket.ParentPacket;
                            edit_receive(igmpPacket.PayloadData, ip_packet.SourceAddress, 0);
                            break;
                        case PacketDotNet.IPProtocolType.ICMP:
                            PacketDotNet.ICMPv4Packet icmpPacket = (PacketDotNet.ICMPv4Packet)packet.Extract(typeof(PacketDotNet.ICMPv4Packet));
                            ip_packet = (IpPacket)icmpPacket.ParentPacket;
                            edit_receive(icmpPacket.PayloadData, ip_packet.SourceAddress, 0);
                            break;
                        case PacketDotNet.IPProtocolType.ICMPV6:
                            PacketDotNet.ICMPv6Packet icmpv6Packet = (PacketDotNet.ICMPv6Packet)packet.Extract(typeof(PacketDotNet.ICMPv6Packet));
                            ip_packet = (IpPacket)icmpv6Packet.ParentPacket;
                            edit_receive(icmpv6Packet.PayloadData, ip_packet.SourceAddress, 0);
                            break;
                        default:
                            edit_receive(packet.PayloadData, new IPAddress(0), 0);
                            break;
                    }
                    return;
                case EthernetPacketType.Arp:
                    ARPPacket arpPacket = (ARPPacket)ether_packet.Extract(typeof(ARPPacket));
                    edit_receive(arpPacket.PayloadData, arpPacket.SenderProtocolAddress, 0);
                    return;
            }
            edit_receive(packet.PayloadData, new IPAddress(0), 0);
            return;
        }
        public delegate void FuncRecv(byte[] receive_data, System.Net.IPAddress ip_address, ushort port_number);
        /// <summary>
        /// Returns true if the device is already open, so repeated calls are harmless.
        /// </summary>
        public bool OpenDevice() {
            if (use_device.Opened) {
                return true;
            }
            try {
                use_device.Open(DeviceMode.Promiscuous);
            } catch (Exception e) {
                ClassLog.csLOG.write("プロミキャスモードでのデバイスオープンに失敗しました。\r\n" + e.ToString());
                return false;
            }
            return true;
        }
        public void CloseDevice() {
            if (use_device.Opened == false) {
                return;
            }
            use_device.Close();
        }
        /// <summary>
        /// The handler is attached before opening, and on a failure it stays attached;
        /// OnReceive_Release removes it. An empty filter string applies no filtering.
        /// </summary>
        public bool OnReceive_Init(FuncRecv func, string filter = "") {
            ClassLog.csLOG.write("受信を開始します");
            edit_receive = func;
            use_device.OnPacketArrival += new PacketArrivalEventHandler(OnReceive);
            if (OpenDevice() == false) {
                return false;
            }
            try {
                use_device.Filter = filter;
            } catch (Exception e) {
                ClassLog.csLOG.write("フィルタ設定に失敗しました。\r\n構文が間違えている可能性があります" + e.ToString());
                return false;
            }
            try {
                use_device.StartCapture();
            } catch (Exception e) {
                ClassLog.csLOG.write("キャプチャが開始できませんでした。" + e.ToString());
                return false;
            }
            return true;
        }
        public void OnReceive_Release() {
            ClassLog.csLOG.write("受信を中断します");
            // Removing a newly created delegate works because delegate equality compares target
            // and method, so it matches the one added in OnReceive_Init.
            use_device.OnPacketArrival -= new PacketArrivalEventHandler(OnReceive);
            CloseDevice();
        }
        #endregion

        /// <summary>
        /// Only IPv4 UDP and TCP fill the ref outputs; for every other frame they stay untouched
        /// and NONE is returned. Payloads are copied so later edits do not alter the parsed packet.
        /// </summary>
        public static PacketDotNet.IPProtocolType GetPacketDetail(
               byte[] packet, ref byte[] payload_data,
               ref string my_ip, ref ushort my_port, ref PhysicalAddress my_macaddress,
               ref string target_ip, ref ushort target_port, ref PhysicalAddress target_macaddress
        ) {
            var p = PacketDotNet.Packet.ParsePacket(LinkLayers.Ethernet, packet);
            EthernetPacket ether_packet = (EthernetPacket)p.Extract(typeof(EthernetPacket));
            var ret_protocol = PacketDotNet.IPProtocolType.NONE;
            switch (ether_packet.Type) {
                case EthernetPacketType.IpV4:
                    IPv4Packet ipv4Packet = (IPv4Packet)ether_packet.Extract(typeof(IPv4Packet));
                    switch (ipv4Packet.Protocol) {
                        case PacketDotNet.IPProtocolType.UDP:
                            PacketDotNet.UdpPacket udpPacket = (PacketDotNet.UdpPacket)p.Extract(typeof(PacketDotNet.UdpPacket));
                            IpPacket ip_packet = (IpPacket)udpPacket.ParentPacket;
                            payload_data = (byte[])udpPacket.PayloadData.Clone();
                            my_ip = ip_packet.SourceAddress.ToString();
                            my_port = udpPacket.SourcePort;
                            my_macaddress = ether_packet.SourceHwAddress;
                            target_ip = ip_packet.DestinationAddress.ToString();
                            target_port = udpPacket.DestinationPort;
                            target_macaddress = ether_packet.DestinationHwAddress;
                            ret_protocol = PacketDotNet.IPProtocolType.UDP;
                            break;
                        case PacketDotNet.IPProtocolType.TCP:
                            PacketDotNet.TcpPacket tcpPacket = (PacketDotNet.TcpPacket)p.Extract(typeof(PacketDotNet.TcpPacket));
                            ip_packet = (IpPacket)tcpPacket.ParentPacket;
                            payload_data = (byte[])tcpPacket.PayloadData.Clone();
                            my_ip = ip_packet.SourceAddress.ToString();
                            my_port = tcpPacket.SourcePort;
                            my_macaddress = ether_packet.SourceHwAddress;
                            target_ip = ip_packet.DestinationAddress.ToString();
                            target_port = tcpPacket.DestinationPort;
                            target_macaddress = ether_packet.DestinationHwAddress;
                            ret_protocol = PacketDotNet.IPProtocolType.TCP;
                            break;
                        case PacketDotNet.IPProtocolType.IGMP:
                            break;
                        case PacketDotNet.IPProtocolType.ICMP:
                            break;
                        case PacketDotNet.IPProtocolType.ICMPV6:
                            break;
                        default:
                            break;
                    }
                    break;
                case EthernetPacketType.Arp:
                    break;
            }
            return ret_protocol;
        }
    }
}
