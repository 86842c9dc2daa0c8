// Stand-in for PlayMaker's variable types (HutongGames.PlayMaker): NamedVariable and the Fsm* values an action field or an FSM variable holds.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class NamedVariable
    {
        public string Name { get; set; }
        // A field that should name a variable but names none is None.
        public bool UseVariable { get; set; }
        public bool IsNone { get { return UseVariable && string.IsNullOrEmpty(Name); } }
    }

    [Serializable]
    public class FsmBool : NamedVariable
    {
        public bool Value { get; set; }
        public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; }
    }

    [Serializable]
    public class FsmInt : NamedVariable
    {
        public int Value { get; set; }
        public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
    }

    [Serializable]
    public class FsmFloat : NamedVariable
    {
        public float Value { get; set; }
        public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
    }

    [Serializable]
    public class FsmString : NamedVariable
    {
        string value = "";
        public string Value { get { return value; } set { this.value = value ?? ""; } }
        public static implicit operator FsmString(string value) { return new FsmString { Value = value }; }
        public override string ToString() { return value; }
    }

    [Serializable]
    public class FsmColor : NamedVariable
    {
        public Color Value { get; set; }
        public static implicit operator FsmColor(Color value) { return new FsmColor { Value = value }; }
    }

    /// <summary>
    /// This stub holds no Value, unlike PlayMaker's FsmVector2, which holds a Vector2 Value.
    /// </summary>
    [Serializable]
    public class FsmVector2 : NamedVariable
    {
    }

    [Serializable]
    public class FsmVector3 : NamedVariable
    {
        public Vector3 Value { get; set; }
        public static implicit operator FsmVector3(Vector3 value) { return new FsmVector3 { Value = value }; }
    }

    [Serializable]
    public class FsmGameObject : NamedVariable
    {
        public GameObject Value { get; set; }
        public static implicit operator FsmGameObject(GameObject value) { return new FsmGameObject { Value = value }; }
    }

    [Serializable]
    public class FsmObject : NamedVariable
    {
        public UnityEngine.Object Value { get; set; }
        public static implicit operator FsmObject(UnityEngine.Object value) { return new FsmObject { Value = value }; }
    }

    [Serializable]
    public class FsmTexture : NamedVariable
    {
        public Texture Value { get; set; }
    }

    [Serializable]
    public class FsmEnum : NamedVariable
    {
        public Enum Value { get; set; }
        public static implicit operator FsmEnum(Enum value) { return new FsmEnum { Value = value }; }
    }

    [Serializable]
    public class FsmAnimationCurve
    {
        public AnimationCurve curve = new AnimationCurve();
    }

    [Serializable]
    public class FsmArray : NamedVariable
    {
        public string[] stringValues { get; set; } = new string[0];
    }

    // Which GameObject an action works on: the FSM's owner, or the one given.
    public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

    [Serializable]
    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption { get; set; }
        public FsmGameObject GameObject { get; set; } = new FsmGameObject();
    }

    // An event by name; a state's transitions are keyed by it.
    [Serializable]
    public class FsmEvent
    {
        FsmEvent() { }
        public FsmEvent(string name) { Name = name; }
        public string Name { get; private set; }
    }
}
