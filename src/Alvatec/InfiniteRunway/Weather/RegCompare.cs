/*
 * Compiles a regular expression from the given pattern; the match, groups and indexes all start
 * out null.
 */
using System.Text.RegularExpressions;

namespace Alvatec.InfiniteRunway.Weather
{
    class RegCompare
    {
        private Regex m_regex = null;
        private Match m_match = null;

        public string[] groups = null;
        public int[] indexes = null;

        public RegCompare(string regPattern)
        {
            m_regex = new Regex(regPattern);
        }
    }
}
