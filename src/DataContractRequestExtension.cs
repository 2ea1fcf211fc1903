/*
 * Data contract that carries a RequestExtension as a serialized member.
 */
using System.Runtime.Serialization;


namespace Infrastructure
{
    [DataContract]
    public class DataContractRequestExtension
    {
        [DataMember]
        public RequestExtension Extension;
    }
}
