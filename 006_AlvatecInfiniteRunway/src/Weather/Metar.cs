// Class to store and serialize METAR data.

using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.Weather
{
    public class Metar
    {
        public string metarStr = null;
        public string notes = null;

        // METAR string overview
        public string icao = null;
        public string type = null;

        public string remarks = null;
        public string reportMod = null;

        // Temperature+Dewpoint+Humidity
        public Temperature temperature = new Temperature();
        public Temperature dewpoint = new Temperature();
        public Humidity humidity = new Humidity();

        // Pressure
        public Pressure pressure = new Pressure();

        // Precipitation
        public Precipitation precipitation = new Precipitation();

        // Wind
        public Wind wind = new Wind();

        // Visibility
        private const int MaxVisibilityGroup = 3;
        public List<Visibility> visibilityList = new List<Visibility>();

        // Weather
        private const int MaxWeatherGroup = 3;
        public List<Weather> weatherList = new List<Weather>();

        // Clouds
        private const int MaxCloudGroup = 3;
        public List<Clouds> cloudsList = new List<Clouds>();

        // Runway
        private const int MaxRunwayGroup = 4;
        public List<Runway> runwayList = new List<Runway>();

        public Metar()
        {
        }

        public void ClearFields()
        {
            metarStr = null;
            reportMod = null;
            notes = null;

            icao = null;
            type = null;

            temperature = new Temperature();
            dewpoint = new Temperature();
            humidity = new Humidity();

            pressure = new Pressure();

            precipitation = new Precipitation();

            wind = new Wind();

            remarks = null;
            visibilityList.Clear();
            weatherList.Clear();
            cloudsList.Clear();
            runwayList.Clear();
        }

        private void DerivedParameters()
        {
            double t = temperature.Value;
            double td = dewpoint.Value;
            // Relative humidity from temperature and dew point in Celsius using a Magnus form;
            // equal temperature and dew point give 100.
            humidity.Value = 100.0 * Math.Exp(17.625 * td / (243.04 + td)) / Math.Exp(17.625 * t / (243.04 + t));
        }
    }
}
