using System.Text;
using Alvatec.RenleLix.Data;

#if __IPHONE__
using UIKit;
using Alvatec.iPhone;
#endif

#if __WINDOWS__
using System.Windows;
#endif

namespace Alvatec.InfiniteRunway
{
    class MetersToKilometersConverter : IAlvatecValueConverter
    {
    }

    public class MetersPerSecondToKnotsConverter : IAlvatecValueConverter
    {
    }

    class DistanceConverter : IAlvatecValueConverter
    {
    }

    class TurbulenceToTextConverter : IAlvatecValueConverter
    {
    }

    public class TrackConverter : IAlvatecValueConverter
    {
        static System.Text.StringBuilder cache = new System.Text.StringBuilder();
    }

    public class DistanceNauticalConverter : IAlvatecValueConverter
    {
        static System.Text.StringBuilder cache = new System.Text.StringBuilder();
    }

    public class TimeConverter : IAlvatecValueConverter
    {
        static System.Text.StringBuilder cache = new System.Text.StringBuilder();
    }

    public class CrossTrackConverter : IAlvatecValueConverter
    {
        static System.Text.StringBuilder cache = new System.Text.StringBuilder();
    }
}
