using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

namespace Alvatec.Framework {
	/// <summary>
	/// A custom declaration class used to build shader permutation flags
	/// Allows to declare what define are available for what effect and
	/// generate the resulting key tree.
	/// <para>
	/// How to use it :
	/// </para>
	/// Define the available variations :
	///
	/// // an enum
	/// enum MyEnum { MyEnumValue1 = 0, MyEnumValue2 = 5 }
	/// 
	/// // declare the available defines and create feature
	/// EffectFeature myEnumFeature = EffectFeature.New&lt;MyEnum&gt;("x_myEnum", "ENUM_VALUE1", "ENUM_VALUE2", "ENUM_VALUE3");
	/// </summary>
	public class EffectFeatureDeclaration {

		static EffectFeatureDeclaration() {
		}

		public static readonly Dictionary<string, List<EffectFeature>> Effects = new Dictionary<string, List<EffectFeature>>();

		public static readonly EffectFeature Precision = EffectFeature.New<EffectFeature.Quality>("x_Precision", "LOW_P", "MEDIUM_P", "HIGH_P");

		public static readonly EffectFeature Fog = EffectFeature.New<EffectFeature.Fog>("x_Fog", "FOG_OFF", "FOG_LIN_VERTEX", "FOG_LIN", "FOG_EXP2");

		public static readonly EffectFeature Depth = EffectFeature.New<EffectFeature.Depth>("x_Depth", "DEPTH_LIN", "DEPTH_LOG");

		public static readonly EffectFeatureData Boolean = EffectFeatureData.New<EffectFeature.Bool>("OFF", "ON");

		[Obsolete]
		public static void Touch() { }

		/// <summary>
		/// List of effect features
		/// </summary>
		BitVector32.Section[] features = new BitVector32.Section[32];
		public List<EffectFeature> Parameters = new List<EffectFeature>();

		private int count;
		private readonly string name;


		readonly StringBuilder stringBuilder = new StringBuilder();

		public EffectFeatureDeclaration(string name) {
			this.name = name;

			// Effect names must be unique across the process, because Effects is static and keyed
			// by name.
			if (Effects.ContainsKey(name)) {
				throw new InvalidProgramException("Duplicate effect declaration : " + name);
			}

			// The dictionary holds this instance's live list, so features added later appear in
			// Effects without any further step.
			Effects[name] = Parameters;
		}

		public BitVector32.Section AddFeature<T>(string name, params string[] defines) {
			return AddFeature(name, new EffectFeatureData(typeof(T), defines));
		}

		public BitVector32.Section AddFeature(string name, EffectFeatureData data) {
			return AddFeature(new EffectFeature(name, data));
		}

		/// <summary>
		/// Adds a define to the key composition
		/// </summary>
		public BitVector32.Section AddFeature(EffectFeature feature) {
			if (feature.data == null) {
				throw new InvalidOperationException();
			}

			Type type = feature.data.Type;
			if (type == null || !type.IsEnum) {
				throw new InvalidOperationException();
			}

			// The highest value this feature takes is data.count, narrowed to short because
			// CreateSection only accepts a short.
			BitVector32.Section section = AddFeature((short)feature.data.count);
			feature.section = new BitVector64.Section { Mask = section.Mask, Offset = section.Offset };
			feature.feature = true;

			RegFeature(feature);
			return section;
		}

		/// <summary>
		/// Add a define to the key composition
		/// </summary>
		/// <param name="maxValue">Max value of this define</param>
		/// <returns>the bit section fir this define</returns>
		private BitVector32.Section AddFeature(short maxValue) {
			// Each section is packed directly above the previous one, so features take consecutive
			// bit ranges in the order they are added. CreateSection sizes the range to hold
			// 0..maxValue, so the value 3 takes 2 bits; a maxValue below 1 makes it throw.
			BitVector32.Section section = count > 0 ? BitVector32.CreateSection(maxValue, features[count - 1]) : BitVector32.CreateSection(maxValue);
			features[count] = section;
			count++;
			return section;
		}

		public void RegFeature(EffectFeature feature) {
			// Parameters never grows past 32 entries. This check runs only after the section is
			// stored and count is raised, so an out-of-range features index throws first.
			if (Parameters.Count >= features.Length) {
				throw new InvalidOperationException("You reached the maximum number of parameters");
			}

			Parameters.Add(feature);
		}

		/// <summary>
		/// return the file name of the shader based on its BitVector32 id
		/// </summary>
		public static string Name(BitVector32 key) {
			// The same key always yields the same name, so equal feature combinations resolve to
			// the same shader variant file.
			return string.Format("t_{0}", key.Data);
		}
	}
}
