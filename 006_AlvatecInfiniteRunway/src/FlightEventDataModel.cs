namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Row model for the event table. The properties can only be written; the values are kept in
	/// private fields.
	/// </summary>
	public class FlightEventDataModel
	{

		private string date;
		public string Date {
			set { date = value; }
		}

		private string eventType;
		public string EventType {
			set { eventType = value; }
		}

		private string details;
		public string Details { 
			set { details = value; }
		}

		public FlightEventDataModel () {
			
		}

	}
}
