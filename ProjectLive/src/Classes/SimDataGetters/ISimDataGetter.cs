/*
 * Common contract for simulator readers: bridge name, connect check, flight data snapshot, close.
 */
using Project_Live.Models;
namespace Project_Live.Classes.SimDataGetters
{
    public interface ISimDataGetter
    {
        string bridgeName { get; }
        bool tryConnect();
        flightDataModel getFlightData();
        void closeConnection();
    }
}
