// Stand-in for Behavior Designer's tasks (BehaviorDesigner.Runtime.Tasks): the base of a tree's tasks, their status and the editor
// attributes on them.
using System;
using System.Reflection;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        public Behavior Owner { get; private set; }
        protected GameObject gameObject { get { return Owner != null ? Owner.gameObject : null; } }
        protected Transform transform { get { return Owner != null ? Owner.transform : null; } }

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnEnd() { }
        public virtual void OnReset() { }
        public virtual void OnDrawGizmos() { }

        // Each tree runs its own copy of a task; its shared variables are copied too, so the copy keeps its own values.
        internal Task Copy()
        {
            var copy = (Task)MemberwiseClone();
            foreach (var field in SharedFields())
                if (field.GetValue(copy) is SharedVariable v) field.SetValue(copy, v.Copy());
            return copy;
        }

        // Joins the task to its tree: a shared variable that names one of the tree's variables becomes that variable; an empty one is
        // made blank, as the engine never leaves a serialized field empty.
        internal void Bind(Behavior owner)
        {
            Owner = owner;
            foreach (var field in SharedFields())
            {
                var v = (SharedVariable)field.GetValue(this);
                if (v == null) field.SetValue(this, Activator.CreateInstance(field.FieldType));
                else if (!string.IsNullOrEmpty(v.Name))
                {
                    var treeVariable = owner.source.GetVariable(v.Name);
                    if (treeVariable != null && field.FieldType.IsInstanceOfType(treeVariable)) field.SetValue(this, treeVariable);
                }
            }
        }

        System.Collections.Generic.IEnumerable<FieldInfo> SharedFields()
        {
            for (Type t = GetType(); t != typeof(Task); t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(SharedVariable).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract) yield return field;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TaskCategoryAttribute : Attribute
    {
        public TaskCategoryAttribute(string category) { Category = category; }
        public string Category { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TaskDescriptionAttribute : Attribute
    {
        public TaskDescriptionAttribute(string description) { Description = description; }
        public string Description { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TaskIconAttribute : Attribute
    {
        public TaskIconAttribute(string iconPath) { IconPath = iconPath; }
        public string IconPath { get; }
    }
}
