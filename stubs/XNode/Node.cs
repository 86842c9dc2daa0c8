// Stand-in for xNode (XNode): a node asset with named input and output ports (from [Input]/[Output] fields, or
// added as dynamic ports), told when a connection is made or removed.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace XNode
{
    [AttributeUsage(AttributeTargets.Field)]
    public class InputAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class OutputAttribute : Attribute { }

    public abstract class Node : ScriptableObject
    {
        public NodeGraph graph;
        Dictionary<string, NodePort> ports;

        protected virtual void Init() { }
        internal void InitNode() { Init(); }

        /// <summary>
        /// xNode's Node.GetValue logs a warning that no override is defined before it returns null;
        /// this stub only returns null.
        /// </summary>
        public virtual object GetValue(NodePort port) { return null; }
        public virtual void OnCreateConnection(NodePort from, NodePort to) { }
        public virtual void OnRemoveConnection(NodePort port) { }

        public NodePort GetPort(string fieldName) { return Table().TryGetValue(fieldName, out var p) ? p : null; }
        public NodePort GetInputPort(string fieldName) { var p = GetPort(fieldName); return p != null && p.IsInput ? p : null; }

        public NodePort AddDynamicOutput(Type type, string fieldName) { return Add(new NodePort(this, fieldName, type, NodePort.IO.Output, true)); }

        NodePort Add(NodePort port) { Table()[port.fieldName] = port; return port; }

        /// <summary>The ports by field name; the first call makes one for each [Input] or [Output] field.</summary>
        Dictionary<string, NodePort> Table()
        {
            if (ports != null) return ports;
            ports = new Dictionary<string, NodePort>();
            for (var t = GetType(); t != null && t != typeof(Node); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(InputAttribute), true)) ports[f.Name] = new NodePort(this, f.Name, f.FieldType, NodePort.IO.Input, false);
                    else if (f.IsDefined(typeof(OutputAttribute), true)) ports[f.Name] = new NodePort(this, f.Name, f.FieldType, NodePort.IO.Output, false);
                }
            return ports;
        }
    }

    public abstract class NodeGraph : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();

        public T AddNode<T>() where T : Node
        {
            var node = CreateInstance<T>();
            node.graph = this;
            nodes.Add(node);
            node.InitNode();
            return node;
        }
    }

    public class NodePort
    {
        public enum IO { Input, Output }

        readonly List<NodePort> connections = new List<NodePort>();

        public Node node { get; }
        public string fieldName { get; }
        public Type ValueType { get; }
        public IO direction { get; }
        public bool IsDynamic { get; }

        public NodePort(Node node, string fieldName, Type type, IO direction, bool dynamic)
        {
            this.node = node; this.fieldName = fieldName; ValueType = type; this.direction = direction; IsDynamic = dynamic;
        }

        public bool IsInput { get { return direction == IO.Input; } }
        public bool IsOutput { get { return direction == IO.Output; } }
        public bool IsConnected { get { return connections.Count > 0; } }
        public int ConnectionCount { get { return connections.Count; } }
        /// <summary>The first connected port, or null.</summary>
        public NodePort Connection { get { return connections.Count > 0 ? connections[0] : null; } }
        public List<NodePort> GetConnections() { return new List<NodePort>(connections); }
        public bool IsConnectedTo(NodePort port) { return connections.Contains(port); }

        /// <summary>Links this port to a port of the other direction; both nodes hear of it.</summary>
        public void Connect(NodePort port)
        {
            // xNode logs a warning and returns for a null port, the port itself, a port already
            // connected or one of the same direction; this stub returns without logging anything.
            if (port == null || port == this || port.direction == direction || IsConnectedTo(port)) return;
            connections.Add(port);
            port.connections.Add(this);
            node.OnCreateConnection(this, port);
            port.node.OnCreateConnection(this, port);
        }

        public void Disconnect(NodePort port)
        {
            if (!connections.Remove(port)) return;
            port.connections.Remove(this);
            node.OnRemoveConnection(this);
            port.node.OnRemoveConnection(port);
        }
    }
}
