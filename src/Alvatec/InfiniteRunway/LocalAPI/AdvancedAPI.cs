/*
 * Plain holders for the local API. APICall names a state by ID and has one value slot per type.
 * State pairs a path with an untyped value. CommandInfo pairs a path with an ID.
 */
namespace Alvatec.InfiniteRunway.LocalAPI
{
    #region API Call
    public class APICall
    {
        public int stateID { get; set; }
        public bool BoolValue { get; set; }
        public int IntValue { get; set; }
        public float FloatValue { get; set; }
        public double DoubleValue { get; set; }
        public string StringValue { get; set; }
        public long LongValue { get; set; }
    }
    #endregion
    
    #region API State
    public class State
    {
        public string Path { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// Only code in this assembly can assign ID; outside callers can only read it.
        /// </summary>
        public int ID { get; internal set; }
    }
    #endregion
    
    #region API Command
    public class CommandInfo
    {
        public string Path { get; set; }
        public int ID { get; internal set; }
    }
    #endregion
}
