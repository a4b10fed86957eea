/*
 * Formats a coordinate's magnitude as degree, minute and second rationals; the sign is dropped.
 * Example: 12.5 gives "12/1,30/1,0/1000".
 */
using System.Text;

namespace Alvatec.Framework
{
    public class CoordinateUtils
    {
        public static string DecimalToDMS(double coord)
        {
            StringBuilder builder = new StringBuilder();
            coord = coord > 0 ? coord : -coord;
            builder.Append((int)coord).Append("/1,");
            coord = (coord % 1) * 60.0;
            builder.Append((int)coord).Append("/1,");
            // Seconds are kept in thousandths by scaling the remaining fraction by 60000.
            coord = (coord % 1) * 60000.0;
            builder.Append((int)coord).Append("/1000");
            return builder.ToString();
        }
    }
}
