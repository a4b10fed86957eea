/*
 * A Grid that holds a list of FlightDataTextBlock slots. Their data types are kept in a
 * FlightInfoSettings object that is serialised with protobuf-net under a fixed file name.
 * SaveSettings and LoadSettings sit beside a loading flag. slot_DataTypeChanged has the
 * EventHandler signature that FlightDataTextBlock.DataTypeChanged uses.
 */
namespace Alvatec.InfiniteRunway
{
    using System.Runtime.CompilerServices;

    using Alvatec.Framework;
    using Alvatec.RenleLix;
    using Alvatec.RenleLix.Aircraft;
    using Alvatec.RenleLix.UI;
    using Alvatec.InfiniteRunway.Core;
    using Alvatec.InfiniteRunway.Core.States;
    using Microsoft.Xna.Framework.Graphics;
    using ProtoBuf;
    using System.Collections.Generic;
    using Alvatec.InfiniteRunway.UI;

    using System;

    public class FlightInfoControl
        : Grid
    {
        FlightInfoSettings settings;

        const string ATCSettingsFilename = "FlightInfoControlSettings.pbf";
        List<FlightDataTextBlock> flightDataSlots;

        bool loading;

        /// <summary>
        /// ProtoContract marks the class for protobuf-net, which serialises only the members tagged
        /// with ProtoMember.
        /// </summary>
        [ProtoContract]
        public class FlightInfoSettings
        {
            FlightDataType[] slots;

            /// <summary>
            /// ProtoMember(1) gives Slots field number 1 in the protobuf encoding. Saved data is
            /// matched back by that number, so changing it stops earlier saved slots from being
            /// read back.
            /// </summary>
            [ProtoMember(1)]
            public FlightDataType[] Slots
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public FlightInfoSettings()
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Initialize()
            {
            }
        }

        public FlightInfoSettings Settings
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SaveSettings()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void LoadSettings()
        {
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public FlightInfoControl()
        {
        }

        /// <summary>
        /// Has the EventHandler signature, the delegate type of
        /// FlightDataTextBlock.DataTypeChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void slot_DataTypeChanged(object sender, EventArgs e)
        {
        }
    }
}
