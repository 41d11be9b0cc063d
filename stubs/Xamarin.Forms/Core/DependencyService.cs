// Stand-in for Xamarin.Forms' DependencyService: registered implementations and [assembly: Dependency] types found in
// the loaded assemblies, each created once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        public Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly object Gate = new object();
        static readonly List<Type> Types = new List<Type>();
        static readonly Dictionary<Type, Type> Registered = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> Instances = new Dictionary<Type, object>();
        static readonly HashSet<Assembly> Scanned = new HashSet<Assembly>();

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (Gate) { Registered[typeof(T)] = typeof(TImpl); Instances.Remove(typeof(T)); }
        }

        /// <summary>
        /// Xamarin.Forms' Get also takes a DependencyFetchTarget that can ask for a new instance on
        /// each call; this stub has no such argument and always hands back the one instance cached
        /// per contract.
        /// </summary>
        public static T Get<T>() where T : class
        {
            lock (Gate)
            {
                var impl = Implementation(typeof(T));
                if (impl == null) return null;
                if (!Instances.TryGetValue(typeof(T), out var instance)) Instances[typeof(T)] = instance = Activator.CreateInstance(impl);
                return (T)instance;
            }
        }

        static Type Implementation(Type contract)
        {
            if (Registered.TryGetValue(contract, out var impl)) return impl;
            Scan();
            impl = Types.FirstOrDefault(t => contract.IsAssignableFrom(t));
            if (impl != null) Registered[contract] = impl;
            return impl;
        }

        static void Scan()
        {
            // Android preloads all of the package's assemblies: the references of loaded ones are loaded and scanned too.
            var pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (pending.Count > 0)
            {
                var assembly = pending.Dequeue();
                if (!Scanned.Add(assembly) || assembly.IsDynamic) continue;
                foreach (var attribute in assembly.GetCustomAttributes<DependencyAttribute>()) Types.Add(attribute.Implementor);
                foreach (var name in assembly.GetReferencedAssemblies())
                {
                    if (name.Name.StartsWith("System") || name.Name.StartsWith("Microsoft") || name.Name == "netstandard") continue;
                    try { pending.Enqueue(Assembly.Load(name)); } catch (Exception) { }
                }
            }
        }
    }
}
