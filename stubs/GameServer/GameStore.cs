// Stand-in for the game's server: the users and versus games it keeps in memory, and the rules of each request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

/// <summary>A request the server refuses: HTTP status and the message the client shows or tests.</summary>
public class ApiError : Exception
{
    public int Status { get; }

    public ApiError(int status, string message) : base(message)
    {
        Status = status;
    }
}

public class User
{
    public string Uuid = Guid.NewGuid().ToString();
    public string Secret = Guid.NewGuid().ToString("N");
    public string Name, Email, UserUniq, PasswordHash, PushToken;
    public ulong? UserId;
    public bool Invited;
    public float? Rating;
    public int Wins, Losses;
    public List<string> FacebookFriends = new List<string>();
    public List<string> Notifications = new List<string>();
    public List<string> Feedback = new List<string>();
}

public class Game
{
    public string Uuid = Guid.NewGuid().ToString();
    public string UuidOne, UuidTwo, UuidTurn, Status, ShortData, Data, ChallengeGame;
    public int Turn;
    public bool Random;
    public DateTime FirstTurnAt, LastTurnAt, UpdatedAt;
    // users who removed the game from their list, and when
    public Dictionary<string, DateTime> HiddenFor = new Dictionary<string, DateTime>();

    public bool Has(string uuid) { return uuid == UuidOne || uuid == UuidTwo; }
    public string Other(string uuid) { return uuid == UuidOne ? UuidTwo : UuidOne; }
}

public class GameStore
{
    readonly object sync = new object();
    readonly Dictionary<string, User> users = new Dictionary<string, User>();
    readonly Dictionary<string, Game> games = new Dictionary<string, Game>();
    DateTime lastStamp = DateTime.MinValue;

    // Strictly increasing, so a change is never stamped with the time a list was already answered at.
    DateTime Now()
    {
        DateTime now = DateTime.UtcNow;
        lastStamp = now > lastStamp ? now : lastStamp.AddTicks(1);
        return lastStamp;
    }

    public JsonObject Run(Func<JsonObject> action)
    {
        lock (sync) { return action(); }
    }

    // ACCOUNTS ==============================================================

    User FindUser(string uuid, string userUniq, ulong? userId)
    {
        if (uuid != null) return users.GetValueOrDefault(uuid);
        if (userUniq != null) return users.Values.FirstOrDefault(u => string.Equals(u.UserUniq, userUniq, StringComparison.OrdinalIgnoreCase));
        if (userId != null) return users.Values.FirstOrDefault(u => u.UserId == userId);
        return null;
    }

    User Existing(string uuid)
    {
        return users.GetValueOrDefault(uuid) ?? throw new ApiError(400, "User does not exist");
    }

    /// <summary>The user named in the path, who must have sent their login secret.</summary>
    public User Authorize(string uuid, string secret)
    {
        User user = Existing(uuid);
        if (secret == null || secret != user.Secret) throw new ApiError(403, "Invalid credentials");
        return user;
    }

    public JsonObject CreateUser(string name, string email, string userUniq, ulong? userId, bool invited, string password, string facebookToken)
    {
        if (userUniq == null && userId == null) throw new ApiError(400, "userUniq or userId required");
        User user = FindUser(null, userUniq, null) ?? FindUser(null, null, userId);
        if (user != null && !user.Invited) throw new ApiError(400, "User already exists");
        if (user != null && invited) return new JsonObject { ["user"] = Self(user) };

        string mailed = null;
        if (!invited && password == null)
        {
            if (facebookToken != null && userId == null) throw new ApiError(400, "userId required for a Facebook account");
            if (facebookToken == null && userUniq == null) throw new ApiError(401, "Missing credentials");
            // an email account with no password of its own: the server makes one and mails it to the user
            if (facebookToken == null)
            {
                mailed = Guid.NewGuid().ToString("N").Substring(0, 8);
                password = Md5(mailed);
            }
        }

        // a new account, or a real registration taking over the placeholder an invite made
        if (user == null)
        {
            user = new User();
            users[user.Uuid] = user;
        }
        user.Invited = invited;
        user.Name = name ?? user.Name ?? userUniq;
        user.Email = email ?? user.Email;
        user.UserUniq = userUniq ?? user.UserUniq;
        user.UserId = userId ?? user.UserId;
        user.PasswordHash = password;
        Console.WriteLine("user created: " + user.Uuid + " " + user.UserUniq + (invited ? " (invited)" : ""));
        if (mailed != null) Console.WriteLine("mail to " + (user.Email ?? user.UserUniq) + ": your password is " + mailed);
        return new JsonObject { ["user"] = Self(user), ["password"] = mailed != null ? password : null };
    }

    static string Md5(string text)
    {
        return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }

    public JsonObject Login(string uuid, string userUniq, ulong? userId, string pushToken, float? rating, string password, string facebookToken)
    {
        if (uuid == null && userUniq == null && userId == null) throw new ApiError(400, "uuid, userUniq or userId required");
        User user = FindUser(uuid, userUniq, userId) ?? throw new ApiError(400, "User does not exist");
        if (password != null)
        {
            if (user.PasswordHash == null || !string.Equals(user.PasswordHash, password, StringComparison.OrdinalIgnoreCase))
                throw new ApiError(401, "Invalid password");
        }
        else if (facebookToken != null)
        {
            // Facebook cannot be asked here: any token is taken for the account's Facebook id.
            if (user.UserId == null || user.Invited) throw new ApiError(403, "Facebook login not allowed for this user");
        }
        else
        {
            throw new ApiError(401, "Missing credentials");
        }

        if (pushToken != null) user.PushToken = pushToken;
        if (rating != null) user.Rating = rating;
        return new JsonObject { ["user"] = Self(user), ["secret"] = user.Secret };
    }

    public JsonObject UpdateUser(User user, string name, string email, string userUniq, ulong? userId)
    {
        if (userUniq != null && FindUser(null, userUniq, null) is User other && other != user)
            throw new ApiError(400, "User with that userUniq already exists");
        user.Name = name ?? user.Name;
        user.Email = email ?? user.Email;
        user.UserUniq = userUniq ?? user.UserUniq;
        user.UserId = userId ?? user.UserId;
        return new JsonObject { ["user"] = Self(user) };
    }

    public JsonObject GetUser(string uuid, string secret)
    {
        User user = Existing(uuid);
        return new JsonObject { ["user"] = secret == user.Secret ? Self(user) : Public(user) };
    }

    public JsonObject SubmitFriends(User user, List<string> facebookIds)
    {
        user.FacebookFriends = facebookIds;
        return new JsonObject { ["count"] = facebookIds.Count };
    }

    public JsonObject PostFeedback(string userUuid, string secret, string message)
    {
        if (string.IsNullOrWhiteSpace(message)) throw new ApiError(400, "Feedback message is empty");
        if (userUuid == null) throw new ApiError(403, "Login required");
        Authorize(userUuid, secret).Feedback.Add(message);
        Console.WriteLine("feedback from " + userUuid + ": " + message);
        return new JsonObject();
    }

    // GAMES =================================================================

    Game MyGame(User user, string gameUuid)
    {
        Game game = games.GetValueOrDefault(gameUuid);
        if (game == null || !game.Has(user.Uuid)) throw new ApiError(400, "Game does not exist");
        return game;
    }

    /// <summary>
    /// All the user's games, or with changedSince those changed since; a game the user removed
    /// since then comes back with turn -1 so the client drops it.
    /// </summary>
    public JsonObject GetGames(User user, DateTime? changedSince)
    {
        JsonArray list = new JsonArray();
        foreach (Game game in games.Values.Where(g => g.Has(user.Uuid)).OrderBy(g => g.UpdatedAt))
        {
            if (game.HiddenFor.TryGetValue(user.Uuid, out DateTime hiddenAt))
            {
                if (changedSince != null && hiddenAt > changedSince) list.Add(View(game, user, -1));
            }
            else if (changedSince == null || game.UpdatedAt > changedSince)
            {
                list.Add(View(game, user));
            }
        }
        return new JsonObject { ["games"] = list, ["lastUpdated"] = Date(Now()) };
    }

    public JsonObject CreateGame(User me, string opponentUuid, string opponentUniq, ulong? opponentId, string challengeUuid, string data)
    {
        if (opponentUuid == null && opponentUniq == null && opponentId == null) throw new ApiError(400, "Opponent required");
        User other = FindUser(opponentUuid, null, null) ?? FindUser(null, opponentUniq, null) ?? FindUser(null, null, opponentId);
        if (other == null) throw new ApiError(400, "User does not exist");
        if (other == me) throw new ApiError(400, "You cannot challenge yourself");
        if (string.IsNullOrEmpty(data)) throw new ApiError(400, "Missing game data");
        Game challenged = challengeUuid != null ? MyGame(me, challengeUuid) : null;

        DateTime now = Now();
        Game game = new Game { UuidOne = me.Uuid, UuidTwo = other.Uuid, UuidTurn = other.Uuid, Data = data,
                               FirstTurnAt = now, LastTurnAt = now, UpdatedAt = now };
        games[game.Uuid] = game;
        if (challenged != null)
        {
            challenged.ChallengeGame = game.Uuid;
            challenged.UpdatedAt = now;
        }
        return new JsonObject { ["game"] = View(game, me) };
    }

    /// <summary>
    /// Joins the waiting game (first turn played, no opponent) whose creator's rating is closest,
    /// longest waiting first; else opens a new game that waits for an opponent.
    /// </summary>
    public JsonObject Matchmake(User me)
    {
        Game waiting = games.Values
            .Where(g => g.UuidTwo == null && g.UuidOne != me.Uuid && g.Status == null && g.Data != null && g.HiddenFor.Count == 0)
            .OrderBy(g => RatingGap(me, users[g.UuidOne]))
            .ThenBy(g => g.LastTurnAt)
            .FirstOrDefault();

        DateTime now = Now();
        if (waiting != null)
        {
            waiting.UuidTwo = me.Uuid;
            waiting.UuidTurn = me.Uuid;
            waiting.UpdatedAt = now;
            return new JsonObject { ["game"] = View(waiting, me), ["hasOpponent"] = true };
        }

        Game game = new Game { UuidOne = me.Uuid, UuidTurn = me.Uuid, Random = true, FirstTurnAt = now, LastTurnAt = now, UpdatedAt = now };
        games[game.Uuid] = game;
        return new JsonObject { ["game"] = View(game, me), ["hasOpponent"] = false };
    }

    static float RatingGap(User a, User b)
    {
        return a.Rating != null && b.Rating != null ? Math.Abs(a.Rating.Value - b.Rating.Value) : float.MaxValue;
    }

    public JsonObject GetGameData(User me, string gameUuid)
    {
        Game game = MyGame(me, gameUuid);
        if (game.Data == null) throw new ApiError(400, "Game has no data yet");
        return new JsonObject { ["data"] = game.Data };
    }

    /// <summary>
    /// The player whose turn it is sends the new state; the turn passes to the other player, or
    /// with status "Win" (player one won) or "Lose" (player two won) the game ends.
    /// </summary>
    public JsonObject UpdateGame(User me, string gameUuid, string data, string status, string shortData)
    {
        Game game = MyGame(me, gameUuid);
        if (game.Status != null || game.HiddenFor.ContainsKey(me.Uuid)) throw new ApiError(400, "Game is over");
        if (game.UuidTurn != me.Uuid) throw new ApiError(400, "It is not your turn");
        if (string.IsNullOrEmpty(data)) throw new ApiError(400, "Missing game data");
        if (status != null && status != "Win" && status != "Lose") throw new ApiError(400, "Unknown status " + status);
        if (status != null && game.UuidTwo == null) throw new ApiError(400, "Game has no opponent");

        DateTime now = Now();
        game.Data = data;
        game.ShortData = shortData;
        game.Turn++;
        game.LastTurnAt = now;
        game.UpdatedAt = now;
        if (status != null)
        {
            game.Status = status;
            game.UuidTurn = null;
            Result(status == "Win" ? game.UuidOne : game.UuidTwo, status == "Win" ? game.UuidTwo : game.UuidOne);
        }
        else
        {
            game.UuidTurn = game.Other(me.Uuid);
        }
        return new JsonObject { ["game"] = View(game, me) };
    }

    void Result(string winner, string loser)
    {
        users[winner].Wins++;
        users[loser].Losses++;
    }

    /// <summary>
    /// Takes the game off the user's list; a running game with an opponent is first forfeited
    /// to that opponent. Removing an already removed game succeeds.
    /// </summary>
    public JsonObject DeleteGame(User me, string gameUuid)
    {
        Game game = MyGame(me, gameUuid);
        if (game.HiddenFor.ContainsKey(me.Uuid)) return new JsonObject();

        DateTime now = Now();
        if (game.Status == null && game.UuidTwo != null)
        {
            bool meIsOne = me.Uuid == game.UuidOne;
            game.Status = (meIsOne ? "Lose" : "Win") + " (forfeit)";
            game.UuidTurn = null;
            Result(game.Other(me.Uuid), me.Uuid);
        }
        game.HiddenFor[me.Uuid] = now;
        game.UpdatedAt = now;
        return new JsonObject();
    }

    /// <summary>Reminds the opponent of their turn; kept as a notification on their account.</summary>
    public JsonObject NotifyGame(User me, string gameUuid)
    {
        Game game = MyGame(me, gameUuid);
        if (game.UuidTwo == null) throw new ApiError(400, "Game has no opponent");
        if (game.Status != null) throw new ApiError(400, "Game is over");
        User other = users[game.Other(me.Uuid)];
        string message = me.Name + " is waiting for you to play";
        other.Notifications.Add(message);
        Console.WriteLine("notify " + other.Uuid + " (push token " + (other.PushToken ?? "none") + "): " + message);
        return new JsonObject();
    }

    // JSON ==================================================================

    static string Date(DateTime date)
    {
        return date.ToString("o");
    }

    static JsonObject Public(User user)
    {
        return new JsonObject
        {
            ["uuid"] = user.Uuid, ["name"] = user.Name, ["userId"] = user.UserId?.ToString(),
            ["wins"] = user.Wins, ["losses"] = user.Losses,
        };
    }

    static JsonObject Self(User user)
    {
        JsonObject json = Public(user);
        json["userUniq"] = user.UserUniq;
        json["email"] = user.Email;
        return json;
    }

    /// <summary>A game as the given user sees it: the other player is otherUser.</summary>
    JsonObject View(Game game, User viewer, int? turn = null, bool withChallenge = true)
    {
        string other = game.Other(viewer.Uuid);
        Game challenge = withChallenge && game.ChallengeGame != null ? games.GetValueOrDefault(game.ChallengeGame) : null;
        return new JsonObject
        {
            ["uuid"] = game.Uuid, ["uuidOne"] = game.UuidOne, ["uuidTurn"] = game.UuidTurn,
            ["otherUser"] = other != null ? Public(users[other]) : null,
            ["status"] = game.Status, ["shortData"] = game.ShortData,
            ["firstTurnAt"] = Date(game.FirstTurnAt), ["lastTurnAt"] = Date(game.LastTurnAt),
            ["turn"] = turn ?? game.Turn, ["random"] = game.Random,
            ["challengeGame"] = challenge != null ? View(challenge, viewer, null, false) : null,
        };
    }
}
