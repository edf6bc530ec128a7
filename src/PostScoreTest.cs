/*
 * Test component that posts a fixed score for a fixed entrant to a leaderboard endpoint each time
 * P is pressed, using a bearer Authorization header built in Start. It logs the response text, or
 * on error the error, the URL and every response header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PostScoreTest : MonoBehaviour
{
	private Dictionary<string, string> headers;
	private string authHeader;
	private string _token = "YOUR_ACCESS_TOKEN";


	
	void Start()
	{
		// Start must run before the first P press, since PostScore sends these headers.
		headers = new Dictionary<string, string>();
        authHeader = "Bearer " + _token;
        headers.Add("Authorization", authHeader);
	}
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.P))
		{
			StartCoroutine(PostScore());
			
		}
	
	}
	
	IEnumerator PostScore()
	{		
		string url = "https://leaderboard-dev.example/entwined/~leaderboard?_method=post&entrant=" + "100000000000001" + "&score=40000";
         string postData = "blank";
         byte[] pData = System.Text.Encoding.ASCII.GetBytes(postData.ToCharArray());
         WWW wwwObj = new WWW(url, null, headers);
         yield return wwwObj;
		
		if(wwwObj.error == null)
		{
			Debug.Log("Got Response : " + wwwObj.text);
		}
		else
		{
			Debug.LogError("Response Error : " + wwwObj.error + " : " + wwwObj.url);

	        foreach (KeyValuePair<String,String> entry in wwwObj.responseHeaders)
	        	Debug.Log(entry.Key + " : " + entry.Value);
		}
	}
	
}
