namespace MiveTra.Base
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Base of the exceptions of the <see cref="ServiceLocator"/>; names the type concerned.
    /// </summary>
    [Serializable]
    public class ServiceLocatorException : Exception
    {
        public ServiceLocatorException(string message, Type type)
            : base(string.Format(CultureInfo.InvariantCulture, message, type))
        {
            Type = type;
        }

        /// <summary>
        /// Gets the type concerned.
        /// </summary>
        public Type Type { get; private set; }
    }

    /// <summary>
    /// An interface was to be created that has no registered implementation.
    /// </summary>
    [Serializable]
    public class CannotInstantiateInterfaceException : ServiceLocatorException
    {
        public CannotInstantiateInterfaceException(Type type)
            : base("Cannot create an instance of the interface {0}: no type is registered for it", type)
        {
        }
    }

    /// <summary>
    /// An abstract class was to be created that has no registered implementation.
    /// </summary>
    [Serializable]
    public class CannotInstantiateAbstractClassException : ServiceLocatorException
    {
        public CannotInstantiateAbstractClassException(Type type)
            : base("Cannot create an instance of the abstract class {0}: no type is registered for it", type)
        {
        }
    }

    /// <summary>
    /// Creating a type needs, through its constructor parameters, the type itself.
    /// </summary>
    [Serializable]
    public class CyclicDependencyException : ServiceLocatorException
    {
        public CyclicDependencyException(Type type)
            : base("Cyclic dependency while creating {0}", type)
        {
        }
    }

    /// <summary>
    /// A type has no public constructor to create it with.
    /// </summary>
    [Serializable]
    public class NoConstructorsException : ServiceLocatorException
    {
        public NoConstructorsException(Type type)
            : base("The type {0} has no public constructor", type)
        {
        }
    }

    /// <summary>
    /// A type was registered twice.
    /// </summary>
    [Serializable]
    public class TypeAlreadyRegisteredException : ServiceLocatorException
    {
        public TypeAlreadyRegisteredException(Type type)
            : base("The type {0} is already registered", type)
        {
        }
    }

    /// <summary>
    /// The registered instance or implementation is not assignable to the registered type.
    /// </summary>
    [Serializable]
    public class TypeIsNotAssignableFromException : ServiceLocatorException
    {
        public TypeIsNotAssignableFromException(Type typeToRegister, Type typeGiven)
            : base("The type {0} is not assignable from " + typeGiven, typeToRegister)
        {
            TypeGiven = typeGiven;
        }

        /// <summary>
        /// Gets the type that was given for the registered type.
        /// </summary>
        public Type TypeGiven { get; private set; }
    }
}
