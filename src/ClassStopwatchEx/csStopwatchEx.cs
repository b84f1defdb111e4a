using System.Diagnostics;

namespace ClassStopwatchEx {
    /// <summary>
    /// Playback clock whose time can run at a variable speed: base Stopwatch time plus scaled time
    /// from rapid_sw.
    /// </summary>
    class csStopwatchEx : Stopwatch {
        private double speed;
        private long ElapsedMillisecondsSub;
        private Stopwatch rapid_sw = new Stopwatch();


        public csStopwatchEx() {
            Init();
        }
        public void Init() {
            ElapsedMillisecondsSub = 0;
            // speed starts at 0, so until ChangeSpeed is called the scaled term adds nothing.
            speed = 0;
            rapid_sw.Stop();
            rapid_sw.Reset();
        }

        public long ElapsedMillisecondsEx() {
            return ElapsedMilliseconds + ElapsedMillisecondsSub + (long)(rapid_sw.ElapsedMilliseconds * speed);
        }

        /// <summary>
        /// Time accrued at the old speed is banked before switching, so earlier time keeps its
        /// rate. Example: 1000 ms at speed 2 banks 2000 ms, then rapid_sw restarts at the new
        /// speed.
        /// </summary>
        public void ChangeSpeed(double s) {
            if (speed != s) {
                rapid_sw.Stop();
                ElapsedMillisecondsSub += (long)(rapid_sw.ElapsedMilliseconds * speed);
                rapid_sw.Reset();
                speed = s;
                rapid_sw.Start();
            }
        }
    }
}
