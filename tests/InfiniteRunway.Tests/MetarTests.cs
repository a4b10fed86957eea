/*
 * Decodes METAR weather reports in European and American styles. It checks the parsed wind,
 * visibility, pressure, temperature, weather, clouds and remarks, including conversion to metres
 * and knots.
 */
using System;
using Alvatec.InfiniteRunway.Weather;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class MetarTests
    {
        /// <summary>
        /// The fixed reference time supplies the year and month that the report lacks. The report's
        /// day-time group then sets the rest: 201150Z gives day 20 at 11:50.
        /// </summary>
        static Metar Decode(string text)
        {
            Metar metar = new Metar();
            metar.Decode(text, new DateTime(2024, 5, 20, 12, 0, 0, DateTimeKind.Utc));
            return metar;
        }

        [Fact]
        public void EuropeanReportGivesWindVisibilityAndPressure()
        {
            // 24012G20KT means 240 degrees, 12 kt, gusting 20; 210V270 is the variable range; M03
            // is minus 3; BKN045 is broken cloud at 045 hundreds of feet, read as 4500.
            Metar metar = Decode("METAR EGLL 201150Z 24012G20KT 210V270 6000 -SHRA FEW030 BKN045 12/M03 Q1013");
            Assert.Equal("EGLL", metar.icao);
            Assert.Equal(new DateTime(2024, 5, 20, 11, 50, 0), metar.reportTimeUTC);
            Assert.Equal(240, metar.wind.Direction.Degrees);
            Assert.Equal(12, metar.wind.Speed.Value);
            Assert.Equal(20, metar.wind.Gust.Value);
            Assert.Equal(210, metar.wind.VarDirBeg.Degrees);
            Assert.Equal(270, metar.wind.VarDirEnd.Degrees);
            Assert.Equal(6000, metar.visibilityList[0].Value);
            Assert.Equal(1013, metar.pressure.Value);
            Assert.Equal(12, metar.temperature.Value);
            Assert.Equal(-3, metar.dewpoint.Value);
            Assert.Equal("RA", metar.weatherList[0].Precipitation);
            Assert.Equal("SH", metar.weatherList[0].Descriptor);
            Assert.Equal("BKN", metar.cloudsList[1].Text);
            Assert.Equal(4500, metar.cloudsList[1].Height.Value);
        }

        [Fact]
        public void AmericanReportGivesMilesAndInches()
        {
            // 10 statute miles = 16093.44 m; A2992 = 29.92 inHg; 5 m/s = 18000/1852 kt.
            Metar metar = Decode("KJFK 191851Z 31005MPS 10SM CLR 22/14 A2992 RMK AO2");
            Assert.Equal(new DateTime(2024, 5, 19, 18, 51, 0), metar.reportTimeUTC);
            Assert.Equal(310, metar.wind.Direction.Degrees);
            Assert.Equal(18000.0 / 1852.0, metar.wind.Speed.Value, 6);
            Assert.Equal(16093.44, metar.visibilityList[0].Value, 6);
            Assert.Equal(29.92, metar.pressure.Value, 6);
            Assert.Equal("AO2", metar.remarks);
        }

        [Fact]
        public void VariableWindAndTenKilometresOrMore()
        {
            // 9999 stands for 10 km or more and is read as 10000; VRB gives the direction text Vrb
            // instead of degrees.
            Metar metar = Decode("LFPG 010030Z VRB02KT 9999 NSC 05/05 Q0998");
            Assert.Equal("Vrb", metar.wind.Direction.Text);
            Assert.Equal(10000, metar.visibilityList[0].Value);
            Assert.Equal(998, metar.pressure.Value);
            // Equal temperature and dew point: saturated air.
            Assert.Equal(100, metar.humidity.Value, 6);
        }
    }
}
