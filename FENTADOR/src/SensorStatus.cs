/*
 * Holds one process-wide set of on/off sensor readings as settable properties; every caller that
 * goes through getInstance reads and writes the same object, and each flag stays false until
 * something sets it.
 */
using System;

namespace FENTADOR
{
    class SensorStatus
    {
        private static SensorStatus instance;

        /// <summary>
        /// Creates the instance on first read and returns that same object afterwards.
        /// </summary>
        public static SensorStatus getInstance
        {
            get{
                if (instance == null)
                {
                    instance = new SensorStatus();
                }

                return instance;
            }
        }

        public Boolean FrontWiper{ get; set; }
        public Boolean HomeWiper { get; set; }
        public Boolean DownCap { get; set; }
        public Boolean UpCap { get; set; }
        public Boolean EndLimitX { get; set; }
        public Boolean HomeX { get; set; }
        public Boolean HomeLimitX { get; set; }
        public Boolean ServoAlmX { get; set; }

        /// <summary>
        /// Two parallel sets of eight flags follow, one named with Y1 or Z1 and one with Y2 or Z2,
        /// in the same order.
        /// </summary>
        public Boolean LaserY1 { get; set; }
        public Boolean DownZ1 { get; set; }
        public Boolean UpZ1 { get; set; }
        public Boolean StandbyY1 { get; set; }
        public Boolean EndLimitY1 { get; set; }
        public Boolean HomeY1 { get; set; }
        public Boolean HomeLimitY1 { get; set; }
        public Boolean ServoAlmY1 { get; set; }
        public Boolean LaserY2 { get; set; }
        public Boolean DownZ2 { get; set; }
        public Boolean UpZ2 { get; set; }
        public Boolean StandbyY2 { get; set; }
        public Boolean EndLimitY2 { get; set; }
        public Boolean HomeY2 { get; set; }
        public Boolean HomeLimitY2 { get; set; }
        public Boolean ServoAlmY2 { get; set; }
    }
}
