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
                    device_name_list.Add(dev.Description ?? dev.Name);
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
            if (use_device != null && use_device.Opened) {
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
            return aq.Resolve(System.Net.IPAddress.Parse(target_ip_address));
        }
        #endregion

        #region パケット送出処理
        //TCP送出
        public void SendTcp(
               string my_ip, ushort my_port, PhysicalAddress my_macaddress,
               string target_ip, ushort target_port, PhysicalAddress target_macaddress, byte[] packet
        ) {
            // A new TcpPacket has Synchronize clear, so this toggle always sets SYN; each frame goes out
            // as a bare SYN segment carrying the payload.
            var tcpPacket = new PacketDotNet.TcpPacket(my_port, target_port);
            tcpPacket.Synchronize = !tcpPacket.Synchronize;
            tcpPacket.WindowSize = 4096;
            tcpPacket.PayloadData = (byte[])packet.Clone();
            var ipPacket = new PacketDotNet.IPv4Packet(System.Net.IPAddress.Parse(my_ip), System.Net.IPAddress.Parse(target_ip));
            var ethPacket = new PacketDotNet.EthernetPacket(my_macaddress, target_macaddress, PacketDotNet.EthernetType.None);
            // The TCP checksum covers an IPv4 pseudo-header, so the TCP packet must be attached to
            // the IP packet before UpdateTcpChecksum.
            ipPacket.PayloadPacket = tcpPacket;
            tcpPacket.UpdateTcpChecksum();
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
            var ethPacket = new PacketDotNet.EthernetPacket(my_macaddress, target_macaddress, PacketDotNet.EthernetType.None);
            // As with TCP, the UDP checksum needs the parent IPv4 packet attached first for its
            // pseudo-header.
            ipPacket.PayloadPacket = udpPacket;
            udpPacket.UpdateUdpChecksum();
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
        private void OnReceive(object sender, PacketCapture e) {
            var packet = Packet.ParsePacket(LinkLayers.Ethernet, e.GetPacket().Data);
            EthernetPacket ether_packet = packet.Extract<EthernetPacket>();
            switch (ether_packet.Type) {
                case EthernetType.IPv4:
                    IPv4Packet ipv4Packet = ether_packet.Extract<IPv4Packet>();
                    switch (ipv4Packet.Protocol) {
                        case PacketDotNet.ProtocolType.Udp:
                            PacketDotNet.UdpPacket udpPacket = packet.Extract<PacketDotNet.UdpPacket>();
                            IPPacket ip_packet = (IPPacket)udpPacket.ParentPacket;
                            edit_receive(udpPacket.PayloadData, ip_packet.SourceAddress, udpPacket.SourcePort);
                            break;
                        case PacketDotNet.ProtocolType.Tcp:
                            PacketDotNet.TcpPacket tcpPacket = packet.Extract<PacketDotNet.TcpPacket>();
                            ip_packet = (IPPacket)tcpPacket.ParentPacket;
                            edit_receive(tcpPacket.PayloadData, ip_packet.SourceAddress, tcpPacket.SourcePort);
                            break;
                        case PacketDotNet.ProtocolType.Igmp:
                            PacketDotNet.IgmpV2Packet igmpPacket = packet.Extract<PacketDotNet.IgmpV2Packet>();
                            ip_packet = (IPPacket)igmpPacket.ParentPacket;
                            edit_receive(igmpPacket.PayloadData, ip_packet.SourceAddress, 0);
                            break;
                        case PacketDotNet.ProtocolType.Icmp:
                            PacketDotNet.IcmpV4Packet icmpPacket = packet.Extract<PacketDotNet.IcmpV4Packet>();
                            ip_packet = (IPPacket)icmpPacket.ParentPacket;
                            edit_receive(icmpPacket.PayloadData, ip_packet.SourceAddress, 0);
                            break;
                        case PacketDotNet.ProtocolType.IcmpV6:
                            PacketDotNet.IcmpV6Packet icmpv6Packet = packet.Extract<PacketDotNet.IcmpV6Packet>();
                            ip_packet = (IPPacket)icmpv6Packet.ParentPacket;
                            edit_receive(icmpv6Packet.PayloadData, ip_packet.SourceAddress, 0);
                            break;
                        default:
                            edit_receive(packet.PayloadData, new IPAddress(0), 0);
                            break;
                    }
                    return;
                case EthernetType.Arp:
                    ArpPacket arpPacket = ether_packet.Extract<ArpPacket>();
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
                use_device.Open(DeviceModes.Promiscuous);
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
        /// The handler is attached before opening (once, however often this is called), and on a
        /// failure it stays attached; OnReceive_Release removes it. An empty filter string applies
        /// no filtering.
        /// </summary>
        public bool OnReceive_Init(FuncRecv func, string filter = "") {
            ClassLog.csLOG.write("受信を開始します");
            edit_receive = func;
            use_device.OnPacketArrival -= new PacketArrivalEventHandler(OnReceive);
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
        /// and IPv6NoNextHeader (NONE before PacketDotNet 1.x) is returned. Payloads are copied so later edits do not alter the parsed packet.
        /// </summary>
        public static PacketDotNet.ProtocolType GetPacketDetail(
               byte[] packet, ref byte[] payload_data,
               ref string my_ip, ref ushort my_port, ref PhysicalAddress my_macaddress,
               ref string target_ip, ref ushort target_port, ref PhysicalAddress target_macaddress
        ) {
            var p = PacketDotNet.Packet.ParsePacket(LinkLayers.Ethernet, packet);
            EthernetPacket ether_packet = p.Extract<EthernetPacket>();
            var ret_protocol = PacketDotNet.ProtocolType.IPv6NoNextHeader;
            switch (ether_packet.Type) {
                case EthernetType.IPv4:
                    IPv4Packet ipv4Packet = ether_packet.Extract<IPv4Packet>();
                    switch (ipv4Packet.Protocol) {
                        case PacketDotNet.ProtocolType.Udp:
                            PacketDotNet.UdpPacket udpPacket = p.Extract<PacketDotNet.UdpPacket>();
                            IPPacket ip_packet = (IPPacket)udpPacket.ParentPacket;
                            payload_data = (byte[])udpPacket.PayloadData.Clone();
                            my_ip = ip_packet.SourceAddress.ToString();
                            my_port = udpPacket.SourcePort;
                            my_macaddress = ether_packet.SourceHardwareAddress;
                            target_ip = ip_packet.DestinationAddress.ToString();
                            target_port = udpPacket.DestinationPort;
                            target_macaddress = ether_packet.DestinationHardwareAddress;
                            ret_protocol = PacketDotNet.ProtocolType.Udp;
                            break;
                        case PacketDotNet.ProtocolType.Tcp:
                            PacketDotNet.TcpPacket tcpPacket = p.Extract<PacketDotNet.TcpPacket>();
                            ip_packet = (IPPacket)tcpPacket.ParentPacket;
                            payload_data = (byte[])tcpPacket.PayloadData.Clone();
                            my_ip = ip_packet.SourceAddress.ToString();
                            my_port = tcpPacket.SourcePort;
                            my_macaddress = ether_packet.SourceHardwareAddress;
                            target_ip = ip_packet.DestinationAddress.ToString();
                            target_port = tcpPacket.DestinationPort;
                            target_macaddress = ether_packet.DestinationHardwareAddress;
                            ret_protocol = PacketDotNet.ProtocolType.Tcp;
                            break;
                        case PacketDotNet.ProtocolType.Igmp:
                            break;
                        case PacketDotNet.ProtocolType.Icmp:
                            break;
                        case PacketDotNet.ProtocolType.IcmpV6:
                            break;
                        default:
                            break;
                    }
                    break;
                case EthernetType.Arp:
                    break;
            }
            return ret_protocol;
        }
    }
}
