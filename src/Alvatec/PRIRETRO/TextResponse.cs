using System;
using System.Runtime.Serialization;

namespace Alvatec.PRIRETRO
{
    /// <summary>
    /// Response through which the response to a webrequest through the services API can pass text data
    /// </summary>
    [DataContract]
    public class TextResponse : APIResponse
    {
        /// <summary>
        /// The text of the response
        /// </summary>
        [DataMember]
        public String Text { get; set; }

        /// <summary>
        /// Outputs text
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns null when Text has not been set.
            return Text;
        }
    }
}
