using System.Runtime.Serialization;

namespace Infrastructure
{
    /// <summary>
    /// Defines what status a response has.
    /// </summary>
    [DataContract]
    public enum ResponseStatus : int
    {
        /// <summary>
        /// Value 0, so an unset status reads as Unknown.
        /// </summary>
        [EnumMember] Unknown,

        [EnumMember] Success,

        [EnumMember] Fail,
    }
}
