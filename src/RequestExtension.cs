/*
 * Data contract carrying a single serialized Token string with each request that includes it.
 */
using System;
using System.Runtime.Serialization;


namespace Infrastructure
{
    [DataContract]
    public class RequestExtension : object
    {
        #region Public Properties
        [DataMember]
        public String Token;
        #endregion
    }
}
