using System;
using System.Runtime.Serialization;

namespace Infrastructure
{
    /// <summary>
    /// This class serves as a placeholder for CodeRequirement design paradigm, 
    /// in which input and output types have to be extended 
    /// according to specific client whether in the terms of WCF extended data contract or not
    /// </summary>
    /// <remarks>This class is a template allowing further extension when needed.</remarks>
    [DataContract]
    public class ResponseExtension : object
    {
        /// <summary>
        /// Part of the response wire contract; renaming the field changes what clients receive.
        /// </summary>
        [DataMember]
        public String Token;
    }
}
