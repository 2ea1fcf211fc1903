using System;
using Infrastructure.Configuration;


namespace Infrastructure
{
    /// <summary>
    /// Simple factory for ServiceClient (proxy) instances
    /// </summary>
    public static class ServiceClientFactory
    {
        /// <summary>
        /// Creates ServiceClient instance using the service endpoint configuration.
        /// The endpoint configuration name is read from the appSettings entry
        /// whose key is the proxy type name.
        /// </summary>
        /// <typeparam name="T">service type</typeparam>
        /// <returns>Proxy (client) instance.</returns>
        public static T Create<T>()
            where T : IDisposable
        {
            var type = typeof(T);
            // The key is the simple type name without namespace, so same-named proxies in
            // different namespaces share one setting. A missing key passes null.
            var endpointName = type.Name.ToAppSettingValue();
            // T needs a public constructor that takes the endpoint name string, or Activator
            // throws MissingMethodException.
            return (T)Activator.CreateInstance(type, endpointName);

        }
    }
}
