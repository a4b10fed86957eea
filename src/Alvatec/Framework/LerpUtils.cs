/*
 * Linear interpolation: from 2 to 6 with dt 0.5 gives 4.
 */
namespace Alvatec.Framework
{

    public class LerpUtils
    {

        public static float Lerp(float from, float to, float dt)
        {
            return from + ((to - from) * dt);
        }

    }

}
