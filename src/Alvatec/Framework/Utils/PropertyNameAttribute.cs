/*
 * Defines an attribute that attaches display metadata to a member: a name and description fixed at
 * construction, an index, and settable category, warning texts, flight and visibility flags.
 */
using System;

namespace Alvatec.Framework.Utils {
	/// <summary>
	/// AllowMultiple lets one member carry several of these attributes, and Inherited = false keeps
	/// them from passing to derived members.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
	public class PropertyNameAttribute : Attribute
	{
		private readonly string name;
		private readonly string description;
		/// <summary>
		/// CanEdit defaults to true and neither constructor sets it.
		/// </summary>
		public bool CanEdit { get; set; } = true;

		/// <summary>
		/// CanShow always starts true; only a setter can hide the property.
		/// </summary>
		public PropertyNameAttribute(string name, string description, int index, string category, string disableWarning = "", string enableWarning = "", bool enabledInFlight = true, string disabledReason = "not available") {
			this.name = name;
			this.description = description;
			this.Index = index;
			this.Category = category;
			this.DisableWarning = disableWarning;
			this.EnableWarning = enableWarning;
			this.CanShow = true;
			this.EnabledInFlight = enabledInFlight;
			this.DisabledReason = disabledReason;
		}

		/// <summary>
		/// Shorthand that places the property in the "General" category with default warnings.
		/// </summary>
		public PropertyNameAttribute(string name, string description = "", int group = 0) : this(name, description, group, "General") {
		}

		public string Name
		{
			get { return name; }
		}

		public string Description
		{
			get { return description;}
		}

		/// <summary>
		/// Index is set only by a constructor; the shorthand constructor passes its group argument
		/// here, so group 2 gives Index 2.
		/// </summary>
		public int Index { get; private set; }
		public string Category { get; set; }
		public string DisableWarning { get; set; }
		public string EnableWarning { get; set; }
		public bool EnabledInFlight { get; set; }
		public string DisabledReason { get; set; }
		public bool CanShow { get; set; }
	}
}
