// Stand-in for MBS.CMLData of the WordPress login client: one record of named string fields, sent to the
// server as a request and received back as its reply ("success", "message" and the asked-for fields).
using System.Collections.Generic;

namespace MBS
{
    public class CMLData
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        public void Set(string name, string value) { fields[name] = value; }

        /// <summary>The field's value, or "" when the record lacks it.</summary>
        public string String(string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : "";
        }
    }
}
