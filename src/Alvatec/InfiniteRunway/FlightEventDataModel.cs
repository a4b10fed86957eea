namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Row model for the event table. The properties can be read and written; the values are kept in
	/// private fields.
	/// </summary>
	public class FlightEventDataModel
	{

		private string date;
		public string Date {
			get { return date; }
			set { date = value; }
		}

		private string eventType;
		public string EventType {
			get { return eventType; }
			set { eventType = value; }
		}

		private string details;
		public string Details { 
			get { return details; }
			set { details = value; }
		}

		public FlightEventDataModel () {
			
		}

	}
}
