// Stand-in for MBS.WULoginPrefs of the WordPress login client: which account fields a login or a
// registration asks the site for.
using UnityEngine;

namespace MBS
{
    public class WULoginPrefs : MonoBehaviour
    {
        public static WULoginPrefs Instance { get; private set; }

        public bool fetch_username;
        public bool fetch_display_name;
        public bool fetch_url;
        public bool fetch_registration;
        public bool fetch_roles;
        public bool fetch_gravatar;
        public WULGravatarTypes gravatar_type;

        void Awake() { Instance = this; }
    }
}
