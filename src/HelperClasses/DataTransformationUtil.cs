using System;


namespace Infrastructure.HelperClasses
{
    /// <summary>
    /// General mapping class, converting a source into a destinantion.    
    /// </summary>
    /// <typeparam name="TSource">Type of source</typeparam>
    /// <typeparam name="TDestination">Destination type</typeparam>
    /// <param name="source">Source instance</param>
    /// <param name="destination">Destination instance to be filled up </param>
    /// <param name="transformer">Delegate to perform actually the transformation</param>
    public static class DataTransformationUtil
    {
        /// <summary>
        /// destination is whatever transformer returns, including null. Exceptions from transformer
        /// propagate to the caller unchanged.
        /// </summary>
        public static void Transform<TSource, TDestination>(TSource source, out TDestination destination, Func<TSource, TDestination> transformer)
        {
            destination = transformer(source);
        }
    }
}
