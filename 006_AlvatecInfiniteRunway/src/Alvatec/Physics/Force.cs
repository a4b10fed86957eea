namespace Alvatec.Physics
{
    /// <summary>
    /// Carries only the type of a physics force; ForceType keeps its default until assigned.
    /// </summary>
    public class Force
    {
        public ForceType ForceType;

        public Force()
        {
        }
    }

}
