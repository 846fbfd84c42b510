/*
 * Maps an error to text for the player. Connection and unknown errors get fixed messages in any
 * context, an application error with no context gets a generic message, and an application error
 * in a login or register context yields an empty string.
 */
using System;

public static class BSErrorMessages
{
    public enum Context { None, Login, Register }

    public static string GetErrorMessage(BSError error, Context context)
    {
        if (error.Type == BSError.ErrorType.Connection)
        {
            return "Error connecting to server, please try again in a few minutes.";
        }

        if (error.Type == BSError.ErrorType.Unknown)
        {
            return "An unknown error has occurred, please try again in a few minutes.";
        }

        switch (context)
        {
            case Context.None:
                return "An unknown error has occurred, please try again in a few minutes.";

            case Context.Login:
                break;

            case Context.Register:
                break;
        }

        return string.Empty;
    }
}
