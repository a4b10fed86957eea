using System;
using ProtoBuf;

namespace Alvatec.Framework
{
	// This is a type of interpolation which isn't really based on time
	// Instead it's based on some other measurement
	// An example might be lift vs angle of attack
	[ProtoContract]
	public class TableInterpolator
	{
		/// <summary>
		/// table1 must be sorted ascending for the binary search, and table2 must be at least as
		/// long as table1. Entries pair up by index.
		/// </summary>
		protected double[] table1, table2;
		protected double lastValueInTable1, lastValueInTable2;
		protected double firstValueInTable2, firstValueInTable1;
		[ProtoMember(1)]
		public double [] Table1
		{
			get { return table1; }
			// Bounds are cached only once both arrays are set, so protobuf can assign Table1 and
			// Table2 in either order.
			set { table1 = value; if( table1!=null && table2!=null) UpdateBounds();}
		}

		[ProtoMember(2)]
		public double [] Table2
		{
			get { return table2; }
			set { table2 = value; if( table1!=null && table2!=null) UpdateBounds();}
		}

		public TableInterpolator()
		{
		}

		public TableInterpolator(double[] table1, double[] table2)
		{
			this.table1 = table1;
			this.table2 = table2;
			UpdateBounds();
		}

		/// <summary>
		/// Both arrays need at least one entry, or the indexing throws IndexOutOfRangeException.
		/// </summary>
		void UpdateBounds()
		{
			lastValueInTable1 = table1[table1.Length-1];
			lastValueInTable2 = table2[table1.Length-1];
			firstValueInTable1 = table1[0];
			firstValueInTable2 = table2[0];
		}

		/// <summary>
		/// table2 is copied only up to table1.Length. A shorter table2 throws.
		/// </summary>
		public TableInterpolator(float[] table1, float[] table2)
		{
			this.table1 = new double[table1.Length];
			this.table2 = new double[table2.Length];
			for(int i=0;i<table1.Length;i++)
			{
				this.table1[i] = table1[i];
				this.table2[i] = table2[i];
			}
			UpdateBounds();
		}

		/// <summary>
		/// A timer: from startTime it runs through the durations one after another, its value 1 in
		/// the first, 0 in the second and so on.
		/// </summary>
		public TableInterpolator(double startTime, params double[] durations)
		{
			table1 = new double[durations.Length + 1];
			table2 = new double[durations.Length + 1];
			table1[0] = startTime;
			for (int i = 0; i < durations.Length; i++)
			{
				table1[i + 1] = table1[i] + durations[i];
				table2[i] = 1 - i % 2;
			}
			UpdateBounds();
		}

		private int completedDurations;

		/// <summary>
		/// True once the timer's next duration has run out by that time (each duration counts once),
		/// and from then on once all have.
		/// </summary>
		public bool IsComplete(double time)
		{
			if (completedDurations + 1 < table1.Length && time < table1[completedDurations + 1])
				return false;
			completedDurations = Math.Min(completedDurations + 1, table1.Length - 1);
			return true;
		}

		public virtual double GetValue(double valueInTable1)
		{
			// Outside the table the end values are held, not extrapolated. The >= also keeps
			// index+1 in range below.
			if (valueInTable1 >= lastValueInTable1)
			{
				return lastValueInTable2;
			}

			if (valueInTable1 < firstValueInTable1)
			{
				return firstValueInTable2;
			}

			int index = Array.BinarySearch(table1, valueInTable1);

			if (index < 0)
			{
				// ~index is the first key larger than the value, so minus one gives the lower
				// bracket. With keys {0,10,20} and 15, the search returns ~2, index 1, t = 0.5.
				index = ~index - 1;
			}

			if (index < 0)
			{
				index = 0;
			}
			
			return LerpUtils.Lerp((float)table2[index], (float)table2[index+1], (float)((valueInTable1 - table1[index])/(table1[index+1]-table1[index])) );
		}
	}

	public class LiftTableInterpolator : TableInterpolator
	{
		public LiftTableInterpolator(float[] table1, float[] table2) : base(table1, table2)
		{
		}

		public LiftTableInterpolator(double[] table1, double[] table2) : base(table1, table2)
		{
		}

		public override double GetValue(double valueInTable1)
		{
			if (valueInTable1 >= lastValueInTable1)
			{
				return lastValueInTable2;
			}

			if (valueInTable1 < firstValueInTable1)
			{
				return firstValueInTable2;
			}

			// This only lines up if table1 starts at -90 with one entry per whole degree. For
			// example, 12.5 gives index 102, between keys 12 and 13.
			int index = (int)(valueInTable1 + 90.0);  // hard coded, sucks but nothing we can do about it
			float v1 = (float)table2[index];
			float v2 = (float)table2[index+1];
			float lerpVal = (float)((valueInTable1 - table1[index])/(table1[index+1]-table1[index]));
			return v1 + (v2-v1)*lerpVal;
		}
	}
}
