using System;

namespace Alvatec.InfiniteRunway.Weather
{
    // Wind - Can NOT be derived to avoid duplicate code	
    [Serializable]	// Need for xml serialization
    public class Wind
    {
        /// <summary>
        /// Each field starts with an empty instance so it is never null until a setter replaces it.
        /// </summary>
        private WindDir m_direction = new WindDir();	// direction
        private WindDir m_varDirBeg = new WindDir();	// variable wind direction begin
        private WindDir m_varDirEnd = new WindDir();	// variable wind direction end
        private WindSpeed m_speed = new WindSpeed();	// wind speed
        private WindSpeed m_gust = new WindSpeed();	// wind gust

        public Wind()
        {
        }

        public WindDir Direction { get { return m_direction; } set { m_direction = value; } }
        public WindDir VarDirBeg { get { return m_varDirBeg; } set { m_varDirBeg = value; } }
        public WindDir VarDirEnd { get { return m_varDirEnd; } set { m_varDirEnd = value; } }
        public WindSpeed Speed { get { return m_speed; } set { m_speed = value; } }
        public WindSpeed Gust { get { return m_gust; } set { m_gust = value; } }
    };
}
