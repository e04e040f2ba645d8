/*
 * A persistent object that records whether a request to a fixed web address returned a body
 * without error. It exposes the result through HasInternet and the static Shared reference. Awake
 * runs one test, and TestConnection can be run again with an optional callback that receives the
 * result.
 */
using UnityEngine;
using System.Collections;
using System;

public class InternetConnectionChecker : MonoBehaviour
{
    public static InternetConnectionChecker Shared { get; private set; }

    public bool HasInternet { get; private set; }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Shared = this;

        HasInternet = false;
        TestConnection();
    }

    public void TestConnection(Action<bool> callback = null)
    {
        // The coroutine is started from the iterator itself, since a start by name passes one
        // argument and WebRequest takes two.
        StartCoroutine(WebRequest("http://www.google.com", (Action<WWW>)((www) =>
            {
                // HasInternet stays false until the first request finishes.
                if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
                {
                    HasInternet = true;
                }
                else
                {
                    HasInternet = false;
                }

                if(callback != null)
                    callback(HasInternet);

            })));
    }

    IEnumerator WebRequest(string url, Action<WWW> callback)
    {
        WWW request = new WWW(url);
        yield return request;

        callback(request);
    }
}
