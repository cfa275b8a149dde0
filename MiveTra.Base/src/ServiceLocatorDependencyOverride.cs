/*
 * Pairs a Type with an object Value in two public mutable fields.
 */
namespace MiveTra.Base
{
    using System;


    internal class ServiceLocatorDependencyOverride
    {
        public Type Type;
        public object Value;
    }
}
