/*
 * Posts a JSON string to a URL and hands the response text to an optional callback. Each call runs
 * its own coroutine, so requests can overlap. On timeout or on an error the callback is never
 * invoked.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NetworkManager : MonoBehaviour
{
    private const float MessageTimeout = 30.0f;

    public static NetworkManager Instance { get; private set; }

    void Awake()
    {
        // global singleton
        Instance = this;

        DontDestroyOnLoad(gameObject);
    }

    public void SendMessage(string url, string data, Action<string> callback = null)
    {
        StartCoroutine(SendMessageCoroutine(url, data, callback));
    }

    private IEnumerator SendMessageCoroutine(string url, string data, Action<string> callback)
    {
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

        var header = new Dictionary<string, string>()
        {
            { "Content-Type", "application/json" },
            { "Content-Length", encoding.GetByteCount(data).ToString()}
        };

        WWW www = new WWW(url, encoding.GetBytes(data), header);

        float timer = 0.0f;
        while (!www.isDone)
        {
            yield return null;
            // Unscaled time keeps the 30-second limit the same when Time.timeScale changes.
            timer += Time.unscaledDeltaTime;

            if (timer >= MessageTimeout)
            {
                www.Dispose();
                yield break;
            }
        }
        
        // handle error
        if (www.error != null && www.error != string.Empty)
        {
            www.Dispose();
            yield break;
        }

        string response = www.text;
        www.Dispose();

        // Only a completed request without an error reaches this point.
        if (callback != null) callback(response);
    }
}
