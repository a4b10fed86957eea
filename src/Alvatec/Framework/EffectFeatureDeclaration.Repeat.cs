/*
 * Describes a feature key as a chain of BitVector32 sections and turns a key into a technique
 * name. Features are added once, in order, each new section placed right after the previous one.
 * Name writes the base name followed by every section's value, each ending in an underscore.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace Alvatec.Framework
{
    public class EffectFeatureDeclaration
    {
        private int count;
        
        private readonly string name;
        
        /// <summary>
        /// Room for 32 sections; adding a 33rd would index past the array.
        /// </summary>
        private readonly BitVector32.Section[] features = new BitVector32.Section[32];
        private readonly StringBuilder stringBuilder = new StringBuilder();
        public EffectFeatureDeclaration(string name)
        {
            this.name = name;
        }

        public BitVector32.Section AddFeature<T>()
        {
            var type = typeof(T);

            if (type == typeof(bool))
            {
                return AddFeature(2);
            }

            if (type.IsEnum)
            {
                // The section holds values from 0 up to the member count, so a four-member enum
                // gets a 3-bit section.
                return AddFeature((short)type.GetEnumNames().Length);
            }

            throw new InvalidOperationException();
        }

        private BitVector32.Section AddFeature(short maxValue)
        {
            var section = count > 0
                ? BitVector32.CreateSection(maxValue, features[count - 1])
                : BitVector32.CreateSection(maxValue);

            features[count] = section;
            count++;
            return section;
        }

        /// <summary>
        /// Example: for a declaration named UBER with three features holding 3, 0 and 2, the result
        /// is UBER_3_0_2_. The builder is shared and cleared first, and each call returns a new
        /// string.
        /// </summary>
        public string Name(BitVector32 key)
        {
            stringBuilder.Clear();

            // prepend name of the feature
            stringBuilder.AppendFormat("{0}_", name);

            // iterate every feature and write his value
            for (var i = 0; i < count; i++)
                stringBuilder.AppendFormat("{0}_", key[features[i]]);

            return stringBuilder.ToString();
        }
    }
}
