/*
 * Sends a GET (key 1) or an empty-body POST (key 2) to url through the FCWebRequest singleton.
 * When each request completes, it logs the WWW error text.
 */
using UnityEngine;
using TelmeLor.Framework.Networking;

public class TestWebRequest : MonoBehaviour {

	string url = string.Empty;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Alpha1))
		{
			TelmeLor.SingletonMonoBase<FCWebRequest>.Instance.Get(url, RequestDone);
		}
		if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			TelmeLor.SingletonMonoBase<FCWebRequest>.Instance.Post(url, string.Empty, RequestDone2);
		}
	}

	private void RequestDone(WWW www)
	{
		Debug.Log("RequestDone"+www.error);
	}
	private void RequestDone2(WWW www)
	{
		Debug.Log("RequestDone2"+www.error);
	}
}
