// The maker's library's attribute (LazyMagic property attributes): marks a string field that names one sorting layer; the editor draws it as a layer picker.
using System;
using UnityEngine;

namespace LazyMagic.Property.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SortLayerStringUniqueAttribute : PropertyAttribute
    {
    }
}
