namespace Project_Live.Models
{
    /// <summary>
    /// One reading from the simulator, filled by FSUIPCDataGetter or MSFSDataGetter. A new instance,
    /// as the getters return while not connected, holds zeros, false and no aircraft type.
    /// </summary>
    public class flightDataModel
    {
        /// <summary>Feet.</summary>
        public double altitude { get; set; }
        /// <summary>Magnetic, in degrees.</summary>
        public double heading { get; set; }
        /// <summary>Knots.</summary>
        public double groundSpeed { get; set; }
        /// <summary>Indicated, in knots.</summary>
        public double airSpeed { get; set; }
        /// <summary>Feet per minute.</summary>
        public double vSpeed { get; set; }
        /// <summary>Degrees.</summary>
        public double planeLat { get; set; }
        /// <summary>Degrees.</summary>
        public double planeLong { get; set; }
        /// <summary>Zulu hour of the sim clock, 0 to 23.</summary>
        public int simHour { get; set; }
        public int simMinute { get; set; }
        public int simSecond { get; set; }
        public int simFrameRate { get; set; }
        /// <summary>Used virtual address space in GB; 4.096 when FSUIPC reports none.</summary>
        public double simVAS { get; set; }
        public bool canGetFramerate { get; set; }
        public bool onGround { get; set; }
        /// <summary>Vertical speed at touchdown, in feet per minute.</summary>
        public double landingrate { get; set; }
        /// <summary>ATC model text as the simulator gives it.</summary>
        public string aircraftType { get; set; }
    }
}
