using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace MiveTra.Base.Services
{
    /// <summary>
    /// This attribute can be used as replacement for the generall <see cref="DataContractSerializer"/> behavior
    /// and activates the serialization of the complete object graph of the <see cref="IXmlSerializable" />-based
    /// <see cref="DataContractSerializer" />.
    /// </summary>
    /// <remarks>
    /// Usage:
    /// <code>
    /// [ServiceContract]
    /// interface IMyService {
    ///     [OperationContract]
    ///     [ObjectGraphDataContractSerializer(PreserveReferences = true, MaxItemsInObjectGraph = 8192)]
    ///     SomeDataClass GetSomeData();
    /// }
    /// </code>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class ObjectGraphDataContractSerializerAttribute : Attribute, IOperationBehavior
    {
        /// <summary>
        /// Indicates wheter references of the object graph is serialized naturally.
        /// </summary>
        /// <remarks>
        /// Default is <em>false</em>.
        /// </remarks>
        [DefaultValue(false)]
        public bool PreserveReferences { get; set; }

        /// <summary>
        /// Maximal number of Items in the object graph.
        /// </summary>
        /// <remarks>
        /// Default is <em>65536</em>.
        /// </remarks>
        [DefaultValue(65536)]
        public int MaxItemsInObjectGraph { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="ObjectGraphDataContractSerializerAttribute"/> class.
        /// </summary>
        public ObjectGraphDataContractSerializerAttribute()
        {
            MaxItemsInObjectGraph = 65536;
        }

        /// <summary>
        /// Implements a modification or extension of the client across an operation.
        /// </summary>
        /// <param name="operationDescription">The operation being examined.</param>
        /// <param name="clientOperation">The run time object that exposes customization properties for the operation described by <paramref name="operationDescription"/>.</param>
        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
            // A fresh operation behavior is built on every apply, reading PreserveReferences and
            // MaxItemsInObjectGraph at that moment. Its other serializer settings come from the
            // operation description.
            IOperationBehavior behavior = new ObjectGraphDataContractSerializerOperationBehavior(operationDescription, PreserveReferences, MaxItemsInObjectGraph);
            behavior.ApplyClientBehavior(operationDescription, clientOperation);
        }

        /// <summary>
        /// Implement to confirm that the operation meets some intended criteria.
        /// </summary>
        /// <param name="operationDescription">The operation being validated.</param>
        public void Validate(OperationDescription operationDescription)
        {
        }

        /// <summary>
        /// Implement to pass data at runtime to bindings to support custom behavior.
        /// </summary>
        /// <param name="operationDescription">The operation.</param>
        /// <param name="bindingParameters">The collection of objects that binding elements require to support the behavior.</param>
        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// Implements a modification or extension of the service across an operation.
        /// </summary>
        /// <param name="operationDescription">The operation being examined.</param>
        /// <param name="dispatchOperation">The run time object that exposes customization properties for the operation described by <paramref name="operationDescription"/>.</param>
        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // Client and service apply the attribute separately, so each side gets these settings
            // only where the attribute sits on its own contract.
            IOperationBehavior behavior = new ObjectGraphDataContractSerializerOperationBehavior(operationDescription, PreserveReferences, MaxItemsInObjectGraph);
            behavior.ApplyDispatchBehavior(operationDescription, dispatchOperation);
        }
    }

    /// <summary>
    /// This behavior can be used as replacement for the generall <see cref="DataContractSerializer"/> behavior and
    /// activates the serialization of the complete object graph of the <see cref="IXmlSerializable" />-based
    /// <see cref="DataContractSerializer" />.
    /// </summary>
    public class ObjectGraphDataContractSerializerOperationBehavior : DataContractSerializerOperationBehavior
    {
        /// <summary>
        /// The behaviour used to serialze/deserialize objects.
        /// </summary>
        private readonly bool _PreserveReferences;

        /// <summary>
        /// The maximal nubmer of items in the object graph.
        /// </summary>
        private readonly int _MaxItemsInObjectGraph = 65536;

        /// <summary>
        /// Creates a new instance of the <see cref="ObjectGraphDataContractSerializerOperationBehavior"/> class.
        /// </summary>
        /// <param name="operationDescription">The operation description the behavior is attached to.</param>
        /// <param name="preserveReferences">Wheter references of the object graph is serialized naturally.</param>
        /// <param name="maxItemsInObjectGraph">The maximal number of items in the object graph.</param>
        public ObjectGraphDataContractSerializerOperationBehavior(OperationDescription operationDescription, bool preserveReferences,
            int maxItemsInObjectGraph) : base(operationDescription)
        {
            // With preserveReferences true, an object reached twice is written once and referred
            // to afterwards, which also lets cyclic graphs serialize.
            _PreserveReferences = preserveReferences;
            // The DataContractSerializer throws a SerializationException once a graph holds more
            // items than this.
            _MaxItemsInObjectGraph = maxItemsInObjectGraph;
        }

        /// <summary>
        /// Creates the serializer to serialize objects with the specified type if the IOperationBehavior supports DataContractSerializer.
        /// </summary>
        /// <returns>
        /// A <see cref="XmlObjectSerializer"/> that can be used to serialize an object of the specified type.
        /// </returns>
        /// <param name="type">The <see cref="Type"/> of the object that the requested <see cref="XmlObjectSerializer"/> will 
        /// be used to serialize/deserialize.</param>
        /// <param name="name">Name of value item.</param>
        /// <param name="ns">Namespace of the value item.</param>
        /// <param name="knownTypes">A <see cref="IList{T}"/> of additional types that the <see cref="XmlObjectSerializer"/> 
        /// will recognize while performing serialization/deserialization.</param>
        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // Only the item limit and reference preservation differ from the default.
            // IgnoreExtensionDataObject, the surrogate and the resolver come from the base
            // behavior, so settings made there still apply.
            return new DataContractSerializer(
                type,
                name,
                ns,
                knownTypes,
                _MaxItemsInObjectGraph,
                IgnoreExtensionDataObject,
                _PreserveReferences,
                DataContractSurrogate,
                DataContractResolver);
        }

        /// <summary>
        /// Creates the serializer to serialize objects with the specified type if the IOperationBehavior supports DataContractSerializer.
        /// </summary>
        /// <returns>
        /// A <see cref="XmlObjectSerializer"/> that can be used to serialize an object of the specified type.
        /// </returns>
        /// <param name="type">The <see cref="Type"/> of the object that the requested <see cref="XmlObjectSerializer"/> will 
        /// be used to serialize/deserialize.</param>
        /// <param name="name">Name of value item.</param>
        /// <param name="ns">Namespace of the value item.</param>
        /// <param name="knownTypes">A <see cref="IList{T}"/> of additional types that the <see cref="XmlObjectSerializer"/> 
        /// will recognize while performing serialization/deserialization.</param>
        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            // WCF may call either overload, so both must build the same serializer for results to
            // be independent of which one is used.
            return new DataContractSerializer(
                type,
                name,
                ns,
                knownTypes,
                _MaxItemsInObjectGraph,
                IgnoreExtensionDataObject,
                _PreserveReferences,
                DataContractSurrogate,
                DataContractResolver);
        }
    }
}
