/*
 * Reads flight data from the simulator over SimConnect, driven by window messages. A 500 ms
 * connect timer creates one SimConnect bound to the main window's handle and hooks WndProc, so
 * SimConnect's notifications are pumped on the UI thread and raise the handlers here. The
 * connection counts as open only when the open event arrives; that event registers each pending
 * variable. A 20 ms read timer then requests every variable whose last reply has arrived, and the
 * data handler writes each reply into one shared flightDataModel that getFlightData returns while
 * connected. Close, quit and aircraft-loaded events tear the connection down and mark every
 * variable pending again.
 */
using Microsoft.FlightSimulator.SimConnect;
using Project_Live.Models;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Timers;
using System.Windows;
using System.Windows.Interop;

namespace Project_Live.Classes.SimDataGetters
{
    /// <summary>
    /// One simulation variable to read: its name and units, the definition and request ids it uses
    /// with SimConnect, its last value, and flags tracking registration and replies.
    /// </summary>
    public class SimvarRequest
    {
        /// <summary>
        /// Dummy marks a string variable, which RegisterToSimConnect registers with a string layout
        /// instead of a double.
        /// </summary>
        public DEFINITION eDef = DEFINITION.Dummy;
        public REQUEST eRequest;

        public string sName { get; set; }

        public string sUnits { get; set; }

        /// <summary>
        /// Last value received: a double for numeric variables, a StrStruct for string ones.
        /// </summary>
        public object dValue { get; set; } = 0d;

        /// <summary>
        /// True while the request is unregistered or awaiting a reply; the read timer only sends
        /// requests where this is false, and a reply clears it.
        /// </summary>
        public bool bPending = true;

        /// <summary>
        /// Set by each read tick that finds the request still waiting and by close; cleared
        /// together with bPending.
        /// </summary>
        public bool bStillPending { get; set; }

        public SimvarRequest() { }
    }

    public class MSFSDataGetter : ISimDataGetter
    {
        public string bridgeName { get; } = "SimConnect";

        /// <summary>
        /// Message id given to SimConnect for its notifications; WndProc acts only on this id.
        /// </summary>
        private const int WM_USER_SIMCONNECT = 0x0402;

        /// <summary>
        /// Null until a connect tick creates it and set back to null on close, so uses outside
        /// connectSim check it first.
        /// </summary>
        private SimConnect simconnect;
        /// <summary>
        /// Set by the open event on the UI thread and read by the timers' pool threads.
        /// </summary>
        private volatile bool isConnected;
        /// <summary>
        /// Keeps WndProc hooked to the main window only once across reconnects.
        /// </summary>
        private bool registered;
        /// <summary>
        /// Held by the connect tick that is connecting, so ticks do not overlap.
        /// </summary>
        private readonly object connectLock = new object();

        /// <summary>
        /// Every 20 ms sends the next read of each answered request; System.Timers.Timer raises
        /// Elapsed on pool threads.
        /// </summary>
        private Timer readTimer = new Timer(20d);
        /// <summary>
        /// Every 500 ms tries to connect until the open event arrives.
        /// </summary>
        private Timer connectTimer = new Timer(500d);

        /// <summary>
        /// Single snapshot mutated in place by the SimConnect handlers and returned as-is by
        /// getFlightData.
        /// </summary>
        private flightDataModel curFlightDataModel = new flightDataModel();

        private SIMCONNECT_SIMOBJECT_TYPE m_eSimObjectType;
        private uint m_iObjectIdRequest;
        private uint m_iCurrentDefinition = 1;
        private uint m_iCurrentRequest;

        /// <summary>
        /// Previous height above ground and its time, used to turn successive GROUND ALTITUDE
        /// replies into a vertical rate in ft/min.
        /// </summary>
        private double prevGndAlt;
        private DateTime prevGndAltReq;
        private double gndAltVspd;

        /// <summary>
        /// Each object id seen in a data reply, stored once.
        /// </summary>
        public List<uint> lObjectIDs { get; private set; } = new List<uint>();

        public List<SimvarRequest> lSimvarRequests { get; private set; } = new List<SimvarRequest>();

        public bool bObjectIDSelectionEnabled { get; set; }

        public SimvarRequest oSelectedSimvarRequest { get; set; }

        public SIMCONNECT_SIMOBJECT_TYPE eSimObjectType
        {
            get
            {
                return m_eSimObjectType;
            }
            set
            {
                m_eSimObjectType = value;
                // Any type other than the user aircraft turns on filtering of replies by
                // iObjectIdRequest.
                bObjectIDSelectionEnabled = m_eSimObjectType != SIMCONNECT_SIMOBJECT_TYPE.USER;
                // Clearing the pending flags makes the next read tick send every request again for
                // the new selection.
                ClearRequestsPendingState();
            }
        }

        public uint iObjectIdRequest
        {
            get
            {
                return m_iObjectIdRequest;
            }
            set
            {
                m_iObjectIdRequest = value;
                // Marking all requests answered lets the next read tick request data for the newly
                // chosen object.
                ClearRequestsPendingState();
            }
        }

        public MSFSDataGetter()
        {
            // Each entry is a variable name and its SimConnect units; each becomes one request
            // with its own ids.
            Dictionary<string, string> requests = new Dictionary<string, string>();
            requests.Add("GROUND VELOCITY", "Knots");
            requests.Add("AIRSPEED INDICATED", "Knots");
            requests.Add("PLANE ALTITUDE", "Feet");
            requests.Add("PLANE HEADING DEGREES MAGNETIC", "Radians");
            requests.Add("ZULU TIME", "Seconds");
            requests.Add("PLANE LATITUDE", "Radians");
            requests.Add("PLANE LONGITUDE", "Radians");
            requests.Add("VERTICAL SPEED", "Feet per second");
            requests.Add("SIM ON GROUND", "Bool");
            // Null units mark a string value
            requests.Add("ATC MODEL", null);
            requests.Add("GROUND ALTITUDE", "Meters");

            foreach (KeyValuePair<string, string> request in requests)
            {
                // No connection exists yet, so each request starts pending and is registered when
                // the open event arrives.
                AddRequest(request.Key, request.Value);
            }

            // The timers start at once; until a connection exists the read tick sends nothing,
            // since every request is still pending and simconnect is null.
            readTimer.Start();
            readTimer.Elapsed += ReadTimer_Elapsed;
            connectTimer.Start();
            connectTimer.Elapsed += connectTick;
        }

        /// <summary>
        /// Gets the main window handle on the UI thread and hooks WndProc the first time; returns
        /// null when there is no WPF application, the window has no presentation source yet, or
        /// anything throws, and the connect tick then retries.
        /// </summary>
        private IntPtr? getHandleAndRegisterInterop()
        {
            try
            {
                if (Application.Current == null)
                {
                    return null;
                }
                // Dispatcher.Invoke blocks the timer thread until the UI thread has run the
                // lambda, because the window's HwndSource belongs to that thread.
                return Application.Current.Dispatcher.Invoke<IntPtr?>(() =>
                {
                    try
                    {
                        HwndSource source = (HwndSource)PresentationSource.FromVisual(Application.Current.MainWindow);
                        if (source == null)
                        {
                            return null;
                        }
                        if (!registered)
                        {
                            source.AddHook(WndProc);
                            registered = true;
                        }
                        return source.Handle;
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                });
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs on the UI thread for each message to the main window; only the SimConnect message
        /// id pumps queued SimConnect messages, which raises the handlers below on this thread.
        /// </summary>
        private IntPtr WndProc(IntPtr hWnd, int iMsg, IntPtr hWParam, IntPtr hLParam, ref bool bHandled)
        {
            try
            {
                if (iMsg == WM_USER_SIMCONNECT)
                {
                    ReceiveSimConnectMessage();
                }
            }
            catch (Exception)
            {
                // A failing receive drops the connection so the next connect tick builds a new
                // one.
                closeConnection();
            }
            // bHandled is left unchanged, so the window still processes the message normally.
            return IntPtr.Zero;
        }

        public void ReceiveSimConnectMessage()
        {
            // Dispatches any waiting SimConnect messages to the subscribed handlers; does nothing
            // when there is no connection.
            simconnect?.ReceiveMessage();
        }

        private void connectTick(object sender, ElapsedEventArgs e)
        {
            // Only the open event marks the connection open, and a tick that finds another still
            // connecting leaves it to that one.
            if (isConnected || !System.Threading.Monitor.TryEnter(connectLock))
            {
                return;
            }
            try
            {
                connectSim();
            }
            finally
            {
                // Releases the lock even if connectSim throws something other than COMException.
                System.Threading.Monitor.Exit(connectLock);
            }
        }

        /// <summary>
        /// Creates one SimConnect tied to the main window and subscribes its handlers; returns true
        /// only when already open, since opening completes later in Simconnect_OnRecvOpen.
        /// </summary>
        private bool connectSim()
        {
            if (isConnected)
            {
                return true;
            }
            try
            {
                IntPtr? handle = getHandleAndRegisterInterop();
                if (!handle.HasValue)
                {
                    return false;
                }
                // A connection still waiting for its open event is kept, not replaced.
                if (simconnect != null)
                {
                    return false;
                }
                // The window handle and message id tell SimConnect where to post notifications,
                // which WndProc then pumps.
                simconnect = new SimConnect("IxmeRix Studio", handle.Value, WM_USER_SIMCONNECT, null, 0);

                simconnect.OnRecvOpen += Simconnect_OnRecvOpen;
                simconnect.OnRecvQuit += Simconnect_OnRecvQuit;
                simconnect.OnRecvException += Simconnect_OnRecvException;
                simconnect.OnRecvSimobjectDataBytype += Simconnect_OnRecvSimobjectDataBytype;

                // FRAME drives the frame-rate handler, and AircraftLoaded arrives as a filename
                // event that restarts the connection.
                simconnect.SubscribeToSystemEvent(EVENT.FRAME, "Frame");
                simconnect.SubscribeToSystemEvent(EVENT.AIRCRAFTLOADED, "AircraftLoaded");
                simconnect.OnRecvEventFrame += Simconnect_OnRecvEventFrame;
                simconnect.OnRecvEventFilename += Simconnect_OnRecvEventFilename;

                // The connection counts as open once the simulator answers
                return false;
            }
            catch (COMException)
            {
                // The SimConnect constructor throws COMException when no simulator answers; the
                // next tick tries again.
                return false;
            }
        }

        /// <summary>
        /// Connecting happens on the timer, so this only reports whether the open event has
        /// arrived.
        /// </summary>
        public bool tryConnect()
        {
            return isConnected;
        }

        public void closeConnection()
        {
            // Cleared first so getFlightData returns empty models and connect ticks start trying
            // again.
            isConnected = false;
            if (simconnect != null)
            {
                try
                {
                    simconnect.UnsubscribeFromSystemEvent(EVENT.FRAME);
                    simconnect.UnsubscribeFromSystemEvent(EVENT.AIRCRAFTLOADED);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // A broken connection cannot unsubscribe, and is released all the same.
                    simconnect.Dispose();
                    simconnect = null;
                }
            }
            // Every request is marked pending so the next open event registers it again on the new
            // connection.
            foreach (SimvarRequest oSimvarRequest in lSimvarRequests)
            {
                oSimvarRequest.bPending = true;
                oSimvarRequest.bStillPending = true;
            }
        }

        /// <summary>
        /// Sends a new request only for variables whose previous reply has arrived; those still
        /// waiting are flagged as still pending.
        /// </summary>
        private void ReadTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            foreach (SimvarRequest oSimvarRequest in lSimvarRequests)
            {
                if (!oSimvarRequest.bPending)
                {
                    simconnect?.RequestDataOnSimObjectType(oSimvarRequest.eRequest, oSimvarRequest.eDef, 0, m_eSimObjectType);
                    oSimvarRequest.bPending = true;
                }
                else
                {
                    oSimvarRequest.bStillPending = true;
                }
            }
        }

        /// <summary>
        /// Returns the shared live model while connected, so callers see later updates to that same
        /// object; otherwise returns a fresh empty model.
        /// </summary>
        public flightDataModel getFlightData()
        {
            if (!isConnected)
            {
                return new flightDataModel();
            }
            return curFlightDataModel;
        }

        private void Simconnect_OnRecvEventFilename(SimConnect sender, SIMCONNECT_RECV_EVENT_FILENAME data)
        {
            // A new aircraft was loaded, so the connection is set up again
            closeConnection();
            // With isConnected false and simconnect null after close, this builds a new connection
            // at once instead of waiting for the next tick.
            connectSim();
        }

        private void Simconnect_OnRecvEventFrame(SimConnect sender, SIMCONNECT_RECV_EVENT_FRAME data)
        {
            curFlightDataModel.canGetFramerate = true;
            // The float frame rate is truncated, e.g. 59.8 becomes 59.
            curFlightDataModel.simFrameRate = (int)data.fFrameRate;
        }

        /// <summary>
        /// Marks the connection open and registers each request still pending; a registered request
        /// has bPending false, so the read timer starts requesting it.
        /// </summary>
        private void Simconnect_OnRecvOpen(SimConnect sender, SIMCONNECT_RECV_OPEN data)
        {
            isConnected = true;
            foreach (SimvarRequest oSimvarRequest in lSimvarRequests)
            {
                if (oSimvarRequest.bPending)
                {
                    oSimvarRequest.bPending = !RegisterToSimConnect(oSimvarRequest);
                    oSimvarRequest.bStillPending = oSimvarRequest.bPending;
                }
            }
        }

        private void Simconnect_OnRecvQuit(SimConnect sender, SIMCONNECT_RECV data)
        {
            closeConnection();
        }

        private void Simconnect_OnRecvException(SimConnect sender, SIMCONNECT_RECV_EXCEPTION data)
        {
            // Only logs the exception code; connection and request state are left as they are.
            Console.Write(data.dwException);
        }

        /// <summary>
        /// Matches a reply to its request by request id, skipping other objects when object
        /// selection is on; clearing the flags lets the next read tick request that variable again.
        /// </summary>
        private void Simconnect_OnRecvSimobjectDataBytype(SimConnect sender, SIMCONNECT_RECV_SIMOBJECT_DATA_BYTYPE data)
        {
            uint iRequest = data.dwRequestID;
            uint iObject = data.dwObjectID;
            if (!lObjectIDs.Contains(iObject))
            {
                lObjectIDs.Add(iObject);
            }
            foreach (SimvarRequest oSimvarRequest in lSimvarRequests)
            {
                if (iRequest != (uint)oSimvarRequest.eRequest)
                {
                    continue;
                }
                if (bObjectIDSelectionEnabled && iObject != m_iObjectIdRequest)
                {
                    continue;
                }

                oSimvarRequest.bPending = false;
                oSimvarRequest.bStillPending = false;

                if (oSimvarRequest.sUnits != null)
                {
                    // Numeric definitions are registered as a single double, so dwData[0] unboxes
                    // to double.
                    double dValue = (double)data.dwData[0];
                    oSimvarRequest.dValue = dValue;
                    switch (oSimvarRequest.sName)
                    {
                        case "GROUND VELOCITY":
                            curFlightDataModel.groundSpeed = dValue;
                            break;
                        case "AIRSPEED INDICATED":
                            curFlightDataModel.airSpeed = dValue;
                            break;
                        case "PLANE ALTITUDE":
                            curFlightDataModel.altitude = dValue;
                            break;
                        case "PLANE HEADING DEGREES MAGNETIC":
                            curFlightDataModel.heading = toDeg(dValue);
                            break;
                        case "ZULU TIME":
                            // Seconds since midnight split into parts, e.g. 45296.7 gives 12 h, 34
                            // min, 56 s.
                            int hours = (int)(dValue / 3600d);
                            int minutes = (int)(dValue % 3600d / 60d);
                            int seconds = (int)(dValue % 60d);
                            curFlightDataModel.simHour = hours;
                            curFlightDataModel.simMinute = minutes;
                            curFlightDataModel.simSecond = seconds;
                            break;
                        case "PLANE LATITUDE":
                            curFlightDataModel.planeLat = toDeg(dValue);
                            break;
                        case "PLANE LONGITUDE":
                            curFlightDataModel.planeLong = toDeg(dValue);
                            break;
                        case "VERTICAL SPEED":
                            // Feet per second to feet per minute, e.g. -10 becomes -600.
                            curFlightDataModel.vSpeed = dValue * 60d;
                            break;
                        case "SIM ON GROUND":
                            // Counts as on ground when the value is within 0.1 of 1.
                            curFlightDataModel.onGround = Math.Abs(dValue - 1d) < 0.1;
                            break;
                        case "GROUND ALTITUDE":
                            // Height above ground in feet
                            double heightAboveGround = curFlightDataModel.altitude - dValue * 3.28084;
                            DateTime now = DateTime.Now;
                            // Samples within the same tick are skipped, which avoids dividing by
                            // zero; the first sample is measured against tick 0 and gives a rate
                            // near zero.
                            if (now.Ticks != prevGndAltReq.Ticks)
                            {
                                // Feet per tick scaled to feet per minute
                                gndAltVspd = (heightAboveGround - prevGndAlt) / (now.Ticks - prevGndAltReq.Ticks) * 6e+08;
                                prevGndAlt = heightAboveGround;
                                prevGndAltReq = DateTime.Now;
                                if (!curFlightDataModel.onGround)
                                {
                                    // Updated only while airborne, so after touchdown it keeps the
                                    // last airborne rate; e.g. a 5 ft drop over 0.5 s (5,000,000
                                    // ticks) gives -600.
                                    curFlightDataModel.landingrate = gndAltVspd;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // String definitions are registered as StrStruct, so the reply unboxes to it.
                    StrStruct result = (StrStruct)data.dwData[0];
                    oSimvarRequest.dValue = result;
                    if (oSimvarRequest.sName == "ATC MODEL")
                    {
                        curFlightDataModel.aircraftType = result.value;
                    }
                }
            }
        }

        /// <summary>
        /// e.g. π/2 gives 90.
        /// </summary>
        private static double toDeg(double rad)
        {
            return rad * 180d / Math.PI;
        }

        /// <summary>
        /// Marks every request answered so the next read tick sends each one again.
        /// </summary>
        private void ClearRequestsPendingState()
        {
            foreach (SimvarRequest oSimvarRequest in lSimvarRequests)
            {
                oSimvarRequest.bPending = false;
                oSimvarRequest.bStillPending = false;
            }
        }

        /// <summary>
        /// Assigns the next definition and request ids, and both counters advance for every
        /// variable; null units, or units containing "string" in any case, make a string request
        /// that uses the Dummy definition.
        /// </summary>
        private void AddRequest(string _sSimvarName, string _sUnits)
        {
            bool isString = _sUnits == null || _sUnits.ToLower().Contains("string");
            SimvarRequest oSimvarRequest = new SimvarRequest
            {
                eDef = isString ? DEFINITION.Dummy : (DEFINITION)m_iCurrentDefinition,
                eRequest = (REQUEST)m_iCurrentRequest,
                sName = _sSimvarName,
                sUnits = _sUnits
            };
            // Without a connection registration fails, so the request stays pending until the open
            // event registers it.
            oSimvarRequest.bPending = !RegisterToSimConnect(oSimvarRequest);
            oSimvarRequest.bStillPending = oSimvarRequest.bPending;
            lSimvarRequests.Add(oSimvarRequest);
            m_iCurrentDefinition++;
            m_iCurrentRequest++;
        }

        /// <summary>
        /// Adds the variable to its data definition as a 64-bit float or a 64-character string and
        /// registers the matching struct for replies; returns false only when there is no
        /// connection, and exceptions from SimConnect are not caught here.
        /// </summary>
        private bool RegisterToSimConnect(SimvarRequest _oSimvarRequest)
        {
            if (simconnect == null)
            {
                return false;
            }
            if (_oSimvarRequest.eDef != DEFINITION.Dummy)
            {
                simconnect.AddToDataDefinition(_oSimvarRequest.eDef, _oSimvarRequest.sName, _oSimvarRequest.sUnits, SIMCONNECT_DATATYPE.FLOAT64, 0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.RegisterDataDefineStruct<double>(_oSimvarRequest.eDef);
            }
            else
            {
                simconnect.AddToDataDefinition(_oSimvarRequest.eDef, _oSimvarRequest.sName, _oSimvarRequest.sUnits, SIMCONNECT_DATATYPE.STRING64, 0f, SimConnect.SIMCONNECT_UNUSED);
                simconnect.RegisterDataDefineStruct<StrStruct>(_oSimvarRequest.eDef);
            }
            return true;
        }
    }
}
