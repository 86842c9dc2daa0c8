/*
 * xNode node that stands for one scene in a ScenesGraph, with one input port for entering and a
 * list of exit entries in exits. When an output port is linked to another node, the exit at that
 * port's index takes the target's sceneItem.internalGUID. Removing the link clears it to an empty
 * string. OnEnter marks this node as the graph's current node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XNode;
using UnityEngine;
using Object = UnityEngine.Object;
using WelraNo.Extensions;
using System.IO;
using static SceneSettings;

namespace WelraNo.xNode.SceneManager {
    public class SceneNode : Node {
        [Serializable] public class Empty { }

        public List<SceneReferenceItem> exits;
        [Input] public Empty enter;
        [HideInInspector]
        public SceneItem sceneItem;

        public SceneNode() : base() {
            this.exits = new List<SceneReferenceItem>();
            this.sceneItem = new SceneItem();
        }

        protected override void Init() {
            base.Init();
        }

        public void OnEnter() {
            (graph as ScenesGraph).current = this;
        }

        public override object GetValue(NodePort port) {
            // Unconnected ports yield an empty string and connected ones yield the linked node's
            // name.
            if (!port.IsConnected) return "";

            return port.Connection.node.name;
        }

        public override void OnCreateConnection(NodePort from, NodePort to) {
            var output = from.IsInput ? to : from;
            var outputNode = output.node as SceneNode;

            //since this is for Action Graph we are looking for reference items belonging to some item and output pins are labeled according to scene names
            var inputNode = (from.IsInput ? from : to).node as SceneNode;

            if (!output.IsOutput && !output.IsDynamic) return;

            // The exits index is parsed from the trimmed result of GetLast(2) on the port's field
            // name, so each port name has to end in its index.
            var index = int.Parse(output.fieldName.GetLast(2).Trim());

            // Keeps each output linked to one target: once a second link exists, the connection at
            // index 0 is dropped.
            if (output.ConnectionCount > 1) output.Disconnect(output.GetConnections()[0]);

            outputNode.exits[index].internalGUID = inputNode.sceneItem.internalGUID;
        }

        public override void OnRemoveConnection(NodePort port) {
            var output = port;
            var outputNode = port.node as SceneNode;

            if (!output.IsOutput && !output.IsDynamic) return;
            var index = int.Parse(output.fieldName.GetLast(2).Trim());

            outputNode.exits[index].internalGUID = "";
        }

        public string NodeName() {
            if (sceneItem == null) return "Missing Scene Items!!!";
            // For example, Assets/Scenes/Forest.unity with proxy name B gives "Forest B".
            return Path.GetFileNameWithoutExtension(sceneItem.sceneAssetPath) + (string.IsNullOrEmpty(sceneItem.sceneProxyName) ? "" : " " + sceneItem.sceneProxyName);
        }
    }
}
