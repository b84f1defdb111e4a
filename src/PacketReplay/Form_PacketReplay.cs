/*
 * Replays the packets of a pcap capture through a chosen capture device, pacing each send by its
 * recorded timestamp. Loading runs on backgroundWorker_Load, which parses the file into
 * replay_list sorted by time and reports progress to a Form_Progress window. Sending runs on
 * backgroundWorker_PacketReplay, which reads replay_list and the shared ReplayParam flags that the
 * UI thread rewrites whenever a button is clicked. The three SetStatus methods set which buttons
 * are enabled, and their images, for the no-file, sending and idle states.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using ClassLog;
using ClassPacket;
using ClassStopwatchEx;
using ClassXml;

namespace PacketReplay
{
	public partial class Form_PacketReplay : Form
	{
		/// <summary>
		/// One captured packet: timestamp counts microseconds (seconds field times 1,000,000 plus
		/// the microsecond field), length is the captured byte count, and dat holds exactly that
		/// many bytes.
		/// </summary>
		private class PcapRecord
		{
			public ulong timestamp;
			public uint length;
			public byte[] dat;
		}

		/// <summary>
		/// Flags shared by the UI thread, which rewrites them on button clicks, and the replay
		/// worker, which rereads them on every iteration, so a click during a replay changes speed,
		/// pausing or repeating without restarting it.
		/// </summary>
		private class ReplayParam
		{
			public bool loop;
			public bool fast;	//高速
			public bool pause;
		}

		/// <summary>
		/// Serialized to ./config.xml by csXML; prev_open_directory holds the full path of the last
		/// loaded file, not just its folder.
		/// </summary>
		public class LoadConfig
		{
			public string prev_open_directory;
		}

		//プロパティ
		////////////
		private List<PcapRecord> replay_list = new List<PcapRecord>();
		/// <summary>
		/// The reload button replaces this whole object, and the replay worker opens and closes its
		/// device on each run.
		/// </summary>
		private csPacket pcap;
		ReplayParam param = new ReplayParam();
		/// <summary>
		/// Set by LoadFile and cleared when loading completes, which is why the load progress
		/// handler checks it for null.
		/// </summary>
		public Form_Progress progress;

		/// <summary>
		/// Source of the embedded button images loaded by the SetStatus methods.
		/// </summary>
		System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();

		public LoadConfig config = new LoadConfig();

		/************************************************************************/
		//　楽した送信
		/************************************************************************/
		public Form_PacketReplay()
		{
			InitializeComponent();
		}

		private void Form_PacketReplay_Load(object sender, EventArgs e)
		{
			//　ログシステム初期化
			csLOG.init();
			csLOG.write("ログを初期化し、動作準備ができました。");

			// Created before the combo box is filled, because setting SelectedIndex raises
			// SelectedIndexChanged, which calls ChangeDevice on this object.
			pcap = new csPacket();

			// args[0] is the program path, so a file passed at startup, for example by dropping it
			// on the icon, arrives as args[1].
			string[] args = Environment.GetCommandLineArgs();
			csLOG.write("引数の数は" + args.Length.ToString() + "個です。");

			//　起動引数でファイルを開く
			if (args.Length >= 2)
			{
				csLOG.write(args[1] + "ファイルを起動読み込みします。");
				if (LoadFile(args[1]))
				{
					csLOG.write("ファイルの起動読み込みに成功しました。");
					SetStatusIdle();
				}
				else
				{
					csLOG.write("ファイルの起動読み込みに失敗しました。");
					SetStatusNoLoad();
				}
			}
			else
			{
				SetStatusNoLoad();
			}

			//　デバイス選択のコンボボックスを作成する
			csLOG.write("デバイス選択のコンボボックスを作成します。");
			comboBox_Device.Items.Clear();
			// The combo box index must match the device order from InitDevice, because the
			// selection handler passes the index straight to ChangeDevice.
			foreach (string device in pcap.InitDevice(0))
			{
				comboBox_Device.Items.Add(device);
			}
			comboBox_Device.SelectedIndex = 0;

			csLOG.write("ツールチップの設定を行います。");
			toolTip.SetToolTip(comboBox_Device, "通信に使用するデバイスを指定します。");
			toolTip.SetToolTip(button_FileOpen, "pcap形式で保存されたファイルを読み込みます。" + Environment.NewLine
				+ "pcap以外の形式のファイルは読み込めません。");
			toolTip.SetToolTip(button_SendStop, "送信中の状態を停止させます。");
			toolTip.SetToolTip(button_SendStart, "読み込んだpcap形式のファイルを再送信します。");
			toolTip.SetToolTip(button_FastSendStart, "読み込んだpcap形式のファイルを再送信します。" + Environment.NewLine + "送信速度を高速化します。");
			toolTip.SetToolTip(button_SendLoop, "読み込んだpcap形式のファイルを再送信します。" + Environment.NewLine + "停止させるまで何度も繰り返します。");
			toolTip.SetToolTip(button_Reload, "接続先デバイス一覧を最新の情報に更新します。");

			// Xml設定
			csLOG.write("設定を読み込みます。");
			// A missing or unreadable config.xml throws here; the catch then writes the current
			// defaults, so the next start finds a file.
			try{
				csXML.load<LoadConfig>("./config.xml", ref config);
			}catch(Exception ex){
				csXML.save<LoadConfig>("./config.xml", config);
				csLOG.write(ex.ToString());
			}
		}

		private void comboBox_Device_SelectedIndexChanged(object sender, EventArgs e)
		{
			csLOG.write("コンボボックスが変更されました。");
			pcap.ChangeDevice(comboBox_Device.SelectedIndex);
		}

		private void button_Reload_Click(object sender, EventArgs e)
		{
			// A new csPacket is built and the list refilled; setting index 0 again selects a
			// device on the new object through the change handler.
			csPacket.GetDeviceCount();
			//　デバイス選択のコンボボックスを作成する
			pcap = new csPacket();
			csLOG.write("デバイス選択のコンボボックスを作成します。");
			comboBox_Device.Items.Clear();
			foreach (string device in pcap.InitDevice(0))
			{
				comboBox_Device.Items.Add(device);
			}
			comboBox_Device.SelectedIndex = 0;
		}



		private void button_SendStart_Click(object sender, EventArgs e)
		{
			csLOG.write("button_SendStart_Click");

			// Clearing loop and fast means a click during a replay turns it into a single pass at
			// normal speed.
			param.loop = false;
			param.fast = false;
			param.pause = false;
			// The worker is started only when idle; otherwise the running loop picks up the new
			// flag values.
			if (backgroundWorker_PacketReplay.IsBusy == false)
			{
				// スレッドを作って起動
				progressBar_Sending.Maximum = (int)((replay_list[replay_list.Count - 1].timestamp - replay_list[0].timestamp) / 1000);
				backgroundWorker_PacketReplay.RunWorkerAsync(param);
			}
			SetStatusSending();
		}

		private void button_FastSendStart_Click(object sender, EventArgs e)
		{
			csLOG.write("button_FastSendStart_Click");

			// loop is left unchanged, so fast mode and looping can combine.
			param.fast = true;
			param.pause = false;
			if (backgroundWorker_PacketReplay.IsBusy == false)
			{
				// スレッドを作って起動
				progressBar_Sending.Maximum = (int)((replay_list[replay_list.Count - 1].timestamp - replay_list[0].timestamp) / 1000);
				backgroundWorker_PacketReplay.RunWorkerAsync(param);
			}
			SetStatusSending();
		}

		private void button_SendLoop_Click(object sender, EventArgs e)
		{
			csLOG.write("button_SendLoop_Click");

			// fast is left unchanged, so looping keeps the current speed.
			param.loop = true;
			param.pause = false;

			if (backgroundWorker_PacketReplay.IsBusy == false)
			{
				//　スレッドを作って起動
				progressBar_Sending.Maximum = (int)((replay_list[replay_list.Count - 1].timestamp - replay_list[0].timestamp) / 1000);
				// No argument is passed; the worker reads the param field directly, the same as
				// for the other start buttons.
				backgroundWorker_PacketReplay.RunWorkerAsync();
			}
			SetStatusSending();
		}

		/// <summary>
		/// CancelAsync only sets CancellationPending; the worker checks it before each packet and
		/// after each pass, and its completion handler then restores the idle state.
		/// </summary>
		private void button_SendStop_Click(object sender, EventArgs e)
		{
			csLOG.write("button_SendStop_Click");

			//　スレッドのキャンセルを投げる
			backgroundWorker_PacketReplay.CancelAsync();
		}

		private void button_SendPause_Click(object sender, EventArgs e)
		{
			csLOG.write("button_SendPause_Click");

			// Pausing also clears loop and fast, so the button used to resume sets the mode
			// afresh.
			param.loop = false;
			param.fast = false;
			param.pause = true;
			SetStatusSending();
		}

		/// <summary>
		/// Opens the device, then runs passes over replay_list; each pass starts a new stopwatch
		/// and sends a packet once the elapsed ms exceed its offset from the first packet, sleeping
		/// 1 ms otherwise. A pass repeats while loop is set and no cancellation is pending, and the
		/// device is closed once the loop ends.
		/// </summary>
		private void backgroundWorker_PacketReplay_DoWork(object sender, DoWorkEventArgs e)
		{
			csLOG.write("Pcapデバイス(選択中)をオープンします。");
			pcap.OpenDevice();

			// The do-while form guarantees at least one pass even when loop is false.
			do{
				csStopwatchEx sw = new csStopwatchEx();
				sw.Start();
				int send_num = 0;
				int report_num = 0;
				while (send_num < replay_list.Count)
				{
					if (((BackgroundWorker)sender).CancellationPending == true)
					{
						break;
					}

					// Pause stops the stopwatch instead of leaving the loop, so the worker keeps
					// polling and a stop request still applies while paused.
					if (param.pause == true)
					{
						sw.Stop();
					}
					else
					{
						sw.Start();
					}
					// Counts loop iterations, including waiting ones, rather than sent packets;
					// every 100th reports elapsed ms as the percentage and send_num as the state.
					report_num++;
					if (report_num % 100 == 0)
					{
					    ((BackgroundWorker)sender).ReportProgress((int)sw.ElapsedMillisecondsEx(), send_num);
					}

                    // 送信時刻に達したものを送信していく
					ulong ms = (replay_list[send_num].timestamp - replay_list[0].timestamp) / 1000;
					// Speed is set on every iteration, so a fast click takes effect in the middle
					// of a pass; ChangeSpeed receives 3 in fast mode and 0 otherwise.
					if (param.fast == true)
					{
						sw.ChangeSpeed(3);
					}
					else
					{
						sw.ChangeSpeed(0);
					}
					// The comparison is strict; with offsets 0, 0 and 250 ms, the first two are
					// sent on consecutive iterations once 1 ms has passed, and the third waits
					// until more than 250 ms have elapsed.
					if ((ulong)sw.ElapsedMillisecondsEx() > ms)
					{
						pcap.SendPacket(replay_list[send_num].dat);
						send_num++;
					}
					else
					{
						// Sleep(1) gives the time slice up while waiting, so progress reports do
						// not flood the UI thread's message queue and clicks are still handled.
						Thread.Sleep(1);
					}
				}
			}while ((param.loop == true) && (((BackgroundWorker)sender).CancellationPending == false));


			// Checked after all passes, so a cancellation in any pass sets e.Cancel, which
			// RunWorkerCompleted sees as e.Cancelled.
			if (((BackgroundWorker)sender).CancellationPending == true)
			{
				csLOG.write("送信がキャンセルされました。");
				// If the user canceled the  
				// operation, set this property.
				e.Cancel = true;
			}

			csLOG.write("Pcapデバイスを閉じます。");
			pcap.CloseDevice();
		}

		/*****************************************************/
		/*　プログレスバー                                   */
		/*****************************************************/
		private void backgroundWorker_PacketReplay_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Assigning a Value outside Minimum to Maximum throws ArgumentOutOfRangeException, and
			// elapsed time can pass the span, so the value is clamped (to 0 when the span is 0 ms).
			if (e.ProgressPercentage >= progressBar_Sending.Maximum - 1)
			{
				progressBar_Sending.Value = Math.Max(progressBar_Sending.Maximum - 1, 0);
			}
			else
			{
				progressBar_Sending.Value = e.ProgressPercentage;
			}
			// UserState is the send_num from the worker, shown against the total record count.
			label_SendedPacket.Text = e.UserState.ToString() + " / " + replay_list.Count.ToString();
		}

		/*****************************************************/
		/*　完了処理                                         */
		/*****************************************************/
		private void backgroundWorker_PacketReplay_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Both outcomes end by returning the buttons to the idle state.
			if (e.Cancelled == true)
			{
				csLOG.write("送信を停止しました。");
			}
			else
			{
				csLOG.write("送信が完了しました。");
			}
			SetStatusIdle();
		}

		/*****************************************************/
		/*　ドロップ処理                                     */
		/*****************************************************/
		private void Form_PacketReplay_DragEnter(object sender, DragEventArgs e)
		{
			csLOG.write("ドラッグが行われました。");

			//　有効な型を調べる
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				csLOG.write("ファイルがドラッグされました。");

				string[] path = (string[])e.Data.GetData(DataFormats.FileDrop);

				// Any path that is not an existing file, a folder for example, returns before
				// Effect is set, so the drop is refused.
				foreach (string dat in path)
				{
					//　存在しないもの、ファイル以外のものを無効にする
                    if (File.Exists(dat) == false)
					{
						return;
					}
				}
				//　表示する?
				e.Effect = DragDropEffects.Copy;
			}
		}

		private void Form_PacketReplay_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			csLOG.write("ファイルがドロップされました。");
			// As the open button is disabled while sending, a drop during a replay loads nothing,
			// since the loader would replace the list that the replay is reading.
			if (backgroundWorker_PacketReplay.IsBusy == true)
			{
				return;
			}
			// Only the first of several dropped files is loaded.
			string[] path = (string[])e.Data.GetData(DataFormats.FileDrop);
			if (LoadFile(path[0]) == false)
			{
				SetStatusNoLoad();
			}
			else
			{
				SetStatusIdle();
			}
		}

		/************************************************************************/
		/*　ファイル読み込み                                                      */
		/************************************************************************/
		private void button_FileOpen_Click(object sender, EventArgs e)
		{
			csLOG.write("ファイルを開きます。");
			// The dialog opens at the last loaded file by splitting its saved full path into
			// folder and name.
			openFileDialog_PacketOpen.InitialDirectory = Path.GetDirectoryName(config.prev_open_directory);
			openFileDialog_PacketOpen.FileName = Path.GetFileName(config.prev_open_directory);
			DialogResult result = openFileDialog_PacketOpen.ShowDialog();

			if (result != DialogResult.OK)
			{
				csLOG.write("キャンセルされました。");
				return;
			}

			if (LoadFile(openFileDialog_PacketOpen.FileName) == false)
			{
				csLOG.write("ファイルの読み込みに失敗しました。");
				SetStatusNoLoad();
				return;
			}
			else
			{
				csLOG.write("ファイルの読み込みに成功しました。");
				SetStatusIdle();
			}
 		}

		private bool LoadFile(string filename)
		{
			// File.Exists is also false for a folder path.
			if (File.Exists(filename) == false)
			{
				csLOG.write("指定されたファイルは存在しません。");
				MessageBox.Show("指定されたファイルは使用できません。");
				return false;
			}
			else
			{
				textBox_Status.Text = "読み込みファイル名：" + filename + Environment.NewLine;
			}

			// The path is saved before parsing, so even a file that later fails to parse is
			// offered next time.
			config.prev_open_directory = filename;
			csXML.save<LoadConfig>("./config.xml", config);

			progress = new Form_Progress();
			progress.Show();
			// True means only that loading has started; format errors are shown later by the
			// completion handler, which then sets the no-load state. Callers set the idle state
			// immediately, before parsing ends.
			backgroundWorker_Load.RunWorkerAsync(filename);
			return true;
		}

		/// <summary>
		/// Sets e.Result to 0 on success, 1 when the file cannot be read, 2 for a bad or truncated
		/// format, or 3 for a version mismatch. Progress 0 shows the start message, 1 carries the
		/// file length as the bar maximum, and larger values are byte offsets, at least 40 after
		/// the first record, so they never collide with 0 or 1.
		/// </summary>
		private void backgroundWorker_Load_DoWork(object sender, DoWorkEventArgs e)
		{
			((BackgroundWorker)sender).ReportProgress(0);
			// Cleared before reading so a new load never mixes in the previous file's records.
			replay_list.Clear();
			byte[] dat;

			csLOG.write("ファイルをバイナリデータとして読み込みます。");
			try
			{
				dat = File.ReadAllBytes((string)e.Argument);
			}
			catch
			{
				csLOG.write("ファイル読み込みに失敗しました。");
				e.Result = 1;
				return;
			}

			// 24 bytes is the size of the pcap global header, so a shorter file cannot be a
			// capture.
			if (dat.Length < 24)
			{
				csLOG.write("Pcap形式のファイルと認識できませんでした。ファイルサイズ[" + dat.Length.ToString() + "]");
				e.Result = 2;
				return;
			}

			// The first four bytes must match the pcap identifier in the byte order this parser
			// reads fields (little-endian); otherwise the result is code 2.
			if ((dat[0] != 0xD4) || (dat[1] != 0xC3) || (dat[2] != 0xB2) || (dat[3] != 0xA1))
			{
				csLOG.write("Pcap形式のファイルと認識できませんでした。[" + dat[0].ToString("X2") + "][" + dat[1].ToString("X2") + "]["
						+ dat[2].ToString("X2") + "][" + dat[3].ToString("X2") + "]");
				e.Result = 2;
				return;
			}
			// The next four bytes are the format version; a mismatch gives code 3, which has its
			// own message.
			if ((dat[4] != 0x02) || (dat[5] != 0x00) || (dat[6] != 0x04) || (dat[7] != 0x00))
			{
				csLOG.write("Pcapバージョンが一致しませんでした。[" + dat[4].ToString("X2") + "][" + dat[5].ToString("X2") + "]["
						+ dat[6].ToString("X2") + "][" + dat[7].ToString("X2") + "]");
				e.Result = 3;
				return;
			}

			((BackgroundWorker)sender).ReportProgress(1, dat.Length);
			// Records begin right after the 24-byte global header.
			int offset = 24;

			csLOG.write("ファイル内容を解析します。");
			while (offset < dat.Length)
			{
				// Each record header is 16 bytes: seconds, microseconds, captured length, and a
				// fourth field that this parser skips.
				if (dat.Length - offset < 16)
				{
					csLOG.write("パケットヘッダが不完全です。[" + offset.ToString() + "]");
					e.Result = 2;
					return;
				}

				PcapRecord record = new PcapRecord();

				// The microsecond field is read first and the seconds added below; for example,
				// sec 2 and usec 500 give 2,000,500.
				record.timestamp = dat[offset + 4];
				record.timestamp += (ulong)dat[offset + 5] << 8;
				record.timestamp += (ulong)dat[offset + 6] << 16;
				record.timestamp += (ulong)dat[offset + 7] << 24;
				ulong sec;
				sec = dat[offset];
				sec += (ulong)dat[offset + 1] << 8;
				sec += (ulong)dat[offset + 2] << 16;
				sec += (ulong)dat[offset + 3] << 24;
				record.timestamp += sec * 1000 * 1000;

				record.length = dat[offset + 8];
				record.length += (uint)dat[offset + 9] << 8;
				record.length += (uint)dat[offset + 10] << 16;
				record.length += (uint)dat[offset + 11] << 24;
				// Compared as ulong so a length above int.MaxValue cannot wrap; the remaining
				// count is non-negative because of the 16-byte check above.
				if ((ulong)record.length > (ulong)(dat.Length - offset - 16))
				{
					csLOG.write("パケット長がファイルサイズを超えています。[" + offset.ToString() + "][" + record.length.ToString() + "]");
					e.Result = 2;
					return;
				}
				record.dat = new byte[record.length];
				Array.Copy(dat, offset + 16,
							record.dat, 0,
							record.length);

				replay_list.Add(record);
				// Moves past the header and the data; for example, offset 24 with length 60 gives
				// 100.
				offset = offset + 16 + (int)record.length;

				((BackgroundWorker)sender).ReportProgress(offset);
			}

			csLOG.write("最後に作成したリストに対してタイムスタンプでソートを行います。");
			// Sorting makes the first and last entries the time span and makes the sends follow
			// time order; List.Sort is not stable, so records with equal timestamps may swap.
			replay_list.Sort(delegate(PcapRecord a, PcapRecord b){ return a.timestamp.CompareTo(b.timestamp); });
			e.Result = 0;
		}

		private void backgroundWorker_Load_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// The progress window may already be closed and cleared.
			if (progress == null)
			{
				return;
			}

			if (e.ProgressPercentage == 0)
			{
				progress.SetMessage("Pcapファイルを読み込んでいます。");
			}
			else if (e.ProgressPercentage == 1)
			{
				progress.SetProgressMax((int)e.UserState);
			}
			else
			{
				progress.SetMessage("Pcapファイルを解析しています。");
				progress.SetProgress(e.ProgressPercentage);
			}
		}

		private void backgroundWorker_Load_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// The progress window closes before any error message appears.
			progress.Close();
			progress = null;

			if ((int)e.Result == 1)
			{
				MessageBox.Show("ファイルが読み込めません。メモリ空き容量が不足している可能性があります。", "エラー");
			}
			else if ((int)e.Result == 2)
			{
				MessageBox.Show("読み込めないファイルフォーマットです。");
			}
			else if ((int)e.Result == 3)
			{
				MessageBox.Show("pcapフォーマットバージョンが認識できません。読み込めません。");
			}
			// A failed load, or a capture with no packets, leaves nothing to send.
			if (((int)e.Result != 0) || (replay_list.Count == 0))
			{
				SetStatusNoLoad();
				return;
			}

			// Appended after the file-name line that LoadFile wrote.
			textBox_Status.Text += "読み込みパケット数：" + replay_list.Count + Environment.NewLine;
			textBox_Status.Text += "トータル送信時間  ：" + ((replay_list[replay_list.Count - 1].timestamp - replay_list[0].timestamp) / 1000).ToString() + "ms";
		}

		/************************************************************************/
		/*　ボタン状態制御                                                        */
		/************************************************************************/
		private void SetStatusNoLoad()
		{
			// Only file opening and device choice stay enabled; the status text, including any
			// file name, is replaced by instructions.
			button_FileOpen.Enabled = true;
			button_SendStart.Enabled = false;
			button_FastSendStart.Enabled = false;
			button_SendLoop.Enabled = false;
			button_SendStop.Enabled = false;
			button_SendPause.Enabled = false;
			comboBox_Device.Enabled = true;
			button_Reload.Enabled = true;

			textBox_Status.Text = "Pcap形式のファイルを開いてください。" + Environment.NewLine
								+ "ファイルを開くボタン、ドラッグアンドドロップ、アイコンに重ねる等でファイルを開くことができます。";

			button_FileOpen.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.file.png"));
			button_SendStart.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.playd.png"));
			button_FastSendStart.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.fastd.png"));
			button_SendLoop.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.loopd.png"));
			button_SendStop.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.stopd.png"));
			button_SendPause.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.paused.png"));
		}

		/// <summary>
		/// Sets the buttons from param: when paused, play, fast and loop are enabled; otherwise the
		/// button of the mode in use is disabled, play counts as in use only when neither fast nor
		/// loop is set, and the image ending in d is paired with each disabled button.
		/// </summary>
		private void SetStatusSending()
		{
			button_FileOpen.Enabled = false;
			button_SendStop.Enabled = true;

			comboBox_Device.Enabled = false;
			button_Reload.Enabled = false;

			button_FileOpen.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.filed.png"));
			button_SendStop.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.stop.png"));

			if (param.pause == true)
			{
				button_SendStart.Enabled = true;
				button_SendStart.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.play.png"));
				button_SendPause.Enabled = false;
				button_SendPause.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.paused.png"));
				button_FastSendStart.Enabled = true;
				button_FastSendStart.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.fast.png"));
				button_SendLoop.Enabled = true;
				button_SendLoop.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.loop.png"));
			}
			else
			{
				button_SendPause.Enabled = true;
				button_SendPause.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.pause.png"));
				if (param.fast == true)
				{
					button_SendStart.Enabled = true;
					button_SendStart.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.play.png"));
					button_FastSendStart.Enabled = false;
					button_FastSendStart.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.fastd.png"));
					if (param.loop == true)
					{
						button_SendLoop.Enabled = false;
						button_SendLoop.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.loopd.png"));
					}
					else
					{
						button_SendLoop.Enabled = true;
						button_SendLoop.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.loop.png"));
					}
				}
				else
				{
					button_FastSendStart.Enabled = true;
					button_FastSendStart.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.fast.png"));
					if (param.loop == true)
					{
						button_SendStart.Enabled = true;
						button_SendStart.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.play.png"));
						button_SendLoop.Enabled = false;
						button_SendLoop.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.loopd.png"));
					}
					else
					{
						button_SendStart.Enabled = false;
						button_SendStart.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.playd.png"));
						button_SendLoop.Enabled = true;
						button_SendLoop.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.loop.png"));
					}
				}
			}
		}

		/// <summary>
		/// Every send mode is enabled, and stop and pause are disabled because nothing is running.
		/// </summary>
		private void SetStatusIdle()
		{
			button_FileOpen.Enabled = true;
			button_SendStart.Enabled = true;
			button_FastSendStart.Enabled = true;
			button_SendLoop.Enabled = true;
			button_SendStop.Enabled = false;
			button_SendPause.Enabled = false;
			comboBox_Device.Enabled = true;
			button_Reload.Enabled = true;

			button_FileOpen.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.file.png"));
			button_SendStart.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.play.png"));
			button_FastSendStart.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.fast.png"));
			button_SendLoop.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.loop.png"));
			button_SendStop.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.stopd.png"));
			button_SendPause.Image = new Bitmap(asm.GetManifestResourceStream("PacketReplay.paused.png"));
		}

		/// <summary>
		/// CancelAsync only requests a stop and is not waited for; the log is stopped right after.
		/// </summary>
		private void Form_PacketReplay_FormClosing(object sender, FormClosingEventArgs e)
		{
			csLOG.write("アプリケーションが閉じられました。");

			csLOG.write("強制的にスレッドを閉じます。");
			backgroundWorker_PacketReplay.CancelAsync();

			csLOG.write("アプリケーションを終了します。");
			csLOG.write_stop();
		}
	}
}
