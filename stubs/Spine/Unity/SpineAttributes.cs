// Stand-in for spine-unity's inspector attributes: they mark a string field as naming a slot,
// animation or event for the editor's pickers and do nothing at run time.
using System;

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineSlot : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpineEvent : Attribute { }
}
