/*
 * Declares state for one frequency row: type and ATC name labels, a tune button, an airport, a
 * tuned flag and an update timer. The constructor, Update, Render and click handler have empty
 * bodies, so the arguments are not stored and an instance draws nothing.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
	public class FrequencyInfoItemControl : Grid
	{
		private TextBlock typeTextBlock;
		private TextBlock atcNameTextBlock;
		private Button button;
		private string frequencyInfoString;
		private AirportDefinition locationAirport;
		private ATCEntityType type;
		private float updateTime;
		private bool isTuned;

		public FrequencyInfoItemControl(ATCEntityType type, string username, string frequency, Guid frenquencyID, int index, Coordinate entityLocation)
		{
		}

		protected void UpdateTuneButton()
		{
		}

		public override void Update(float p)
		{
		}

		public override void Render(RenderingContext context)
		{
		}

		private void Button_ButtonClicked(object sender, EventArgs e)
		{
		}
	}
}
