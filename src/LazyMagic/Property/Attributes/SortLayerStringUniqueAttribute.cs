// LazyMagic (the maker's own library): Property.Attributes. Marks a string field that holds a sorting layer's
// name, which the inspector offers as a list of the project's sorting layers, each chosen once.
using System;
using UnityEngine;

namespace LazyMagic.Property.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SortLayerStringUniqueAttribute : PropertyAttribute
    {
    }
}
