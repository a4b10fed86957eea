/*
 * Finds API servers on the local network from broadcast packets, lets the user connect to one,
 * then lists the instruments found in that server's state paths and draws the chosen one across
 * the whole window. The broadcast handler decodes each packet as JSON and merges it into the
 * servers list on the dispatcher, and Udpate drops entries that have not been heard from for 15
 * seconds. Once the API client reports all states ready, Udpate registers the remote states with
 * StateManager and fills the instrument grid a single time. The OK button then creates the
 * selected instrument, and Render scales it to fit the viewport with its aspect ratio kept.
 */
using Alvatec.Framework;
using Alvatec.Framework.Networking;
using Alvatec.PRIRETRO;
using Alvatec.InfiniteRunway.LocalAPI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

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
        bool serverInfoReceived;

        BroadcastReceiver broadcastReceiver = new BroadcastReceiver();

        /// <summary>
        /// Discovered servers, written by the broadcast handler through the dispatcher and pruned
        /// by Udpate; the same list object is the ItemsSource of clientsDataGrid.
        /// </summary>
        List<APIServerInfo> servers = new List<APIServerInfo>();

        public APIClientPage()
        {
            // DPI scaling applies only while the XAML is loaded and is switched back to resolution
            // scaling right after, so only this page's layout is affected.
            UIUtils.ScalingType = ScalingType.Dpi;
            LoadFromXaml("UI/Pages/APIClientPage.xaml");
            UIUtils.ScalingType = ScalingType.Resolution;

            (UIManager.FindControl("backButton") as Button).ButtonClicked += (a, b) => { WindowContainer.Instance.GoBack(null); };
            (UIManager.FindControl("okButton") as Button).ButtonClicked += OkButton_ButtonClicked;

            itemsDataGrid = UIManager.FindControl("itemsDataGrid") as DataGrid;
            connectionStatusTextBlock = UIManager.FindControl("connectionStatusTextBlock") as TextBlock;

            clientListGrid = UIManager.FindControl("clientListGrid") as Grid;
            connectedGrid = UIManager.FindControl("connectedGrid") as Grid;
            clientsDataGrid = UIManager.FindControl("clientsDataGrid") as DataGrid;
            connectButton = UIManager.FindControl("connectButton") as Button;

            clientListGrid.Visibility = true;
            connectedGrid.Visibility = false;

            clientsDataGrid.ShowHeader = true;
            itemsDataGrid.ShowHeader = true;

            
            // Discovery starts as soon as the page is built; each packet arrives as the sender of
            // DataReceived in raw byte form.
            broadcastReceiver.StartListening();
            broadcastReceiver.DataReceived += BroadcastReceiver_DataReceived;

            connectButton.ButtonClicked += ConnectButton_ButtonClicked;
        }

        private void ConnectButton_ButtonClicked(object sender, EventArgs e)
        {
            // With no server selected the click does nothing, and the discovery list stays live.
            var server = clientsDataGrid.SelectedItem as APIServerInfo;

            if (server != null)
            {
                clientListGrid.Visibility = false;
                connectedGrid.Visibility = true;

                // Listening stops here, so the server list is no longer refreshed after a
                // connection is attempted.
                broadcastReceiver.Stop();

                for (int i = 0; i < server.Addresses.Length; i++)
                {
                    // Only addresses with no colon that start with "192" are tried, and Connect is
                    // called for every one that passes; the API port is one above the advertised
                    // port, so a server advertising 8000 is reached on 8001.
                    if (!server.Addresses[i].Contains(':') && server.Addresses[i].StartsWith("192"))
                        InfiniteRunwayGame.Instance.APIClient.Connect(server.Addresses[i], server.Port + 1);
                }
            }
        }

        private void BroadcastReceiver_DataReceived(object sender, EventArgs e)
        {
            var data = (byte[])sender;
            // The packet bytes are read as UTF-8 JSON into an APIServerInfo; a null result ignores
            // the packet.
            APIServerInfo info = Serializer.DeserializeJsonDataContract<APIServerInfo>(Encoding.UTF8.GetString(data));

            if (info != null)
            {
                var localIPs = APIConnectionManager.GetLocalIP();

                // The servers list and grid are changed only inside this dispatcher callback,
                // while the local IP lookup runs on the receiving side before it.
                Dispatcher.BeginInvoke(() =>
                {
                    // Each advertised address is checked in order, and the loop stops at the first
                    // one that equals an IP of this machine; addresses before it have already been
                    // merged by then.
                    for (int i = 0; i < info.Addresses.Length; i++)
                    {
                        // Check if any of our local IPs match this address
                        if (localIPs.Where(x => x == info.Addresses[i]).Any())
                            break;

                        bool found = false;
                        // An existing entry matches when any of its addresses equals the incoming
                        // one by ordinal comparison, and it is then updated in place rather than
                        // duplicated.
                        foreach (var server in servers)
                        {
                            foreach (var ip in server.Addresses)
                            {
                                if (string.Compare(ip, info.Addresses[i]) == 0)
                                {
                                    server.Aircraft = info.Aircraft;
                                    server.Addresses = info.Addresses;
                                    server.DeviceID = info.DeviceID;
                                    server.DeviceName = info.DeviceName;
                                    server.Livery = info.Livery;
                                    server.Port = info.Port;
                                    server.State = info.State;
                                    server.Version = info.Version;
                                    server.LastUpdated = DateTime.UtcNow;
                                    found = true;
                                    break;
                                }
                            }

                            if (found)
                                break;
                        }

                        // The incoming object gets a fresh timestamp, so when it is added as a new
                        // entry its 15-second lifetime starts now.
                        info.LastUpdated = DateTime.UtcNow;
                        if (!found)
                            servers.Add(info);

                        // The selection is saved and put back around the ItemsSource reassignment,
                        // so a refresh does not lose the user's choice.
                        var selectedItem = clientsDataGrid.SelectedItem;
                        clientsDataGrid.ItemsSource = servers;
                        clientsDataGrid.SelectedItem = selectedItem;
                    }
                });
            }
        }

        private void OkButton_ButtonClicked(object sender, EventArgs e)
        {
            if (itemsDataGrid.SelectedItem != null)
            {
                CurrentInstrument = itemsDataGrid.SelectedItem as __Instrument;

                // Get the states for all the inputs of the instrument
                var inputs = InfiniteRunwayGame.Instance.APIClient.States.Where(x => x.Path.StartsWith(CurrentInstrument.Path + "/inputs/")).ToArray();
                List<string> statePaths = new List<string>();

                foreach (var input in inputs)
                    statePaths.Add((string)input.Value);

                // An instrument that is not in the aircraft has no input states, so two temporary
                // states are registered and "__temp/input" is passed twice as the input path.
                if (!CurrentInstrument.AvailableInAircraft)
                {
                    // Instrument does not exist in the aircraft, add mock inputs
                    StateManager.Register("__temp/input/voltage", 50f);
                    StateManager.Register("__temp/input/amp_draw", 1f);

                    statePaths.Add("__temp/input");
                    statePaths.Add("__temp/input");
                }

                InstrumentManager.Create(CurrentInstrument.InstrumentName, CurrentInstrument.Path, statePaths.ToArray());

                // Re-assing states for the instrument to be up-to-date
                var instrumentStates = InfiniteRunwayGame.Instance.APIClient.States.Where(x => x.Path.StartsWith(CurrentInstrument.Path));
                // Only bool and int values are copied into StateManager by state ID here; values
                // of other types are left as they are.
                foreach (var state in instrumentStates)
                {
                    if (state.Value is bool)
                    {
                        StateManager.SetValue((StateHandle)state.ID, (bool)state.Value);
                    }
                    else if (state.Value is int)
                    {
                        StateManager.SetValue((StateHandle)state.ID, (int)state.Value);
                    }
                }
            }
        }

        public override void Udpate(float dt)
        {
            // When an entry is removed, i is decremented so the entry that shifts into slot i is
            // still checked.
            for (int i = 0; i < servers.Count; i++)
            {
                var server = servers[i];

                if (DateTime.UtcNow - server.LastUpdated > TimeSpan.FromSeconds(15))
                {
                    servers.RemoveAt(i);
                    i--;
                }
            }

            // A null ItemsSource acts as a run-once guard: the instrument list is built on the
            // first update after every state is ready, and never again while it is set.
            if (InfiniteRunwayGame.Instance.APIClient.AllStatesReady && itemsDataGrid.ItemsSource == null)
            {
                RegisterStates();

                var instruments = InstrumentManager.GetRegisteredInstruments();
                List<__Instrument> items = new List<__Instrument>();

                for (int i = 0; i < InfiniteRunwayGame.Instance.APIClient.StateInfo.Length; i++)
                {
                    var state = InfiniteRunwayGame.Instance.APIClient.StateInfo[i];

                    if (state.Path != null)
                    {
                        foreach (var instrument in instruments)
                        {
                            // A state path belongs to an instrument when it contains "/name/", and
                            // the single character right after it is parsed as the index. For
                            // example "aircraft/0/systems/gauge/2/value" with instrument "gauge"
                            // gives n = 2 and Path "aircraft/0/systems/gauge/2". Only one digit is
                            // read, and int.Parse throws if that character is not a digit.
                            string search = "/" + instrument + "/";
                            var instrumentIndex = state.Path.IndexOf(search);

                            if (instrumentIndex != -1)
                            {
                                var f = instrumentIndex + search.Length;
                                var n = int.Parse(state.Path[f].ToString());

                                // A state path that appears more than once yields one entry per
                                // instrument name and index pair.
                                if (!items.Where(x => x.InstrumentName == instrument && x.Index == n).Any())
                                {
                                    items.Add(new __Instrument()
                                    {
                                        InstrumentName = instrument,
                                        Path = state.Path.Substring(0, f + 1),
                                        Index = n,
                                        AvailableInAircraft = true,
                                    });
                                }
                            }
                        }
                    }
                }

                // Every registered instrument is also offered once more at index 0 under a made-up
                // systems path, marked as not in the aircraft, so it can be shown even if the
                // aircraft lacks it.
                foreach (var instrument in instruments)
                {
                    items.Add(new __Instrument()
                    {
                        InstrumentName = instrument,
                        Path = "aircraft/0/systems/" + instrument + "/0",
                        Index = 0,
                        AvailableInAircraft = false,
                    });
                }

                itemsDataGrid.ItemsSource = items;

                // The three metadata states are found by exact path and are only used to build the
                // status line.
                var apiVersion = InfiniteRunwayGame.Instance.APIClient.States.Where(x => !string.IsNullOrEmpty(x.Path) && x.Path == "renlelix/api_version").FirstOrDefault().Value;
                var currentUser = InfiniteRunwayGame.Instance.APIClient.States.Where(x => !string.IsNullOrEmpty(x.Path) && x.Path == "renlelix/current_user").FirstOrDefault().Value;
                var appVersion = InfiniteRunwayGame.Instance.APIClient.States.Where(x => !string.IsNullOrEmpty(x.Path) && x.Path == "renlelix/app_version").FirstOrDefault().Value;

                connectionStatusTextBlock.Text = $"Connected - RenleLix {appVersion} - Host: {InfiniteRunwayGame.Instance.APIClient.RemoteHost} - API Version: {apiVersion} - User: {currentUser}";
            }

            base.Udpate(dt);
        }

        /// <summary>
        /// Replaces everything in StateManager with one registration per remote state. The type is
        /// chosen from the boxed value at the time of the call, so states whose value is null or of
        /// some other type are not registered. Each getter calls GetState for that state's ID and
        /// then returns the value held locally, and each setter only writes to that local value.
        /// Each closure captures its own state, because the foreach variable is new for every pass.
        /// </summary>
        void RegisterStates()
        {
            StateManager.ClearAll();
            foreach (var state in InfiniteRunwayGame.Instance.APIClient.States)
            {
                if (state.Value is int)
                {
                    StateManager.Register(state.Path,
                        () =>
                        {
                            InfiniteRunwayGame.Instance.APIClient.GetState(state.ID);
                            return (int)state.Value;
                        }, (value) => { state.Value = value; });
                }
                if (state.Value is float)
                {
                    StateManager.Register(state.Path,
                        () =>
                        {
                            InfiniteRunwayGame.Instance.APIClient.GetState(state.ID);
                            return (float)state.Value;
                        }, (value) => { state.Value = value; });
                }
                if (state.Value is double)
                {
                    StateManager.Register(state.Path,
                        () =>
                        {
                            InfiniteRunwayGame.Instance.APIClient.GetState(state.ID);
                            return (double)state.Value;
                        }, (value) => { state.Value = value; });
                }
                if (state.Value is long)
                {
                    StateManager.Register(state.Path,
                        () =>
                        {
                            InfiniteRunwayGame.Instance.APIClient.GetState(state.ID);
                            return (long)state.Value;
                        }, (value) => { state.Value = value; });
                }
                if (state.Value is bool)
                {
                    StateManager.Register(state.Path,
                        () =>
                        {
                            InfiniteRunwayGame.Instance.APIClient.GetState(state.ID);
                            return (bool)state.Value;
                        }, (value) => { state.Value = value; });
                }
                if (state.Value is string)
                {
                    StateManager.Register(state.Path,
                        () =>
                        {
                            InfiniteRunwayGame.Instance.APIClient.GetState(state.ID);
                            return (string)state.Value;
                        }, (value) => { state.Value = value; });
                }
            }
        }

        /// <summary>
        /// The instrument is drawn over the normal page, on a black fill, only once one has been
        /// chosen with OK.
        /// </summary>
        public override void Render(RenderingContext renderingContext)
        {
            base.Render(renderingContext);

            if (CurrentInstrument != null)
            {
                Microsoft.Xna.Framework.Graphics.Viewport v = InfiniteRunwayGame.Instance.Graphics.GraphicsDevice.Viewport;

                renderingContext.FillRectangle(0, 0, v.Width, v.Height, Color.Black, 0);

                int w;
                int h;

                InstrumentManager.GetInstrumentSize(CurrentInstrument.Path, out w, out h);

                float aspectRatio = (float)w / (float)h;
                float screenAspect = (float)v.Width / (float)v.Height;

                Microsoft.Xna.Framework.Rectangle rect = new Microsoft.Xna.Framework.Rectangle();


                // If the screen is wider than the instrument, the instrument takes the full height
                // and is centred horizontally. For example, a 400x300 instrument (1.33) on a
                // 1920x1080 screen (1.78) gives width round(1080 × 1.33) = 1440 and x = (1920 −
                // 1440) / 2 = 240. Otherwise it takes the full width, with height = width /
                // aspect, and is centred vertically.
                if (screenAspect > aspectRatio)
                {
                    var height = v.Height;
                    var width = (int)Math.Round(height * aspectRatio);


                    // Instrument is narrow but screen is wide

                    // Move screen right to show center of instrument
                    rect = new Microsoft.Xna.Framework.Rectangle((v.Width - width) / 2, 0, width, height);
                }
                else
                {
                    var width = v.Width;
                    var height = (int)Math.Round(width / aspectRatio);

                    // Instrument is squishy but screen is squished
                    rect = new Microsoft.Xna.Framework.Rectangle((v.Width - width) / 2, (v.Height - height) / 2, width, height);
                }


                InstrumentManager.DrawInstrument(CurrentInstrument.Path, renderingContext, rect);
            }
        }

        /// <summary>
        /// Set by the OK button; a non-null value switches Render over to drawing this instrument.
        /// </summary>
        __Instrument CurrentInstrument { get; set; }

        /// <summary>
        /// One row of the instrument grid: Path is the state prefix the instrument is created and
        /// drawn under, and Index is the digit parsed from that path, or 0 for entries not in the
        /// aircraft.
        /// </summary>
        class __Instrument
        {
            public string InstrumentName { get; set; }
            public string Path { get; internal set; }
            public int Index { get; internal set; }
            public bool AvailableInAircraft { get; internal set; }
            public string IP { get; set; } = "unknown";
        }
    }
}
