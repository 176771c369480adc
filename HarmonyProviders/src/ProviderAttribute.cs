using System;

namespace HarmonyProviders
    {
    /// <summary>
    /// Provides access to the provider framework
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProviderAttribute : Attribute
        {
        /// <summary>
        /// Defaults to Command, the first enum member, though the constructor always overwrites it.
        /// </summary>
        ProviderTypes _Type = new ProviderTypes();
        /// <summary>
        /// Create a new provider attribute with a given provider type
        /// </summary>
        /// <param name="T">The type of the provider</param>
        public ProviderAttribute(ProviderTypes T)
            {
            // The attribute carries the type only; the manager reads presence of the attribute,
            // not this value.
            _Type = T;
            }
        /// <summary>
        /// Get the type that a given provider belongs to
        /// </summary>
        public ProviderTypes Type
            {
            get
                {
                return _Type;
                }
            }
        }
    }
