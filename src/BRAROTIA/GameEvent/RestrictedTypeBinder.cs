/*
 * Serialization binder that lets a BinaryFormatter resolve only an explicit list of types.
 * BindToType compares the stored type name with each allowed type's full name and ignores the
 * assembly name. Any other name throws SerializationException, which aborts the deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace BRAROTIA.GameEvent
{
    internal sealed class RestrictedTypeBinder : SerializationBinder
    {
        private readonly Type[] _allowedTypes;

        internal RestrictedTypeBinder(params Type[] allowedTypes)
        {
            _allowedTypes = allowedTypes;
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type allowedType in _allowedTypes)
            {
                if (allowedType.FullName == typeName)
                {
                    return allowedType;
                }
            }

            throw new SerializationException("Unexpected type in stored data: " + typeName);
        }
    }
}
