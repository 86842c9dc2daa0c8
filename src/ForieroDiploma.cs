/*
 * Posts a player's diploma details and the selected language as a multipart form to a web service,
 * and hands back the response decoded as a texture. Send creates the single component on demand
 * and forwards to DiplomaSend. DiplomaSend stores the callbacks and starts the DiplomaWWW
 * coroutine, which reports through onSuccess or onFail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using WelraNo;

public class ForieroDiploma : MonoBehaviour
{
	public static ForieroDiploma singleton;
	
	public struct DiplomaStruct
	{
		public string background;
		public string name;
		public string lastname;
		public string email;
		public string result;
	}
	
	void Awake()
	{
		//Check if instance already exists
		if (singleton != null)
		{
			//If instance already exists and it's not this:
			if (Foriero.debug) Debug.Log("Diploma is likely sending.");
			// A second instance removes its whole GameObject immediately, so only the first stays
			// reachable through singleton.
			DestroyImmediate(gameObject); //Destroy us.
			return; //Return so that nothing after this does anything.
		}
		singleton = this;
	}
	
	/// <summary>
	/// Callbacks are held per component, so a new DiplomaSend before an earlier request finishes
	/// replaces the callbacks that request will call.
	/// </summary>
	Action<Texture2D> onSuccess;
	Action<string> onFail;
	public void DiplomaSend(DiplomaStruct diplomaStruct, Action<Texture2D> OnSuccess, Action<string> OnFail)
	{
		onSuccess = OnSuccess;
		onFail = OnFail;
		StartCoroutine(DiplomaWWW(diplomaStruct));
	}

	IEnumerator DiplomaWWW(DiplomaStruct diplomaStruct)
	{
		string url = "https://diploma-service.example/unity/diploma/diploma.php";
		
		List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
		formData.Add(new MultipartFormDataSection("email", diplomaStruct.email));
		formData.Add(new MultipartFormDataSection("name", diplomaStruct.name));
		formData.Add(new MultipartFormDataSection("lastname", diplomaStruct.lastname));
		formData.Add(new MultipartFormDataSection("background", diplomaStruct.background));
		formData.Add(new MultipartFormDataSection("result", diplomaStruct.result));
		formData.Add(new MultipartFormDataSection("lang", Lang.selectedLanguage.ToString()));

		using (var www = UnityWebRequest.Post(url, formData))
		{
			// The response body is decoded as an image rather than kept as text.
			www.downloadHandler = new DownloadHandlerTexture();
			yield return www.SendWebRequest();

			if (www.isNetworkError || www.isHttpError)
			{
				Debug.Log(www.error);
				onFail?.Invoke(www.error);
			}
			else
			{
				DownloadHandlerTexture handler = (DownloadHandlerTexture)www.downloadHandler;
				onSuccess?.Invoke(handler.texture);
			}
		}
	}

	public static void Send(DiplomaStruct diplomaStruct, Action<Texture2D> OnSuccess, Action<string> OnFail)
	{
		if (singleton == null)
		{
			var gameObject = new GameObject();
			// AddComponent runs Awake at once, which assigns singleton before the call below uses
			// it.
			gameObject.AddComponent<ForieroDiploma>();
			gameObject.name = "ForieroDiploma";
		}
		singleton.DiplomaSend(diplomaStruct, OnSuccess, OnFail);
	}

	public static void Trash()
	{
		// Unity's null check treats a destroyed component as null, so once destruction completes a
		// later Send builds a new one.
		if (singleton != null) Destroy(singleton.gameObject);
	}
}
