/*
 * Tests flightDataViewModel and FSUIPCDataGetter. Airport lookups and flight checks read an
 * airports.csv that newViewModel copies to the fixed path first; newViewModel also stops the
 * update timer. Other tests cover great-circle distance, the share of the flight flown, minutes to
 * go and the getter chosen by Settings.Default.ConnectionType. The FSUIPC tests run against the
 * stub connection, which never finds a simulator; one of them sets the stub's IsOpen and private
 * offsets by reflection to test the wind-corrected heading. Shared state, namely Settings.Default
 * and the connection, is put back in finally blocks.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using FSUIPC;
using Project_Live.Classes.SimDataGetters;
using Project_Live.Models;
using Project_Live.Properties;
using Project_Live.ViewModels;
using Xunit;

namespace ProjectLive.Tests
{
    public class FlightDataTests
    {
        /// <summary>
        /// A view model over the airports.csv beside this file. The view model reads a fixed
        /// Windows path, which under Mono is one file name in the current folder.
        /// </summary>
        private static flightDataViewModel newViewModel([CallerFilePath] string thisFile = "")
        {
            // Copies with overwrite set, so each view model reads the same airport list even when
            // a file is already there.
            File.Copy(Path.Combine(Path.GetDirectoryName(thisFile), "airports.csv"),
                "C:\\TORVOLIA Software\\IxmeRix Studio\\airports.csv", true);
            var vm = new flightDataViewModel();
            // Each tick ends in the chatbot, which needs WPF.
            vm.updateTimer.Stop();
            return vm;
        }

        [Theory]
        [InlineData("kjfk", "John F Kennedy International Airport", 40.639801)]
        [InlineData("XTST", "Lake, Hill", 10.5)]
        [InlineData("EGLL", "Heathrow (later row)", 51.47)]
        public void preDep_looks_up_the_airport(string code, string name, double lat)
        {
            var vm = newViewModel();
            // The first case gives the code in lower case and still expects a match.
            vm.preDep = code;
            Assert.True(vm.isValidDep);
            Assert.Equal(name, vm.depName);
            Assert.Equal(lat, vm.preDepLat);
        }

        [Fact]
        public void a_code_of_two_letters_keeps_the_last_lookup()
        {
            var vm = newViewModel();
            vm.preDep = "KJFK";
            vm.preDep = "EG";
            Assert.True(vm.isValidDep);
            Assert.Equal("John F Kennedy International Airport", vm.depName);
            // A two-letter code leaves the earlier lookup in place, and getAirport for it returns
            // an airport whose name is null, not null itself.
            Assert.Null(vm.getAirport("EG").airportName);
        }

        [Theory]
        [InlineData("ZZZZ", "EGLL", "The ICAO ZZZZ is not valid.")]
        [InlineData("EGLL", "QQQQ", "The ICAO QQQQ is not valid.")]
        public void setFlight_refuses_an_unknown_airport(string dep, string arr, string message)
        {
            var vm = newViewModel();
            vm.preDep = dep;
            vm.preArr = arr;
            var result = vm.setFlight();
            Assert.False(result.Item1);
            // The message names whichever code is unknown, and on refusal no flight is set and dep
            // stays null.
            Assert.Equal(message, result.Item2);
            Assert.False(vm.isFlightSet);
            Assert.Null(vm.dep);
        }

        [Fact]
        public void getDistance_gives_great_circle_nautical_miles()
        {
            // One degree of latitude is expected to give 60.04 nm, which implies an earth radius
            // of about 60.04 × 180 / π ≈ 3440 nm. The same point twice gives 0, and Heathrow to
            // JFK rounds to 2991 nm.
            Assert.Equal(60.04, flightDataViewModel.getDistance(0, 0, 1, 0), 2);
            Assert.Equal(0, flightDataViewModel.getDistance(51.47, -0.46, 51.47, -0.46));
            Assert.Equal(2991, flightDataViewModel.getDistance(51.4706, -0.461941, 40.639801, -73.7789), 0);
        }

        [Theory]
        [InlineData(150, 600, 0.75)]
        [InlineData(0, 600, 1)]
        [InlineData(700, 600, 0)]
        [InlineData(0, 0, 0)]
        public void getFlightPercent_is_the_share_flown(double dtg, double total, double expected)
        {
            // The share is 1 − dtg/total, so 150 of 600 to go gives 0.75. A distance to go larger
            // than the total is held at 0 rather than −0.17, and a total of 0 gives 0 instead of a
            // division by zero.
            Assert.Equal(expected, newViewModel().getFlightPercent(dtg, total));
        }

        [Theory]
        [InlineData(300, 450, 40)]
        [InlineData(300, 0, 0)]
        public void distanceToMinutes_divides_distance_to_go_by_ground_speed(double dtg, double groundSpeed, int minutes)
        {
            var vm = newViewModel();
            vm.data = new flightDataModel { groundSpeed = groundSpeed };
            vm.dtgNm = dtg;
            // 300 nm at 450 kt is 0.667 h, which is 40 minutes; a ground speed of 0 gives 0 and
            // not infinity.
            Assert.Equal(minutes, vm.distanceToMinutes());
        }

        [Theory]
        [InlineData(0, typeof(FSUIPCDataGetter))]
        [InlineData(1, null)]
        public void the_view_model_starts_without_the_SimConnect_assembly(int connectionType, Type getter)
        {
            // The SimConnect DLL must be absent, so this covers starting before the user has
            // copied it from the SDK.
            Assert.False(File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Microsoft.FlightSimulator.SimConnect.dll"));
            Settings.Default.ConnectionType = connectionType;
            try
            {
                // Type 0 gives an FSUIPC getter; type 1 gives no getter at all, rather than an
                // exception, when the DLL is missing.
                Assert.Equal(getter, newViewModel().dataGetter?.GetType());
            }
            finally
            {
                // Settings.Default is shared by every test, so the connection type goes back to 0
                // even if the assert fails.
                Settings.Default.ConnectionType = 0;
            }
        }

        [Fact]
        public void FSUIPC_without_a_simulator_is_not_connected_and_reads_nothing()
        {
            var getter = new FSUIPCDataGetter();
            // The stub's Open throws FSUIPC_ERR_NOFS, so tryConnect is expected to return false;
            // reading afterwards still gives a model holding default values.
            Assert.False(getter.tryConnect());
            var data = getter.getFlightData();
            Assert.Equal(0, data.altitude);
            Assert.False(data.canGetFramerate);
            Assert.Null(data.aircraftType);
        }

        /// <summary>
        /// Sets the Value of a private Offset&lt;T&gt; field found by name. T must be exactly the
        /// field's type, or the cast throws.
        /// </summary>
        private static void setOffset<T>(FSUIPCDataGetter getter, string name, T value)
        {
            ((Offset<T>)typeof(FSUIPCDataGetter).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(getter)).Value = value;
        }

        [Fact]
        public void FSUIPC_heading_corrected_for_wind_past_north_wraps_into_0_to_360()
        {
            var getter = new FSUIPCDataGetter();
            // Heading 2 degrees at 100 kt, wind 20 kt from 90 degrees: the correction of about
            // 11.5 degrees goes past north.
            setOffset(getter, "headingOffset", (int)(2 / 360d * 65536 * 65536));
            setOffset(getter, "iasOffset", 100 * 128);
            setOffset(getter, "windSpdOffset", (short)20);
            setOffset(getter, "windDirOffset", (short)16384);
            // The stand-in never finds a simulator, so its connection is marked open here.
            typeof(FSUIPCConnection).GetProperty("IsOpen").SetValue(null, true);
            flightDataModel data;
            try
            {
                data = getter.getFlightData();
            }
            finally
            {
                // Closes in finally so the IsOpen set above does not carry into other tests if the
                // read throws.
                getter.closeConnection();
            }
            Assert.InRange(data.heading, 350, 351);
        }
    }
}
