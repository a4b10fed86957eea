/*
 * Declares a class whose only member is an empty constructor.
 */
namespace FMOD
{
	public class EventCallback
	{
		public EventCallback()
	    {
	    }
	}
}
