/*
 * Supplies a fixed catalogue of remark entries, each with a short display name and a longer
 * phrase. The constructor builds the catalogue, and callers then read or toggle entries through
 * Properties.
 */
namespace Alvatec.InfiniteRunway
{
    public class ATISRemarks
    {
		public ATISRemark[] Properties { get; set; }

		public ATISRemarks()
		{
			// Every new instance gets its own array of sixteen entries. The first three set
			// IsNotam; the thirteen after them leave it false. All sixteen start with Selected
			// false, so each instance begins with nothing chosen.
			this.Properties = new ATISRemark[] {
				new ATISRemark() { Name="Event", SynthesizableString="event in progress, expect delays", IsNotam=true },
				new ATISRemark() { Name="Size Restrictions", SynthesizableString="aircraft size restrictions in effect", IsNotam=true },
				new ATISRemark() { Name="Low visibility", SynthesizableString="low visibility, use caution", IsNotam=true },
				
				//General
				new ATISRemark() { Name="No intersection dept.", SynthesizableString="no intersection departures" },
				new ATISRemark() { Name="No pattern work", SynthesizableString="no pattern work allowed" },
				new ATISRemark() { Name="Flow control", SynthesizableString="flow control in effect" },
				new ATISRemark() { Name="Long taxi", SynthesizableString="expect long taxi times" },
				new ATISRemark() { Name="Gate Hold", SynthesizableString="gate hold in effect" },
				new ATISRemark() { Name="No Light Aircraft", SynthesizableString="no light aircraft accepted at this time" },
				new ATISRemark() { Name="Rolling dpt", SynthesizableString="rolling departures only" },
				new ATISRemark() { Name="FPL Required", SynthesizableString="file flight plan prior to contacting ATC" },
				new ATISRemark() { Name="Straight out dept", SynthesizableString="straight out departures only" },
				new ATISRemark() { Name="Mult. Freq. In Use", SynthesizableString="multiple frequencies in use" },
				new ATISRemark() { Name="Check Forum", SynthesizableString="check forum for event information" },
				new ATISRemark() { Name="SID/STAR Use Rcmd", SynthesizableString="use of Departure and Arrival procedures recommended" },
				new ATISRemark() { Name="SID/STAR Use Req", SynthesizableString="use of Departure and Arrival procedures required" }
			};
		}

		
    }

	public class ATISRemark
	{
		public string Name { get; set; }
		/// <summary>
		/// Full phrase text, kept separate from the abbreviated Name shown beside it.
		/// </summary>
		public string SynthesizableString { get; set; }
		public bool Selected { get; set; }

		/// <summary>
		/// The setter is internal, so code outside this assembly can read the flag but not change
		/// it; in the shown code only the first three catalogue entries set it.
		/// </summary>
		public bool IsNotam { get; internal set; }
	}
}
