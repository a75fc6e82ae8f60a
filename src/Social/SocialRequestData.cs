/*
 * Carries a social request's type and one integer payload; JSON serialization writes the type as
 * its enum name.
 */
using Newtonsoft.Json;
using System;
using LansaLix.Social;

namespace LansaLix.Social
{
    public class SocialRequestData
    {
        public SocialRequestData()
        {
        }

        /// <summary>
        /// If the name fails to parse, Type keeps its default value instead of throwing.
        /// </summary>
        public SocialRequestData(string typeName, int iData = 0)
        {
            ConvertNameToRequestType(typeName);
            DataInt = iData;
        }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public SocialRequest.RequestType Type
        {
            get;
            set;
        }

        public int DataInt
        {
            get;
            set;
        }

        /// <summary>
        /// Parses case-insensitively and reports success; null, empty or unknown names return false
        /// and leave Type unchanged.
        /// </summary>
        public bool ConvertNameToRequestType(string typeName)
        {
            if (!string.IsNullOrEmpty(typeName))
            {
                try
                {
                    Type = (SocialRequest.RequestType)(Enum.Parse(typeof(SocialRequest.RequestType), typeName, true));
                    return true;
                }
                catch (ArgumentException) { }
            }

            return false;
        }
    }
}
