using System;
using System.Collections.Generic;

namespace WinFormsGraphicsDevice
{
    /// <summary>
    /// Simple service container for the demos to use.
    /// </summary>
    public class ServiceContainer : IServiceProvider
    {
        /// <summary>
        /// One service instance per type, keyed by the compile-time type argument rather than the
        /// object's runtime type.
        /// </summary>
        Dictionary<Type, object> services = new Dictionary<Type, object>();


        /// <summary>
        /// Adds a service.
        /// </summary>
        public void AddService<T>(T service)
        {
            // Dictionary.Add throws ArgumentException if the same type is added twice.
            services.Add(typeof(T), service);
        }


        /// <summary>
        /// Looks up the specified service.
        /// </summary>
        public object GetService(Type serviceType)
        {
            object result;

            // An unregistered type yields null rather than an exception.
            services.TryGetValue(serviceType, out result);

            return result;
        }
    }
}
