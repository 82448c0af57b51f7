using System;
using System.Collections.Generic;

namespace XNALibrary.UIDeviceControl {
    /// <summary>
    /// This allows you to create a custom container that can use it's own rules to
    /// create objects.
    /// 
    /// For example:
    ///     If you have a ViewModel that requires a class that isn't registered as a service 
    ///     you can auto create it and add it to the service container for later use.
    ///     This could be useful if you have an ioC container which requires you to register all 
    ///     objects (even concrete). Since this is loosely coupled you can always replace it with
    ///     a stronger one if needed.
    /// </summary>
    public class ServiceContainer : IServiceProvider {

        /// <summary>
        /// Keyed by the type argument given when adding, not the runtime type of the object.
        /// </summary>
        Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService<T>(T service) {
            // Dictionary.Add throws if the same type is added twice.
            services.Add(typeof(T), service);
        }

        public object GetService(Type serviceType) {
            object o;
            // Gives null for a type never added, as IServiceProvider expects.
            services.TryGetValue(serviceType, out o);
            return o;
        }
    }
}
