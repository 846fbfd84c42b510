using System.Collections;
using System;
using UnityEngine;

namespace HTTP
{

    /// <summary>
    ///     SimpleWWW Class : Use this instead of www class
    /// 
    ///         The Instance property creates its own game object the first time it is used.
    ///     
    ///         Currently, there are two Send functions
    ///             Send - Pass a request (of POST or GET) pass a response - creates a delegate for the response 
    ///             Send - Pass a request (of POST or GET) pass the request - creates a delegate for the request and checks for a valid response. 
    /// </summary>
    public class SimpleWWW : MonoBehaviour
    {
        private static SimpleWWW _instance = null;
        public static SimpleWWW Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Created on first access, on its own GameObject, so the coroutines have a
                    // host to run on.
                    _instance = new GameObject("SimpleWWW", typeof(SimpleWWW)).GetComponent<SimpleWWW>();
                }
                return _instance;
            }
        }

        public void Send(Request request, System.Action<Request> requestDelegate)
        {
            StartCoroutine(_Send(request, requestDelegate));
        }

        public void Send(Request request, System.Action<Response> responseDelegate)
        {
            StartCoroutine(_Send(request, responseDelegate));
        }

        /// <summary>
        /// Polls once per frame until done. On an exception the error is only logged and the
        /// response delegate is never called.
        /// </summary>
        private IEnumerator _Send(Request request, System.Action<Response> responseDelegate)
        {
            request.Send();
            while (!request.isDone)
                yield return new WaitForEndOfFrame();
            if (request.exception != null)
                Debug.LogError(request.exception);
            else
            {
                responseDelegate(request.response);
            }
        }

        /// <summary>
        /// Unlike the response overload, this delegate runs even when the request failed, so the
        /// caller must check request.exception.
        /// </summary>
        private IEnumerator _Send(Request request, System.Action<Request> requestDelegate)
        {
            request.Send();
            while (!request.isDone)
                yield return new WaitForEndOfFrame();
            requestDelegate(request);
        }
    }

    public class URL
    {
        /// <summary>
        /// Unreserved URI characters; every other character is percent-encoded.
        /// </summary>
        static string safeChars = @"-_.~abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        // Only use this if you're doing a POST request
        // Per its specification, WWWForm will handle all necessary 
        // percent-encoding and use a "+" instead of "%20"
        public static string Encode(string value)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (byte c in System.Text.Encoding.UTF8.GetBytes(value))
            {
                if (safeChars.IndexOf((char)c) != -1)
                {
                    sb.Append((char)c);
                }
                else
                {
                    // Encodes each UTF-8 byte: a space becomes %20 and 'é' becomes %C3%A9.
                    sb.Append('%' + String.Format("{0:X2}", (int)c));
                }
            }
            return sb.ToString();
        }
    }
}
