/*
 * Applies this settings asset to the MBS server and login objects once, after the first scene
 * loads, and only when initialize is set. It points WPServer at server, or at localServer when
 * useLocalServer is set, sends requests by POST, and keeps the server object across scene loads.
 * It then initializes WPLoginCore, creates a persistent WULoginPrefs object if none exists, and
 * copies the fetch flags into it.
 */
using System.Diagnostics;
using WelraNo.Settings;
using UnityEngine;
using WelraNo;
using WelraNo.WordPress;
using MBS;
using Debug = UnityEngine.Debug;

[SettingsManager]
public class WPServerSettings : WelraNo.Settings.Settings<WPServerSettings>, ISettingsProvider {

	private static void InitBefore () {
	}

	[RuntimeInitializeOnLoadMethod ( RuntimeInitializeLoadType.AfterSceneLoad )]
    private static void InitAfter () {
		// Timing happens only in debug builds, and the elapsed time is logged at the end. The
		// early return when initialize is false skips that log.
		var stopWatch = Debug.isDebugBuild ? Stopwatch.StartNew () : null;

		if ( !instance.initialize ) return;

		MBS.WUCookie.LoadStoredCookie ();

		MBS.WPServer.Instance.use_online_url = !instance.useLocalServer;

		MBS.WPServer.Instance.online_url = instance.server;
		MBS.WPServer.Instance.offline_url = instance.localServer;

		MBS.WPServer.Instance.post_method = MBS.WPServer.eWussServerContactType.POST;
		MBS.WPServer.Instance.print_response_headers = false;
		
		GameObject.DontDestroyOnLoad ( WPServer.Instance.gameObject );

		WPLoginCore.Init ();

		if ( !WULoginPrefs.Instance ) {
			var prefsObject = new GameObject ( "WULoginPrefs" );
			prefsObject.AddComponent<WULoginPrefs> ();
			GameObject.DontDestroyOnLoad ( prefsObject );
		}

		WULoginPrefs.Instance.fetch_username = instance.fetch_username;
		WULoginPrefs.Instance.fetch_display_name = instance.fetch_display_name;
		WULoginPrefs.Instance.fetch_url = instance.fetch_url;
		WULoginPrefs.Instance.fetch_registration = instance.fetch_registration;
		WULoginPrefs.Instance.fetch_roles = instance.fetch_roles;
		WULoginPrefs.Instance.fetch_gravatar = instance.fetch_gravatar;
		WULoginPrefs.Instance.gravatar_type = instance.gravatar_type;
		if ( Debug.isDebugBuild ) Debug.Log ("METHOD STOPWATCH (WPServerSettings - AfterSceneLoad): " + stopWatch?.Elapsed);
	}

    public bool initialize;
	public bool useLocalServer;
	[Tooltip ( "https://www.domainname.com" )]
	public string server = "";
	[Tooltip ( "http://localhost:8080" )]
	public string localServer = "";

	public bool fetch_username;
	public bool fetch_display_name;
	public bool fetch_url;
	public bool fetch_registration;
	public bool fetch_roles;
	public bool fetch_gravatar;
	public MBS.WULGravatarTypes gravatar_type;

}
