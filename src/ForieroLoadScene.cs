/*
 * Shows a scene for a set time, then fades out and loads sceneToLoad, and any simple tap skips the
 * wait. Start can first fade in through Scene.Fade. Either way it schedules LoadScene after
 * sceneDuration, from the fade's completion callback or directly.
 */
using UnityEngine;
using WelraNo;

public class ForieroLoadScene : MonoBehaviour
{
	public bool loadScene = true;
	public string sceneToLoad = "";
	public float sceneDuration = 3;

	public bool fadeIn = true;
	public float fadeInTime = 1;
	public Color fadeInFromColor = new Color(0,0,0,1);
	public Color fadeInToColor = new Color(0,0,0,0);

	public bool fadeOut = true;
	public float fadeOutTime = 1;
	public Color fadeOutFromColor = new Color(0,0,0,0);
	public Color fadeOutToColor = new Color(0,0,0,1);

	public bool destroy = false;

	bool loading;
	
	public void Start()
	{
		if (fadeIn)
		{
			Scene.Fade(fadeInTime, fadeInFromColor, fadeInToColor, () =>
			{
				if (destroy)
					Destroy(this);

				if (loadScene) Invoke("LoadScene", sceneDuration);
			});
		}
		else
		{
			if (loadScene) Invoke("LoadScene", sceneDuration);
		}
	}

	public void LoadScene()
	{
		// The loading flag lets only the first call, from the timer or a tap, start the
		// transition; later calls return at once.
		if (loading) return;
		
		loading = true;
		
		if (fadeOut)
		{
			Scene.Fade(fadeOutTime, fadeOutFromColor, fadeOutToColor, () =>
			{
				// With loadScene off, LoadScene still fades out but loads nothing.
				if (loadScene) UnityEngine.SceneManagement.SceneManager.LoadScene(sceneToLoad);
			});
		}
		else
		{
			if (loadScene) UnityEngine.SceneManagement.SceneManager.LoadScene(sceneToLoad);
		}
	}
	
	void OnEnable()
	{
		SubscribeTouchEvents();
	}

	void OnDisable()
	{
		UnsubscribeTouchEvents();
	}

	void OnDestroy()
	{
		UnsubscribeTouchEvents();
	}

	void SubscribeTouchEvents()
	{
		HedgehogTeam.EasyTouch.EasyTouch.On_SimpleTap += OnTap;
	}

	void UnsubscribeTouchEvents()
	{
		HedgehogTeam.EasyTouch.EasyTouch.On_SimpleTap -= OnTap;
	}
	
	void OnTap(HedgehogTeam.EasyTouch.Gesture gesture)
	{
		LoadScene();
	}
}
