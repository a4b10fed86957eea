using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Common base for aircraft subsystems. It gives them property-change notification, an
    /// Initialize hook, a per-frame Update and Dispose.
    /// </summary>
    public class AircraftSubSystemsBase : NotifyPropertyChangedObject, IAircraftSubSystem
    {
        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Backing Field                                                  ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        private IAircraftSystems _aircraftSystems;

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Constructors                                                   ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        public AircraftSubSystemsBase(IAircraftSystems aircraftSystems)
        {
            _aircraftSystems = aircraftSystems;
        }

        /// <summary>
        /// For subsystems made before their systems, which assign AircraftSystems later.
        /// </summary>
        public AircraftSubSystemsBase()
        {
        }

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Initialization                                                 ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        public virtual void Initialize()
        {
        }

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Properties                                                     ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Gets or sets the <see cref="IAircraftSystems"/> implementation.
        /// </summary>
        public IAircraftSystems AircraftSystems
        {
            // Null for a subsystem made without its systems until someone assigns it.
            get { return _aircraftSystems; }
            set { _aircraftSystems = value; }
        }

        //////////////////////////////////////////////////////////////////////////
        ///                                                                    ///
        ///     Update                                                         ///
        ///                                                                    ///
        //////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Runs every physics frame and is used to update the states of the subsystems.
        /// </summary>
        /// <param name="dt">
        /// The physics update time it takes for each frame.
        /// </param>
        public virtual void Update(float dt)
        {
        }

        /// <summary>
        /// Writes the subsystem's value to the flight model's variable of that name and gives the
        /// variable back.
        /// </summary>
        protected Alvatec.RenleLix.Native.Core.Variable UpdateVar(string name, float value)
        {
            Alvatec.RenleLix.Native.Core.UserAircraft.Instance.SetVariableValue(name, value);
            return Alvatec.RenleLix.Native.Core.UserAircraft.Instance.GetVariable(name);
        }

        /// <summary>
        /// Empty by default. Subclasses that hold resources release them here.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
