/*
 * Subclasses call Send, which stores the method, path, serialized body, headers and callbacks so
 * SendRequest can resend the identical request later. RequestDone sorts each outcome: a transport
 * failure goes to ConnectionFailed, a non-2xx status to Fail, and a 2xx reply to onReply, whose
 * returned action runs after the component is destroyed. A connection failure can be parked in the
 * static awaitingRetry list while the network panel is up; RetryAll resends every parked service
 * and OfflineAll fails each with its stored error. The static JSON helpers read reply fields with
 * invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using MiniJSON;

/// <summary>
/// Base of the game-server services: each one sends one JSON request to ServerUrl and raises
/// exactly one success or failure callback, then removes itself. A connection failure is offered
/// for retry on the GuiMenuNetworkFailure panel unless overrideRetry is set.
/// </summary>
public abstract class BSBaseService : MonoBehaviour
{
    // Set from the host's --server option.
    public static string ServerUrl = "http://127.0.0.1:5080";

    private const string SECRET_HEADER = "X-Secret";

    // Services whose connection failed while the network panel is up; one Retry or Offline answers them all.
    private static List<BSBaseService> awaitingRetry = new List<BSBaseService>();

    public bool overrideRetry;

    /// <summary>
    /// Checked in RequestDone, RetryAll, OfflineAll and the awaitingRetry pruning, so a cancelled
    /// service never calls back.
    /// </summary>
    private bool cancelled;
    private string method;
    private string path;
    /// <summary>
    /// Serialized once in Send, so every retry sends the same bytes.
    /// </summary>
    private byte[] body;
    private Dictionary<string, string> headers;
    private Func<Dictionary<string, object>, Action> onReply;
    private Action<BSError> onError;
    /// <summary>
    /// Kept only so OfflineAll can report the original connection error.
    /// </summary>
    private BSError lastError;

    /// <summary>
    /// No callback fires after this; safe on a service that has already finished.
    /// </summary>
    public void Cancel()
    {
        cancelled = true;
        awaitingRetry.Remove(this);
        Destroy(this);
    }

    /// <summary>
    /// onReply reads the reply and returns the success callback to run; a reply it cannot read
    /// (an exception) is reported as an Unknown error instead.
    /// </summary>
    protected void Send(string method, string path, Dictionary<string, object> body, BSCredentials credentials,
                        Func<Dictionary<string, object>, Action> onReply, Action<BSError> onError)
    {
        this.method = method;
        this.path = path;
        this.body = body != null ? Encoding.UTF8.GetBytes(Json.Serialize(body)) : null;
        this.onReply = onReply;
        this.onError = onError;

        // Credential headers go in first; the user secret then overwrites any header of the same
        // name.
        headers = new Dictionary<string, string>();
        if (credentials != null)
        {
            foreach (var entry in credentials.GetHeaders())
            {
                headers[entry.Key] = entry.Value;
            }
        }
        if (BSUserManager.Instance != null && BSUserManager.Instance.CurrentUserSecret != null)
        {
            headers[SECRET_HEADER] = BSUserManager.Instance.CurrentUserSecret;
        }

        SendRequest();
    }

    private void SendRequest()
    {
        string url = ServerUrl.TrimEnd('/') + path;
        UtilScript.Log("BSBaseService - " + method + " " + url);
        HTTP.Request request = body != null ? new HTTP.Request(method, url, body) : new HTTP.Request(method, url);
        request.SetHeader("Content-Type", "application/json");
        foreach (var entry in headers)
        {
            request.SetHeader(entry.Key, entry.Value);
        }
        HTTP.SimpleWWW.Instance.Send(request, (Action<HTTP.Request>)RequestDone);
    }

    private void RequestDone(HTTP.Request request)
    {
        // The !this check uses Unity's destroyed-object test, so a reply arriving after the
        // component was destroyed is dropped.
        if (cancelled || !this)
        {
            return;
        }

        // A request with no exception but no response is still treated as a connection failure,
        // with the message "No response".
        if (request.exception != null || request.response == null)
        {
            string message = request.exception != null ? request.exception.Message : "No response";
            ConnectionFailed(new BSError(BSError.ErrorType.Connection, 0, message));
            return;
        }

        int status = request.response.status;
        string text = request.response.Text;
        Dictionary<string, object> reply = null;
        if (!string.IsNullOrEmpty(text))
        {
            // Text that parses to anything other than a JSON object leaves reply null.
            reply = Json.Deserialize(text) as Dictionary<string, object>;
        }

        if (status < 200 || status >= 300)
        {
            string message = reply != null && reply.ContainsKey("error") ? reply["error"] as string : text;
            // For example, 404 or 500 becomes Application, while 302 becomes Unknown. The message
            // prefers the reply's "error" field over the raw text.
            BSError.ErrorType type = status >= 400 && status < 600 ? BSError.ErrorType.Application : BSError.ErrorType.Unknown;
            Fail(new BSError(type, status, message));
            return;
        }

        Action success;
        try
        {
            // An empty body, such as on a 204, reaches onReply as an empty dictionary rather than
            // null.
            success = onReply(reply ?? new Dictionary<string, object>());
        }
        catch (Exception e)
        {
            Fail(new BSError(BSError.ErrorType.Unknown, status, "Unreadable server reply: " + e.Message));
            return;
        }

        Destroy(this);
        success();
    }

    private void ConnectionFailed(BSError error)
    {
        GuiMenuNetworkFailure panel = null;
        if (!overrideRetry)
        {
            // FindObjectsOfTypeAll also returns inactive objects, so the panel is found while it
            // is hidden.
            UnityEngine.Object[] panels = Resources.FindObjectsOfTypeAll(typeof(GuiMenuNetworkFailure));
            panel = panels.Length > 0 ? (GuiMenuNetworkFailure)panels[0] : null;
        }

        if (panel == null)
        {
            Fail(error);
            return;
        }

        lastError = error;
        // Destroyed or cancelled services are pruned first, so the Count == 1 test below means
        // this is the only live failure.
        awaitingRetry.RemoveAll(service => !service || service.cancelled);
        awaitingRetry.Add(this);
        // Only the first parked failure opens the panel; later ones wait on the list for the same
        // Retry or Offline answer.
        if (awaitingRetry.Count == 1)
        {
            panel.Show(error, RetryAll, OfflineAll);
        }
    }

    private static void RetryAll()
    {
        // The list is copied and cleared before resending, so a retry that fails again starts a
        // fresh list and reopens the panel.
        List<BSBaseService> services = new List<BSBaseService>(awaitingRetry);
        awaitingRetry.Clear();
        foreach (BSBaseService service in services)
        {
            if (service && !service.cancelled)
            {
                service.SendRequest();
            }
        }
    }

    private static void OfflineAll()
    {
        List<BSBaseService> services = new List<BSBaseService>(awaitingRetry);
        awaitingRetry.Clear();
        foreach (BSBaseService service in services)
        {
            if (service && !service.cancelled)
            {
                service.Fail(service.lastError);
            }
        }
    }

    /// <summary>
    /// The component is destroyed before onError runs, as on the success path.
    /// </summary>
    private void Fail(BSError error)
    {
        UtilScript.Log("BSBaseService - " + method + " " + path + " failed: " + error);
        Destroy(this);
        onError(error);
    }

    // JSON HELPERS ==========================================================

    protected static string UserPath(BSUser user)
    {
        // The uuid is escaped so characters such as "/" can't split the path.
        return "/users/" + Uri.EscapeDataString(user.Uuid);
    }

    protected static string GamePath(BSUser user, BSGame game)
    {
        return UserPath(user) + "/games/" + Uri.EscapeDataString(game.Uuid);
    }

    protected static BSUser ReadUser(Dictionary<string, object> reply)
    {
        BSUser user = BSUser.FromJson(JsonObject(reply, "user"));
        if (user == null || user.Uuid == null)
        {
            throw new FormatException("no user");
        }
        return user;
    }

    protected static BSGame ReadGame(Dictionary<string, object> reply)
    {
        BSGame game = BSGame.FromJson(JsonObject(reply, "game"));
        if (game == null || game.Uuid == null)
        {
            throw new FormatException("no game");
        }
        return game;
    }

    public static Dictionary<string, object> JsonObject(Dictionary<string, object> json, string key)
    {
        // Tolerates a null json, and gives null for a key whose value isn't a JSON object.
        return json != null && json.ContainsKey(key) ? json[key] as Dictionary<string, object> : null;
    }

    public static string JsonString(Dictionary<string, object> json, string key)
    {
        return json.ContainsKey(key) && json[key] != null ? Convert.ToString(json[key], CultureInfo.InvariantCulture) : null;
    }

    public static long JsonLong(Dictionary<string, object> json, string key)
    {
        // A missing or null key gives 0, while JsonULong gives null so absence stays visible.
        return json.ContainsKey(key) && json[key] != null ? Convert.ToInt64(json[key], CultureInfo.InvariantCulture) : 0;
    }

    public static ulong? JsonULong(Dictionary<string, object> json, string key)
    {
        return json.ContainsKey(key) && json[key] != null ? (ulong?)Convert.ToUInt64(json[key], CultureInfo.InvariantCulture) : null;
    }

    public static DateTime? JsonDate(Dictionary<string, object> json, string key)
    {
        string text = JsonString(json, key);
        if (text == null)
        {
            return null;
        }
        // A string with no zone is taken as UTC, and the result is a UTC DateTime.
        return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }

    protected static string FormatDate(DateTime date)
    {
        // Writes the round-trip "o" format in UTC, which JsonDate parses back.
        return date.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture);
    }
}
