// Stand-in for the Unity engine: the editor attributes the scripts carry (they have no effect here).
using System;

namespace UnityEngine
{
    /// <summary>Adds a ScriptableObject type to the editor's Create menu.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }
}
