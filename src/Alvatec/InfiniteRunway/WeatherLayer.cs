/*
 * Pairs a precipitation value with the descriptor that qualifies it.
 */
namespace Alvatec.InfiniteRunway {
  public class WeatherLayer {
    public Precipitation Precipitation { get; set; }
    public PrecipitationDescriptor Descriptor { get; set; }
  }
}
