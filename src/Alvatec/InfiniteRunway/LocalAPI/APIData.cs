/*
 * Plain data carriers for the local API. APICall names a state by stateID and offers one slot per
 * value type. State pairs a path with an untyped value and a numeric ID, and CommandInfo pairs a
 * path with an ID. Both ID setters are internal, so only code inside this assembly assigns them.
 */
namespace Alvatec.InfiniteRunway.LocalAPI
{
    public class APICall
    {
        public int stateID { get; set; }

        /// <summary>
        /// Several typed slots exist side by side, and nothing here records which one holds the
        /// value.
        /// </summary>
        public bool BoolValue { get; set; }
        public int IntValue { get; set; }
        public float FloatValue { get; set; }
        public double DoubleValue { get; set; }
        public string StringValue { get; set; }
        public long LongValue { get; set; }

    }

    public class State
    {
        private string statePath;
        private object stateValue;
        private int stateID;

        public string Path { get { return statePath; } set { statePath = value; } }
        /// <summary>
        /// Typed as object, so value types are boxed and readers must cast to the runtime type.
        /// </summary>
        public object Value { get { return stateValue; } set { stateValue = value; } }
        public int ID { get { return stateID; } internal set { stateID = value; } }
    }

    public class CommandInfo
    {
        private string commandPath;
        private int commandIndex;

        public string Path { get { return commandPath; } set { commandPath = value; } }
        public int ID { get { return commandIndex; } internal set { commandIndex = value; } }
    }
}
