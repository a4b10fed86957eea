namespace Alvatec.RenleLix.Native.Core
{
    /// <summary>
    /// The cabin buzzer: each ding counts up its variable, and the cockpit sound chimes once per count.
    /// </summary>
    public static class Buzzer
    {
        public static void Ding(string name)
        {
            lock (UserAircraft.Instance.Variables)
            {
                Variable variable = UserAircraft.Instance.GetVariable(name);
                UserAircraft.Instance.SetVariableValue(name, (variable == null ? 0 : variable.Value) + 1);
            }
        }
    }
}
