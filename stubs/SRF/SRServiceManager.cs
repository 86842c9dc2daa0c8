// Stand-in for SRF's service locator (SRF.Service): one instance of each service type, made on first request.
using System;
using System.Collections.Generic;

namespace SRF.Service
{
    public static class SRServiceManager
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static T GetService<T>() where T : class, new()
        {
            lock (services)
            {
                if (!services.TryGetValue(typeof(T), out var service)) services[typeof(T)] = service = new T();
                return (T)service;
            }
        }
    }
}
