// Stand-in for the TinyIoC container (not served here), written from ViewModelLocator's calls.
// A type registered against an interface gives one shared instance; a concrete class registered
// alone, or not registered at all, gives a new instance on each resolve; a factory runs on each
// resolve. Classes are built through the constructor with the most parameters that resolve.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TinyIoC
{
    public sealed class NamedParameterOverloads : Dictionary<string, object>
    {
    }

    public sealed class TinyIoCResolutionException : Exception
    {
        public TinyIoCResolutionException(Type type, Exception inner = null)
            : base($"Unable to resolve type: {type.FullName}", inner)
        {
        }
    }

    public sealed class RegisterOptions
    {
        private readonly Func<TinyIoCContainer, object> factory;
        private readonly object gate = new object();
        private bool singleton;
        private object instance;

        internal RegisterOptions(Func<TinyIoCContainer, object> factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// This stub lets any registration be made a singleton, a factory one included, whose first
        /// result is then kept; TinyIoC throws a registration exception when a factory registration
        /// is asked to become a singleton.
        /// </summary>
        public RegisterOptions AsSingleton()
        {
            singleton = true;
            return this;
        }

        internal object Resolve(TinyIoCContainer container)
        {
            if (!singleton)
            {
                return factory(container);
            }

            lock (gate)
            {
                return instance ?? (instance = factory(container));
            }
        }
    }

    public sealed class TinyIoCContainer
    {
        private readonly Dictionary<Type, RegisterOptions> registrations = new Dictionary<Type, RegisterOptions>();

        public RegisterOptions Register<RegisterType>() where RegisterType : class
        {
            return Add(typeof(RegisterType), c => c.Construct(typeof(RegisterType)));
        }

        public RegisterOptions Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
        {
            // This stub always makes this registration a singleton; TinyIoC does so by default
            // only when RegisterType is an interface or abstract class, and otherwise builds a new
            // instance on each resolve.
            return Add(typeof(RegisterType), c => c.Construct(typeof(RegisterImplementation))).AsSingleton();
        }

        public RegisterOptions Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            return Add(typeof(RegisterType), c => instance);
        }

        public RegisterOptions Register<RegisterType>(Func<TinyIoCContainer, NamedParameterOverloads, RegisterType> factory) where RegisterType : class
        {
            return Add(typeof(RegisterType), c => factory(c, new NamedParameterOverloads()));
        }

        public ResolveType Resolve<ResolveType>() where ResolveType : class
        {
            return (ResolveType)Resolve(typeof(ResolveType));
        }

        public object Resolve(Type resolveType)
        {
            RegisterOptions options;
            lock (registrations)
            {
                registrations.TryGetValue(resolveType, out options);
            }

            if (options != null)
            {
                return options.Resolve(this);
            }

            if (resolveType.IsClass && !resolveType.IsAbstract)
            {
                return Construct(resolveType);
            }

            throw new TinyIoCResolutionException(resolveType);
        }

        private RegisterOptions Add(Type type, Func<TinyIoCContainer, object> factory)
        {
            var options = new RegisterOptions(factory);
            lock (registrations)
            {
                registrations[type] = options;
            }

            return options;
        }

        private bool CanResolve(Type type)
        {
            lock (registrations)
            {
                if (registrations.ContainsKey(type))
                {
                    return true;
                }
            }

            return type.IsClass && !type.IsAbstract && type != typeof(string);
        }

        private object Construct(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            if (constructor == null)
            {
                throw new TinyIoCResolutionException(type);
            }

            try
            {
                return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            }
            catch (Exception e) when (!(e is TinyIoCResolutionException))
            {
                throw new TinyIoCResolutionException(type, e);
            }
        }
    }
}
