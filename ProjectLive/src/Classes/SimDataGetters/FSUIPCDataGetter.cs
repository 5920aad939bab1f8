using FSUIPC;
using Project_Live.Models;
using System;
using System.Linq;
namespace Project_Live.Classes.SimDataGetters
{
    public class FSUIPCDataGetter : ISimDataGetter
    {
        public string bridgeName { get; } = "FSUIPC/XPUIPC";
        // 0x02B4 ground speed
        private Offset<int> groundSpeedOffset = new Offset<int>(0x02B4);

        // 0x02BC indicated airspeed, knots * 128
        private Offset<int> iasOffset = new Offset<int>(0x02BC);

        // 0x0570 altitude, metres * 65536 * 65536
        private Offset<long> altitudeOffset = new Offset<long>(0x0570);

        // 0x0580 heading, * 360 / 65536 / 65536 gives degrees
        private Offset<int> headingOffset = new Offset<int>(0x0580);

        // 0x02A0 magnetic variation, * 360 / 65536 gives degrees
        private Offset<short> magVarOffset = new Offset<short>(0x02A0);

        // 0x0274 frame rate, 32768 / value
        private Offset<short> framerateOffset = new Offset<short>(0x0274);

        // 0x024C true airspeed
        private Offset<int> vasOffset = new Offset<int>(0x024C);

        // 0x023B zulu hour
        private Offset<byte> zuluHourOffset = new Offset<byte>(0x023B);

        // 0x023C zulu minute
        private Offset<byte> zuluMinOffset = new Offset<byte>(0x023C);

        // 0x023A zulu second
        private Offset<byte> zuluSecOffset = new Offset<byte>(0x023A);

        // 0x0560 latitude
        private Offset<long> latitudeOffset = new Offset<long>(0x0560);

        // 0x0568 longitude
        private Offset<long> longitudeOffset = new Offset<long>(0x0568);

        // 0x02C8 vertical speed, * 60 * 3.28084 / 256 gives ft/min
        private Offset<int> vsOffset = new Offset<int>(0x02C8);

        // 0x0366 on ground flag
        private Offset<short> onGroundOffset = new Offset<short>(0x0366);
        
        // 0x030C vertical speed at touchdown, * 60 * 3.28084 / 256 gives ft/min
        private Offset<short> landingRateOffset = new Offset<short>(0x030C);

        // 0x0E90 wind speed
        private Offset<short> windSpdOffset = new Offset<short>(0x0E90);
        
        // 0x0E92 wind direction, * 360 / 65536 gives degrees
        private Offset<short> windDirOffset = new Offset<short>(0x0E92);

        // 0x3500 ATC aircraft model, 24 chars
        private Offset<string> aircraftTypeOffset = new Offset<string>(0x3500, 24);
        /// <summary>
        /// FSUIPCConnection is static, so this closes any connection already open in the process.
        /// </summary>
        public FSUIPCDataGetter()
        {
            this.closeConnection();
        }
        /// <summary>
        /// Called on every getFlightData. Opening an open connection throws, and the IsOpen check
        /// treats that as connected. FSUIPC_ERR_NOFS means no simulator was found. Any other error
        /// closes the connection first.
        /// </summary>
        public bool tryConnect()
        {
            try
            {
                FSUIPCConnection.Open();
                return true;
            }
            catch (FSUIPC.FSUIPCException FSUIPCex)
            {
                if (FSUIPCConnection.IsOpen)
                {
                    return true;
                }
                if (FSUIPCex.FSUIPCErrorCode.Equals(FSUIPCError.FSUIPC_ERR_NOFS))
                {
                    return false;
                }
                FSUIPCConnection.Close();
                return false;

            }
        }

        public void closeConnection()
        {
            if (FSUIPCConnection.IsOpen)
            {
                FSUIPCConnection.Close();
            }
        }

        public flightDataModel getFlightData()
        {
            if (!tryConnect())
            {
                return new flightDataModel();
            }
            try
            {
                // Reads all declared offsets in one exchange. A failure closes the connection so
                // the next call reopens it.
                FSUIPCConnection.Process();
            }
            catch (Exception e)
            {
                this.closeConnection();
                return new flightDataModel();
            }

            int gndSpeed, framerateValue;
            short onGround, landingRate;
            double airSpeed, altitude, heading, magVar;
            double trueAirSpeed, windSpeedKts, windDirDeg, vspd;
            byte SimHour, SimMin, SimSec;
            double lat, lon;
            bool canGetFramerate;

            //Ground Speed
            gndSpeed = groundSpeedOffset.Value;
            // Convert.ToInt16 rounds, and throws if the result exceeds the Int16 range.
            gndSpeed = Convert.ToInt16(gndSpeed / 33714.6311111111);

            // Air Speed
            airSpeed = iasOffset.Value / 128d;

            // Altitude
            altitude = altitudeOffset.Value;
            // To directly get altitude in ft
            altitude = altitude / 4294967296 / .3048;

            //Heading
            heading = headingOffset.Value;
            // Raw 2^31 gives 180 degrees.
            heading = heading * 360d / 65536 / 65536;
            magVar = magVarOffset.Value;
            // Raw 4096 gives 22.5 degrees.
            magVar = magVar * 360d / 65536;
            // Subtracting variation gives magnetic heading. Negatives wrap, e.g. -10 becomes 350.
            heading = heading - magVar;
            if (heading < 0)
            {
                heading = heading + 360;
            }

            //Wind
            windSpeedKts = windSpdOffset.Value;
            // Integer arithmetic truncates, e.g. 16384 gives 90. Negative shorts are wrapped by
            // adding 360.
            windDirDeg = windDirOffset.Value * 360 / 65536;
            if (windDirDeg < 0)
            {
                windDirDeg = windDirDeg + 360;
            }
            windDirDeg = windDirDeg - magVar;
            onGround = onGroundOffset.Value;
            // Normalised to 0 or 1 so the checks below can compare with 1.
            if (onGround != 0)
            {
                onGround = 1;
            }

            // Wind correction runs only in flight with nonzero wind speed, direction and airspeed.
            // Asin yields NaN when the wind term exceeds airspeed, and the heading is then left
            // uncorrected.
            if ((windSpeedKts != 0) && (windDirDeg != 0) && (airSpeed != 0) && (onGround != 1))
            {
                // Get wind angle difference and convert that angle from deg to radian.
                double windAngleDiffRad = windDirDeg - heading;
                windAngleDiffRad = windAngleDiffRad * Math.PI / 180;

                // Get headingDiff using windSpeed, plane's airSpeed, and wind angle difference.
                double headingDiffRad = Math.Asin((windSpeedKts * Math.Sin(windAngleDiffRad)) / airSpeed);

                // Convert the headingDiff from rad to deg.
                double headingDiffDeg = double.IsNaN(headingDiffRad) ? 0 : headingDiffRad * 180 / Math.PI;
                heading = heading - headingDiffDeg;
                if (heading > 360)
                {
                    heading = heading - 360;
                }
                if (heading < 0)
                {
                    heading = heading + 360;
                }
            }

            //Frame Rate
            framerateValue = 0;
            canGetFramerate = true;
            try
            {
                // Integer division, e.g. raw 1092 gives 30. Raw 0 throws, which marks the frame
                // rate as unavailable.
                framerateValue = Convert.ToInt16(32768 / framerateOffset.Value);
            }
            catch (Exception e)
            {
                canGetFramerate = false;
            }

            //True Airspeed
            trueAirSpeed = vasOffset.Value;
            trueAirSpeed = 4.096 - (trueAirSpeed / 1048576);

            SimHour = zuluHourOffset.Value;
            SimMin = zuluMinOffset.Value;
            SimSec = zuluSecOffset.Value;

            //Latitude and Longitude
            lat = (latitudeOffset.Value) * 90.0 / (10001750.0 * 65536.0 * 65536.0);
            // Raw 2^63 gives 180 degrees.
            lon = (longitudeOffset.Value) * 360.0 / (65536.0 * 65536.0 * 65536.0 * 65536.0);

            //V/S
            vspd = ((vsOffset.Value * 60 * 3.28084) / 256);
            // Truncated toward zero, e.g. -512.7 gives -512.
            int vsr = (int)vspd;

            //Landing Rate
            landingRate = Convert.ToInt16((landingRateOffset.Value * 60 * 3.28084) / 256);
            // Model text, at most 24 characters.
            string acType = aircraftTypeOffset.Value;

            return new flightDataModel()
            {
                groundSpeed = gndSpeed,
                airSpeed = airSpeed,
                altitude = altitude,
                heading = heading,
                simFrameRate = framerateValue,
                simVAS = trueAirSpeed,
                canGetFramerate = canGetFramerate,
                simHour = SimHour,
                simMinute = SimMin,
                simSecond = SimSec,
                planeLat = lat,
                planeLong = lon,
                vSpeed = vsr,
                landingrate = landingRate,
                onGround = (onGround == 1),
                aircraftType = acType
            };
        }
    }
}
