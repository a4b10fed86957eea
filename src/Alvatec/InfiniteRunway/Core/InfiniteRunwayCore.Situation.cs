using System;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The situation the player sets up in the menus and flies (aircraft, start location, time,
    /// weather); it is kept with the settings.
    /// </summary>
    public partial class InfiniteRunwayCore
    {
        public Situation RunSituation
        {
            get { return ApplicationSettings.Instance.Situation; }
            set { ApplicationSettings.Instance.Situation = value; }
        }

        public Situation CurrentSituation => RunSituation;

        partial void InitializeSituation()
        {
            if (RunSituation == null)
                RunSituation = new Situation();
            // A situation without weather (a new one) starts in the default weather.
            if (RunSituation.Weather == null)
                ResetWeatherAndTimeConditions();
        }

        /// <summary>
        /// Sets the situation's weather back to the default and its time to the game's time.
        /// </summary>
        public void ResetWeatherAndTimeConditions()
        {
            CurrentSituation.Weather = new WeatherState();
            CurrentSituation.LocalTime = TimeController.LocalGameTime;
        }

        /// <summary>
        /// Ends the flight, its aircraft gone, and goes back to the main menu; the situation flown
        /// is kept with the settings; ended runs after.
        /// </summary>
        public void EndGame(Action ended)
        {
            DestroyAircraft();
            GameState = GameState.MainMenu;
            IsPaused = false;
            InfiniteRunwayGame.Instance?.SaveSettings();
            ended?.Invoke();
        }

        public void ExitGame()
        {
            EndGame(null);
        }
    }
}
