/*
 * Scene graph whose current field holds the last entered node and is not serialized.
 */
using System;
using XNode;

namespace WelraNo.xNode.SceneManager
{
    public class ScenesGraph : NodeGraph
    {
        [NonSerialized]
        public SceneNode current;
    }
}
