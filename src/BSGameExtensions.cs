/*
 * Extension helpers that interpret a BSGame from the signed-in user's point of view, and most of
 * them read that user's Uuid from BSUserManager.Instance.CurrentUser. Turn, side and local
 * time-difference results come from comparing that Uuid with UuidTurn or UuidOne, so CurrentUser
 * must be set before they are called. Status drives the game-over, winner and UI text results.
 * ShortData holds a float, parsed with the invariant culture, for the time-difference methods.
 */
using System;
using UnityEngine;

public static class BSGameExtensions
{
    /// <summary>
    /// Buckets for grouping games; GetSublist checks GameOver first, then chooses YourTurn or
    /// TheirTurn.
    /// </summary>
    public enum Sublist
    {
        YourTurn,
        TheirTurn,
        GameOver
    }

    public static bool IsMyTurn(this BSGame game)
    {
        string myUuid = BSUserManager.Instance.CurrentUser.Uuid;
        return game.UuidTurn == myUuid;
    }

    public static bool IsGameOver(this BSGame game)
    {
        // Any non-null Status counts as over here, even an empty string, whereas GetWinner and
        // GetUIStatusString treat an empty Status the same as null.
        return game.Status != null;
    }

    public static Sublist GetSublist(this BSGame game)
    {
        if (game.IsGameOver())
        {
            return Sublist.GameOver;
        }

        return game.IsMyTurn() ? Sublist.YourTurn : Sublist.TheirTurn;
    }

    public static Player GetMyPlayer(this BSGame game)
    {
        string userUuid = BSUserManager.Instance.CurrentUser.Uuid;
        
        // Any user who is not UuidOne gets Player.Two, including a user who is not in this game at
        // all.
        return game.UuidOne == userUuid ? Player.One : Player.Two;
    } 

    public static Player? GetWinner(this BSGame game)
    {
        // "Win" maps to Player.One and "Lose" to Player.Two; an empty Status or any other text
        // gives null.
        if (string.IsNullOrEmpty(game.Status))
        {
            return null;
        }

        if (game.Status == "Win")
        {
            return Player.One;
        }

        if (game.Status == "Lose")
        {
            return Player.Two;
        }

        return null;
    } 

    public static int SortByLastUpdatedDesc(BSGame x, BSGame y)
    {
        // Comparison for List.Sort; the arguments are swapped so that the most recent LastTurnAt
        // sorts first.
        return DateTime.Compare(y.LastTurnAt, x.LastTurnAt);
    }

    public static string GetTimeDifferenceString(this BSGame game)
    {
        if (string.IsNullOrEmpty(game.ShortData))
        {
            return null;
        }

        float timeDifference = 0.0f;
        // The invariant culture keeps "1.5" valid on devices whose locale uses a comma as the
        // decimal separator; a failed parse falls through to return null.
        if (float.TryParse(game.ShortData, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out timeDifference))
        {
            string userUuid = BSUserManager.Instance.CurrentUser.Uuid;

            if (userUuid == game.UuidOne)
            {
                return FloatFormatter.FormatTime(timeDifference);
            }
            else
            {
                // The stored value is taken from player one's side, so it is negated for everyone
                // else: ShortData "2.5" gives FormatTime(-2.5) for player two.
                return FloatFormatter.FormatTime(timeDifference * -1f);
            }
        }

        return null;
    } 

    public static float GetTimeDifference(this BSGame game)
    {
        if (string.IsNullOrEmpty(game.ShortData))
        {
            return 0.0f;
        }

        float timeDifference = 0.0f;
        // Unlike the other two helpers, this returns the raw value with no adjustment for the
        // local player; empty or unparsable data gives 0.
        if (float.TryParse(game.ShortData, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out timeDifference))
        {
            return timeDifference;
        }

        return 0.0f;
    }  

    public static float GetTimeDifferenceForLocalPlayer(this BSGame game)
    {
        if (string.IsNullOrEmpty(game.ShortData))
        {
            return 0.0f;
        }

        float timeDifference = 0.0f;
        if (float.TryParse(game.ShortData, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out timeDifference))
        {
            string userUuid = BSUserManager.Instance.CurrentUser.Uuid;

            if (userUuid == game.UuidOne)
            {
                return timeDifference;
            }
            else
            {
                return timeDifference * -1f;
            }
        }

        return 0.0f;
    }

    public static string GetUIStatusString(this BSGame game)
    {
        string uuid = BSUserManager.Instance.CurrentUser.Uuid;
        string status = string.Empty;

        if (string.IsNullOrEmpty(game.Status))
        {
            if (game.UuidTurn == uuid)
            {
                // On our turn, a null OtherUuid shows a waiting message, and an opponent with no
                // ShortData yet is shown as a new challenge.
                if (game.OtherUuid == null)
                {
                    status = "waiting for you...";
                }
                else if (string.IsNullOrEmpty(game.ShortData))
                {
                    status = "has challenged you to a game!";
                }
                else
                {
                    status = "Your turn to play";
                }
            }
            else
            {
                if (game.OtherName != null)
                {
                    status = string.Format("It's {0}'s turn to play", game.OtherName);
                }
                else
                {
                    status = string.Format("It's your opponent's turn to play", game.OtherName);
                }
            }
        }
        else
        {
            // Any non-empty Status means the game has finished.
            status = "Tap for results";
        }
        
        return status;
    }

    public static string GetLastUpdatedString(this BSGame game)
    {
        DateTime now = DateTime.UtcNow;
        DateTime lastUpdate = game.LastTurnAt;

        // LastTurnAt is measured against UtcNow.
        TimeSpan timeSpan = now.Subtract(lastUpdate);

        // handle negative time span, return nothing
        if (timeSpan < new TimeSpan(0, -5, 0))
        {
            return string.Empty;
        }

        // The largest non-zero unit wins, so 1 day 5 hours gives "1 day ago". Spans between -5
        // minutes and zero pass the guard above but have no positive part, so -3 minutes falls
        // through to "a moment ago".
        return timeSpan.Days == 1 ? "1 day ago" :
            timeSpan.Days > 0 ? string.Format("{0} days ago", timeSpan.Days) :
            timeSpan.Hours == 1 ? "1 hour ago" :
            timeSpan.Hours > 0 ? string.Format("{0} hours ago", timeSpan.Hours) :
            timeSpan.Minutes == 1 ? "1 minute ago" :
            timeSpan.Minutes > 0 ? string.Format("{0} minutes ago", timeSpan.Minutes) :
            "a moment ago";
    }
}
