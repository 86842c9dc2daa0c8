// Stand-in for PlayMaker's FsmVariables (HutongGames.PlayMaker): an FSM's named variables, found by name; a name not yet there gets a new variable.
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmVariables
    {
        internal List<NamedVariable> variables = new List<NamedVariable>();

        public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
        public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
        public FsmFloat GetFsmFloat(string name) { return Get<FsmFloat>(name); }
        public FsmString GetFsmString(string name) { return Get<FsmString>(name); }
        public FsmColor GetFsmColor(string name) { return Get<FsmColor>(name); }
        public FsmArray GetFsmArray(string name) { return Get<FsmArray>(name); }

        T Get<T>(string name) where T : NamedVariable, new()
        {
            foreach (var v in variables)
                if (v.Name == name && v is T found) return found;
            // An unknown name gets a new variable here, which then stays in the list; PlayMaker's
            // own FsmVariables returns null instead.
            var added = new T { Name = name, UseVariable = true };
            variables.Add(added);
            return added;
        }
    }
}
