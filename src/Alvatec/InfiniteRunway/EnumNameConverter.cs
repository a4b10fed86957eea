/*
 * Value converter type that the enum-valued settings name in their ValueConverter attributes.
 */
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
	public class EnumNameConverter : IAlvatecValueConverter
	{
    }
}
