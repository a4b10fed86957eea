namespace Alvatec.RenleLix.Native.Core
{
    /// <summary>
    /// A named value of the flight model's variable store, as the cockpit and the subsystems read it.
    /// </summary>
    public class Variable
    {
        public Variable(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public float Value { get; set; }
    }
}
