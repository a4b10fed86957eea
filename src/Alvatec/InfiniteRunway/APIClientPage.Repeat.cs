/*
 * Gathers API servers announced over broadcast into a list and shows them in a data grid. The
 * DataReceived handler reads the server info from the receiver's state and adds it unless a server
 * with the same MAC address is already listed. It then rebinds and redraws the clients grid. The
 * servers list is created in the constructor and is the grid's item source.
 */
using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Alvatec.PRIRETRO;
using Microsoft.Xna.Framework.Input.Touch;

namespace Alvatec.InfiniteRunway
{
    public class APIClientPage : PageBase
    {
        DataGrid itemsDataGrid;
        TextBlock connectionStatusTextBlock;
        Grid clientListGrid;
        Grid connectedGrid;

        DataGrid clientsDataGrid;

        Button connectButton;

        /// <summary>
        /// Starts false; the data handler only processes broadcasts while it stays false.
        /// </summary>
        bool serverInfoReceived = false;

        BroadcastReceiver broadcastReceiver;

        __Instrument currentInstrument;

        List<APIServerInfo> servers;

        /// <summary>
        /// Record of one instrument's name, IP, path, index and whether the aircraft has it; every
        /// property is write-only.
        /// </summary>
        class __Instrument
        {

            string name;
            string ip;
            string path;
            int index;

            bool aircraftInstrumentAvailable;

            public string InstrumentName
            {
                set
                {
                    name = value;
                }
            }

            public string IP
            {
                set
                {
                    ip = value;
                }
            }

            public string Path
            {
                set
                {
                    path = value;
                }
            }

            public int Index
            {
                set
                {
                    index = value;
                }
            }

            public bool AvailableInAircraft
            {
                set
                {
                    aircraftInstrumentAvailable = value;
                }
            }
        }


        __Instrument CurrentInstrument
        {
            set
            {

            }
        }


        public APIClientPage() : base()
        {
            servers = new List<APIServerInfo>();
        }

        private void ConnectButton_ButtonClicked(object sender, EventArgs e)
        {

        }

        void BroadcastReceiver_DataReceived(object sender, EventArgs e)
        {
            if (!serverInfoReceived && serverInfoReceived == false)
            {

                // The sender is cast with as, so the handler expects to be raised by a
                // BroadcastReceiver; the server info comes from its current state.
                var serverInfo = (sender as BroadcastReceiver).State.ServerInfo;
                bool found = false;

                foreach (var oServer in servers)
                {

                    // Servers are matched by MacAddress alone; the loop keeps going after a match.
                    if (oServer.MacAddress != serverInfo.MacAddress) continue;

                    found = true;
                }

                // Only a new MAC address is added, so a repeat broadcast from a known server keeps
                // its first entry unchanged.
                if (found == false) servers.Add(serverInfo);

                // The grid is rebound to the same list and redrawn on every broadcast, even when
                // nothing was added.
                clientsDataGrid.ItemsSource = servers;
                clientsDataGrid.Redraw();
            }
        }

        private void OkButton_ButtonClicked(object sender, EventArgs e)
        {
        }

        public override void Udpate(float dt)
        {
        }

        private void RegisterStates()
        {
        }
        public override void Render(RenderingContext renderingContext)
        {
            base.Render(renderingContext);
        }


    }


}
