/*
 * Data contract that serializes a ResponseExtension together with a ResponseStatus, so both travel
 * with each response using it.
 */
using System.Runtime.Serialization;


namespace Infrastructure
{
    /// <remarks>
    /// Placeholder to subtype CcResponse
    /// </remarks>
    [DataContract]
    public class DataContractResponseExtension
    {
        [DataMember]
        public ResponseExtension Extension;

        [DataMember]
        public ResponseStatus Status;
    }
}
