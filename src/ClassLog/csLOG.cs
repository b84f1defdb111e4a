using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;

namespace ClassLog {
    /// <summary>
    /// Static logger: write() only queues lines and a single low-priority background thread appends
    /// them to app.log, so callers never block on file I/O.
    /// </summary>
    class csLOG {
        private static string log_path = "";
        private static int log_keep_count;
        public static List<string> list_log = new List<string>();
        public static string memory_log;
        private static volatile bool thread_stop = false;
        public static volatile bool thread_alive = false;
        private static Thread log_write_thread = null;

        public static void init() {
            log_path = "./csLOG/app.log";
            log_keep_count = 10;
            // Keep the newest log_keep_count (10) rotated files by write time, delete older ones, then
            // rotate the current app.log aside with a timestamp suffix so each run starts a fresh
            // file.
            Directory.CreateDirectory("./csLOG");
            var di = new DirectoryInfo("./csLOG");
            var files = di.GetFiles("app.log.*");
            Array.Sort(files, (f1, f2) => f2.LastWriteTime.CompareTo(f1.LastWriteTime));
            for (var i = log_keep_count; i < files.Length; ++i) {
                File.Delete(files[i].FullName);
            }
            if (File.Exists(log_path)) {
                File.Move(log_path, log_path + "." + DateTime.Now.ToString("yyMMdd-HHmmss"));
            }

            list_log.Clear();
            memory_log = "";
            // The writer thread is created once per process; calling init() again only clears the
            // queue and memory_log.
            if (log_write_thread == null) {
                log_write_thread = new Thread(new ThreadStart(log_output));
                thread_stop = false;
                thread_alive = true;
                log_write_thread.Priority = ThreadPriority.Lowest;
                log_write_thread.IsBackground = true;
                log_write_thread.Start();
            }
        }
        /// <summary>
        /// Waits at most about 5.5 seconds (11 polls of 500 ms) for the writer to drain the queue;
        /// after that it returns while the thread may still be running. It is a background thread,
        /// so it does not keep the process alive.
        /// </summary>
        public static void write_stop() {
            if (log_write_thread != null) {
                thread_stop = true;
                int count = 0;
                while (thread_alive == true) {
                    Thread.Sleep(500);
                    count++;
                    if (count > 10) {
                        return;
                    }
                }
                return;
            }
        }

        public static void write(string[] msg) {
            foreach (var v in msg) {
                write(v);
            }
        }
        /// <summary>
        /// Text containing CR or LF is split and each piece logged separately, so every file line
        /// gets its own timestamp; empty pieces such as the gap in "\r\n" are dropped.
        /// </summary>
        public static void write(string msg) {
            string[] sp = msg.Split(new char[] { '\r', '\n' });
            if (sp.Length > 1) {
                write(sp);
                return;
            } else if (msg != "") {
                lock (list_log) {
                    list_log.Add("[" + DateTime.Now.ToString() + "] : " + msg);
                }
            }
        }

        private static void log_output() {
            // Keeps running after a stop request until the queue is empty, so queued lines are not
            // lost on shutdown.
            while ((thread_stop == false) || (list_log.Count != 0)) {
                if (list_log.Count == 0) {
                    Thread.Sleep(100);
                } else {
                    try {
                        // The entry is removed only after the append succeeds; on an exception it
                        // stays at the head and is retried after a short wait.
                        string line;
                        lock (list_log) {
                            line = list_log[0];
                        }
                        File.AppendAllText(log_path, line + "\r\n");
                        // memory_log holds the newest lines first, trimmed to 2048 characters, so
                        // the oldest text is the part cut off.
                        memory_log = line + "\r\n" + memory_log;
                        if (memory_log.Length > 2048) {
                            memory_log = memory_log.Substring(0, 2048);
                        }
                        lock (list_log) {
                            list_log.RemoveAt(0);
                        }
                    } catch (Exception) {
                        Thread.Sleep(100);
                    }
                }
            }
            thread_alive = false;
            return;
        }
    }
}
