/*
 * Event arguments for sim services: disciplinary notifications, the active ATC list with its
 * disconnected and new facilities keyed by Guid, frequency tuning confirmations, changes of
 * current frequencies, disconnected entity IDs, and entity info updates. Each class is built with
 * its empty constructor and then filled through its setters. Every payload property has a public
 * setter and a private getter, so code outside the class can set it but not read it.
 */
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
	public class DisciplinaryActionNotificationEventArgs : EventArgs
	{
		public DisciplinaryActionNotification Notification { set; private get; } 

		public DisciplinaryActionNotificationEventArgs() { }
	}

	public class ActiveATCListEventArgs : EventArgs
	{
		public ActiveATCList2 List { set; private get; }
		public Dictionary<Guid, ATCFrequencyInfo> DisconnectedFacilities { set; private get; }
		public Dictionary<Guid, ATCFrequencyInfo> NewFacilities { set; private get; }

		public ActiveATCListEventArgs() { }
	}

	public class ATCFrequencyTuningConfirmationEventArgs : EventArgs
	{
		public FrequencyInfo[] Frequencies { set; private get; }

		public ATCFrequencyTuningConfirmationEventArgs() { }
	}

	public class CurrentFrequenciesChangedEventArgs : EventArgs
	{
		public FrequencyInfo[] PreviousFrequencies { set; private get; }
		public FrequencyInfo[] NewFrequencies { set; private get; }

		public CurrentFrequenciesChangedEventArgs() { }
	}

	public class DisconnectedEntitiesListEventArgs : EventArgs
	{
		public Guid[] IDs { set; private get; }

		public DisconnectedEntitiesListEventArgs() { }
	}

	public class EntityInfoUpdateListEventArgs : EventArgs
	{
		public WorldEntity[] Entities { set; private get; }

		public EntityInfoUpdateListEventArgs() { }
	}
}
