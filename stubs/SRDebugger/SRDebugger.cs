// Stand-in for SRDebugger's option attributes (SRDebugger) and its options registry (SRDebugger.Internal), which
// holds the option containers the game registers for the debug panel.
using System;
using System.Collections.Generic;

namespace SRDebugger
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IncrementAttribute : Attribute
    {
        public readonly double Increment;
        public IncrementAttribute(double increment) { Increment = increment; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class NumberRangeAttribute : Attribute
    {
        public readonly double Min, Max;
        public NumberRangeAttribute(double min, double max) { Min = min; Max = max; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public class SortAttribute : Attribute
    {
        public readonly int SortPriority;
        public SortAttribute(int priority) { SortPriority = priority; }
    }
}

namespace SRDebugger.Internal
{
    public sealed class InternalOptionsRegistry
    {
        readonly List<object> containers = new List<object>();

        /// <summary>The registered option containers, each once.</summary>
        public IReadOnlyList<object> Containers { get { return containers; } }

        public void AddOptionContainer(object obj)
        {
            if (!containers.Contains(obj)) containers.Add(obj);
        }
    }
}
