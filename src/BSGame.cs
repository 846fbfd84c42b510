using System;
using System.Collections.Generic;

/// <summary>
/// One versus game as the server lists it for the current user: the Other* members describe the
/// opponent, who is null while matchmaking has found no one.
/// </summary>
public class BSGame
{
    public string Uuid;
    public string UuidOne;
    public string UuidTurn;
    public BSUser OtherUser;
    // null while running; "Win" when player one won, "Lose" when player two won, with "forfeit" added for a forfeit.
    public string Status;
    // player one's total time minus player two's, as text; empty before any move
    public string ShortData;
    public DateTime FirstTurnAt;
    public DateTime LastTurnAt;
    // number of turns sent since the game was created; negative when the game is gone for this user
    public int Turn;
    public BSGame ChallengeGame;
    public bool isRandomGame;

    public string OtherUuid
    {
        get { return OtherUser != null ? OtherUser.Uuid : null; }
    }

    public string OtherName
    {
        get { return OtherUser != null ? OtherUser.Name : null; }
    }

    public ulong? OtherUserId
    {
        get { return OtherUser != null ? OtherUser.UserId : null; }
    }

    public static BSGame FromJson(Dictionary<string, object> json)
    {
        if (json == null)
        {
            return null;
        }

        BSGame game = new BSGame();
        game.Uuid = BSBaseService.JsonString(json, "uuid");
        game.UuidOne = BSBaseService.JsonString(json, "uuidOne");
        game.UuidTurn = BSBaseService.JsonString(json, "uuidTurn");
        game.OtherUser = BSUser.FromJson(BSBaseService.JsonObject(json, "otherUser"));
        game.Status = BSBaseService.JsonString(json, "status");
        game.ShortData = BSBaseService.JsonString(json, "shortData");
        game.FirstTurnAt = BSBaseService.JsonDate(json, "firstTurnAt") ?? DateTime.MinValue;
        game.LastTurnAt = BSBaseService.JsonDate(json, "lastTurnAt") ?? DateTime.MinValue;
        game.Turn = (int)BSBaseService.JsonLong(json, "turn");
        game.ChallengeGame = FromJson(BSBaseService.JsonObject(json, "challengeGame"));
        game.isRandomGame = json.ContainsKey("random") && true.Equals(json["random"]);
        return game;
    }

    public override string ToString()
    {
        return String.Format("[BSGame: {0} one={1} turn={2} ({3}) other={4} status={5} short={6} last={7:o}]",
                             Uuid, UuidOne, UuidTurn, Turn, OtherUuid, Status, ShortData, LastTurnAt);
    }
}
