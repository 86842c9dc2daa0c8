// Stand-in for MBS.CML of the WordPress login client: the server's reply document that the success
// events carry, its records in order.
using System.Collections.Generic;

namespace MBS
{
    public class CML
    {
        public readonly List<CMLData> Elements = new List<CMLData>();

        internal CML(CMLData reply) { Elements.Add(reply); }
    }
}
