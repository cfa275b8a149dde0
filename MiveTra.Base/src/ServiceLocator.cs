namespace MiveTra.Base
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    using MiveTra.Base.Interfaces;
    using MiveTra.Base.Logging;

    /// <summary>
    /// Service locator that provides instances and creates types. 
    /// If the service locator is called to provide an instance for a class via <see cref="MiveTra.Base.Interfaces.IServiceLocator.Resolve(Type)"/> and
    /// the class has a constructor marked with the <see cref="ServiceLocatorConstructorAttribute"/> that constructor will be used to create it.
    /// If not class will use the constructor with the highest amount of parameters.
    /// </summary>
    public class ServiceLocator : IServiceLocator
    {
        /// <summary>
        /// The ILogger
        /// </summary>
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ServiceLocator));

        /// <summary>
        /// The instance holds all mapping...
        /// </summary>
        private readonly InstanceRegistrationInfoCollection _Instances = new InstanceRegistrationInfoCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceLocator"/> class.
        /// </summary>
        public ServiceLocator()
        {
            // The locator registers itself, so constructors that take IServiceLocator receive this
            // instance, and any later Register<IServiceLocator> throws
            // TypeAlreadyRegisteredException.
            this._Instances.AddInstance(typeof(IServiceLocator), this);
            _Logger.Info("ServiceLocator created");
        }

        /// <summary>
        /// Register a type and an instance to few
        /// </summary>
        /// <typeparam name="T">The type that should be registered</typeparam>
        /// <param name="instance">The instance to register</param>
        public void Register<T>(T instance) where T : class
        {
            if (instance == null)
            {
                string eMsg = string.Format(CultureInfo.InvariantCulture, "Called Register<{0}> with invalid instance!", typeof(T));
                throw new ArgumentNullException(eMsg);
            }

            // Dictionary is not thread-safe, so every read and write of the registrations goes
            // through this same lock.
            lock (this._Instances)
            {
                this._Instances.AddInstance(typeof(T), instance);
            }

            if (_Logger.IsDebugEnabled)
            {
                _Logger.DebugFormat("Register interface {0} with instance: {1}", typeof(T), instance.GetType());
            }
        }

        /// <summary>
        /// Register type with an class ...
        /// </summary>
        /// <typeparam name="TFrom">The type that should be registered.</typeparam>
        /// <typeparam name="TTo">The concrete class that represents the type.</typeparam>
        /// <param name="alwaysCreateNewInstance">If true the class will always create a new instance upon resolve.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter")]
        public void Register<TFrom, TTo>(bool alwaysCreateNewInstance = false)
            where TFrom : class
            where TTo : TFrom
        {
            lock (this._Instances)
            {
                this._Instances.AddType(typeof(TFrom), typeof(TTo), alwaysCreateNewInstance);
            }

            if (_Logger.IsDebugEnabled)
            {
                _Logger.DebugFormat("Register interface {0} with class: {1}", typeof(TFrom), typeof(TTo));
            }
        }

        /// <summary>
        /// Returns instance for a given type.
        /// </summary>
        /// <typeparam name="T">type to resolve</typeparam>
        /// <returns>null if no type is registered; otherwise type instance</returns>
        public T Resolve<T>() where T : class
        {
            return this.InternalResolve(typeof(T), null) as T;
        }

        /// <summary>
        /// Returns instance for a given type.
        /// </summary>
        /// <param name="type">type to resolve</param>
        /// <returns>null if no type is registered; otherwise type instance</returns>
        public object Resolve(Type type)
        {
            return this.InternalResolve(type, null);
        }

        /// <summary>
        /// Returns an instance for a given type. Only use this method if the type was not registered with the servicelocator.
        /// </summary>
        /// <typeparam name="T">Type to create</typeparam>
        /// <param name="args">Overrides dependent constructor parameters.</param>
        /// <returns>null if type <paramref name="type"/> can not be created; otherwise true.</returns>
        public T Resolve<T>(params object[] args) where T : class
        {
            return this.Resolve(typeof(T), args) as T;
        }

        /// <summary>
        /// Returns an instance for a given type. Only use this method if the type was not registered with the servicelocator.
        /// </summary>
        /// <param name="type">Type to create</param>
        /// <param name="args">Overrides dependent constructor parameters.</param>
        /// <returns>null if type <paramref name="type"/> can not be created; otherwise true.</returns>
        public object Resolve(Type type, params object[] args)
        {
            return this.InternalResolve(type, null, args);
        }

        /// <summary>
        /// The internal resolve ...
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="buildTypes">The build types.</param>
        /// <param name="args">Constructor parameters</param>
        /// <returns>The instance.</returns>
        private object InternalResolve(Type type, CreatedTypesList buildTypes, params object[] args)
        {
            // Each public Resolve call starts a fresh list. Nested resolves share it, which lets
            // CreateInstance detect a cycle.
            if (buildTypes == null)
            {
                buildTypes = new CreatedTypesList();
            }

            InstanceRegistrationInfo typeRegistered;
            lock (this._Instances)
            {
                // Only the lookup runs under the collection lock; building happens outside it. A
                // null type throws ArgumentNullException from the dictionary.
                typeRegistered = this._Instances.GetType(type);
            }

            ServiceLocatorDependencyOverride[] overrides = null;
            if (args != null && args.Length > 0)
            {
                overrides = new ServiceLocatorDependencyOverride[args.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    // The override's type is the argument's runtime type, not the declared
                    // parameter type, so a null element in args throws here.
                    overrides[i] = new ServiceLocatorDependencyOverride { Type = args[i].GetType(), Value = args[i] };
                }
            }

            if (typeRegistered == null)
            {
                // Unregistered types are built directly on every call and never cached. An
                // interface or abstract type without a registration throws.
                return this.CreateInstance(type, overrides, buildTypes);
            }

            // Instances from Register(instance), and singletons already built, are returned as
            // they are, and any args are ignored.
            object instance = typeRegistered.Instance;
            if (instance == null)
            {
                // Creation is serialised per registration. Overrides given on the first build
                // become part of the cached singleton.
                lock (typeRegistered)
                {
                    instance = typeRegistered.Instance;
                    if (instance == null)
                    {
                        instance = this.CreateInstance(typeRegistered.TypeToCreate, overrides, buildTypes);
                        // Transient registrations are rebuilt on each resolve and never stored.
                        if (typeRegistered.AlwaysCreateNewInstance == false)
                        {
                            typeRegistered.Instance = instance;
                        }
                    }
                }
            }

            return instance;
        }

        /// <summary>
        /// Creates an instance for a given type.
        /// </summary>
        /// <param name="typeToCreate">name of type to create</param>
        /// <param name="overrides">Overrides dependent constructor parameters.</param>
        /// <param name="buildTypes">The current list of types that should be created. Use this to avoid a cycle.</param>
        /// <returns>null if type <paramref name="typeToCreate"/> can not be created; otherwise created instance</returns>
        private object CreateInstance(Type typeToCreate, IEnumerable<ServiceLocatorDependencyOverride> overrides, CreatedTypesList buildTypes)
        {
            // These checks come before cycle tracking, so interface and abstract types are never
            // added to buildTypes.
            if (typeToCreate.IsInterface)
            {
                throw new CannotInstantiateInterfaceException(typeToCreate);
            }

            if (typeToCreate.IsAbstract)
            {
                throw new CannotInstantiateAbstractClassException(typeToCreate);
            }
                
            if (buildTypes == null)
            {
                buildTypes = new CreatedTypesList();
            }
            else 
            {
                // Types stay in the list only while they are being built. A needing B needing A
                // throws here.
                if (buildTypes.ContainsKey(typeToCreate))
                {
                    throw new CyclicDependencyException(typeToCreate);
                }

                // The dictionary is used as a set; the value is never read.
                buildTypes.Add(typeToCreate, string.Empty);
            }

            try
            {
            var allConstructors = typeToCreate.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
            // A constructor marked with ServiceLocatorConstructorAttribute wins. If several are
            // marked, the first in reflection order is used. Only public instance constructors are
            // searched.
            var constructor = allConstructors.FirstOrDefault(p => p.GetCustomAttributes(typeof(ServiceLocatorConstructorAttribute), true).Length > 0);

            if (constructor != null)
            {
                return this.BuildInstance(constructor, overrides, buildTypes);
            }

            // Reached only when no constructor is marked. A class without a public constructor
            // ends here.
            if (allConstructors.Length <= 0)
            {
                throw new NoConstructorsException(typeToCreate);
            }

            // On a tie in parameter count, the stable sort keeps reflection order, so the earlier
            // constructor is chosen.
            var first = allConstructors.OrderByDescending(p => p.GetParameters().Length).First();

            return this.BuildInstance(first, overrides, buildTypes);
            }
            finally
            {
                buildTypes.Remove(typeToCreate);
            }
        }

        /// <summary>
        /// The build instance.
        /// </summary>
        /// <param name="constructor">
        /// The constructor.
        /// </param>
        /// <param name="overrides">Overrides dependent constructor parameters.</param>
        /// <param name="buildTypes">
        /// The build types.
        /// </param>
        /// <returns>
        /// The instance that should be returned.
        /// </returns>
        private object BuildInstance(ConstructorInfo constructor, IEnumerable<ServiceLocatorDependencyOverride> overrides, CreatedTypesList buildTypes)
        {
            var parameters = constructor.GetParameters();

            // A parameterless constructor skips dependency resolution and ignores all overrides.
            if (parameters == null || parameters.Length == 0)
            {
                ObjectActivator activator = GetActivator(constructor);
                return activator();
            }

            object[] args = new object[parameters.Length];

            List<ServiceLocatorDependencyOverride> overridesList = null;
            if (overrides != null)
            {
                // Overrides are copied so that a used one can be removed. Each argument fills at
                // most one parameter, matched in order by assignability. For Foo(string x, string
                // y) with args "a", "b", x gets "a" and y gets "b".
                overridesList = overrides.ToList();
            }

            // Now we build all parameters. If building a parameter fails, it stays null only when the parameter is marked optional.
            for (int i = 0; i < args.Length; i++)
            {
                bool overrideSet = false;
                if (overridesList != null)
                {
                    foreach (var overrideParameter in overridesList)
                    {
                        if (parameters[i].ParameterType.IsAssignableFrom(overrideParameter.Type))
                        {
                            overrideSet = true;
                            args[i] = overrideParameter.Value;
                            // The break right after Remove is required, because continuing to
                            // enumerate the modified list would throw.
                            overridesList.Remove(overrideParameter);
                            break;
                        }
                    }
                }

                if (!overrideSet)
                {
                    try
                    {                        
                        // No args are passed down, so overrides only reach the outermost
                        // constructor. The shared buildTypes keeps cycle detection working across
                        // levels.
                        args[i] = this.InternalResolve(parameters[i].ParameterType, buildTypes);
                    }
                    catch
                    {
                        // For a parameter marked optional, any failure is swallowed, a cyclic
                        // dependency included, and the argument stays null. A null left for a
                        // value-type parameter fails when the activator unboxes it.
                        if (!(parameters[i].GetCustomAttributes(typeof(ServiceLocatorOptionalAttribute), true).Length > 0))
                        {
                            // A bare throw keeps the original exception and its stack trace.
                            throw;
                        }
                    }
                }
            }

            {
                // A new activator is compiled on every build; nothing is cached.
                ObjectActivator activator = GetActivator(constructor);
                return activator(args);
            }
        }

        /// <summary>
        /// The params signature lets the parameterless case call activator() with an empty array.
        /// </summary>
        private delegate object ObjectActivator(params object[] args);

        private static ObjectActivator GetActivator(ConstructorInfo ctor)
        {
            var paramsInfo = ctor.GetParameters();

            // create a single param of type object[]
            ParameterExpression param = Expression.Parameter(typeof(object[]), "args");

            Expression[] argsExp = new Expression[paramsInfo.Length];

            for (int i = 0; i < paramsInfo.Length; i++)
            {
                Expression index = Expression.Constant(i);
                Type paramType = paramsInfo[i].ParameterType;

                Expression paramAccessorExp = Expression.ArrayIndex(param, index);

                // Together this builds args => new T((P0)args[0], (P1)args[1], ...). Convert
                // unboxes value types and casts reference types, so an argument of the wrong type
                // throws InvalidCastException when the activator runs.
                Expression paramCastExp = Expression.Convert(paramAccessorExp, paramType);

                argsExp[i] = paramCastExp;
            }

            NewExpression newExp = Expression.New(ctor, argsExp);

            LambdaExpression lambda = Expression.Lambda(typeof(ObjectActivator), newExp, param);

            ObjectActivator compiled = (ObjectActivator)lambda.Compile();
            return compiled;
        }

        /// <summary>
        /// The instance registration info.
        /// </summary>
        private class InstanceRegistrationInfo
        {
            /// <summary>
            /// Set at registration by Register(instance), or after the first build for a
            /// non-transient type registration.
            /// </summary>
            internal object Instance;

            internal Type TypeToCreate;

            internal bool AlwaysCreateNewInstance;
        }

        /// <summary>
        /// The instance registration info _ collection.
        /// </summary>
        private class InstanceRegistrationInfoCollection : Dictionary<Type, InstanceRegistrationInfo>
        {
            /// <summary>
            /// The type comparer.
            /// </summary>
            private class TypeComparer : IEqualityComparer<Type>
            {
                /// <summary>
                /// The equals.
                /// </summary>
                /// <param name="x">
                /// The x.
                /// </param>
                /// <param name="y">
                /// The y.
                /// </param>
                /// <returns>
                /// The equals.
                /// </returns>
                public bool Equals(Type x, Type y)
                {
                    // Reference comparison. Each runtime type has a single Type object, so this
                    // matches default equality.
                    if (x == y)
                    {
                        return true;
                    }

                    return false;
                }

                /// <summary>
                /// The get hash code.
                /// </summary>
                /// <param name="obj">
                /// The obj.
                /// </param>
                /// <returns>
                /// The <see cref="int"/>.
                /// </returns>
                public int GetHashCode(Type obj)
                {
                    if (obj == null)
                    {
                        return 0;
                    }

                    return obj.GetHashCode();
                }
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="InstanceRegistrationInfoCollection"/> class.
            /// </summary>
            public InstanceRegistrationInfoCollection()
                : base(new TypeComparer())
            {
            }

            /// <summary>
            /// The add instance.
            /// </summary>
            /// <param name="typeToRegister">
            /// The type to register.
            /// </param>
            /// <param name="instance">
            /// The instance.
            /// </param>
            public void AddInstance(Type typeToRegister, object instance)
            {
                if (typeToRegister == null)
                {
                    throw new ArgumentNullException("typeToRegister");
                }

                if (instance == null)
                {
                    throw new ArgumentNullException("instance");
                }

                // A type can be registered only once and is never overwritten. This includes
                // IServiceLocator, which the constructor takes.
                if (this.ContainsKey(typeToRegister))
                {
                    throw new TypeAlreadyRegisteredException(typeToRegister);
                }

                 // Ensure that the instance of the derived class can be assigned to the base class.
                if (!typeToRegister.IsAssignableFrom(instance.GetType()))
                {
                  throw new TypeIsNotAssignableFromException(typeToRegister, instance.GetType());
                }   

                // TypeToCreate stays null, so InternalResolve always returns this instance and
                // never builds one.
                this.Add(typeToRegister, new InstanceRegistrationInfo { Instance = instance });
            }

            /// <summary>
            /// The add type.
            /// </summary>
            /// <param name="typeToRegister">
            /// The type to register.
            /// </param>
            /// <param name="typeToCreate">
            /// The type to create.
            /// </param>
            /// <param name="alwaysCreateNewInstance">
            /// The always create new instance.
            /// </param>
            public void AddType(Type typeToRegister, Type typeToCreate, bool alwaysCreateNewInstance = false)
            {
                if (typeToRegister == null)
                {
                    throw new ArgumentNullException("typeToRegister");
                }

                if (typeToCreate == null)
                {
                    throw new ArgumentNullException("typeToCreate");
                }

                if (this.ContainsKey(typeToRegister))
                {
                    throw new TypeAlreadyRegisteredException(typeToRegister);
                }

               // Ensure that the instance of the derived class can be assigned to the base class. 
               if (!typeToRegister.IsAssignableFrom(typeToCreate))
               {
                  throw new TypeIsNotAssignableFromException(typeToRegister, typeToCreate);
               }

               // Instance stays null until the first resolve fills it, unless
               // alwaysCreateNewInstance is set.
               this.Add(typeToRegister, new InstanceRegistrationInfo { TypeToCreate = typeToCreate, AlwaysCreateNewInstance = alwaysCreateNewInstance });
            }

            /// <summary>
            /// The get type.
            /// </summary>
            /// <param name="typeToQuery">
            /// The type to query.
            /// </param>
            /// <returns>
            /// The <see cref="InstanceRegistrationInfo"/>.
            /// </returns>
            public InstanceRegistrationInfo GetType(Type typeToQuery)
            {
                InstanceRegistrationInfo result;
                // A missing type leaves result null, which callers read as not registered.
                this.TryGetValue(typeToQuery, out result);

                return result;
            }
        }

        /// <summary>
        /// The created types list.
        /// </summary>
        private class CreatedTypesList : Dictionary<Type, string>
        {
        }
    }
}
