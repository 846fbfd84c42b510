/*
 * Holds one error as a type, a numeric code and a message, none of which change after
 * construction; DEFAULT is a single shared Unknown error.
 */
using System;

public class BSError
{
    public enum ErrorType { Connection, Application, Unknown }

    private ErrorType _errorType;
    private int _errorCode;
    private string _message;

    public static readonly BSError DEFAULT = new BSError(ErrorType.Unknown, "An unknown error has occured.");

    private BSError() { }

    /// <summary>
    /// The code stays 0 when this constructor is used.
    /// </summary>
    public BSError(ErrorType errorType, string message)
    {
        this._errorType = errorType;
        this._message = message;
    }

    public BSError(ErrorType errorType, int errorCode, string message)
    {
        this._errorType = errorType;
        this._errorCode = errorCode;
        this._message = message;
    }

    public ErrorType Type
    {
        get { return _errorType; }
    }

    public int ErrorCode
    {
        get { return _errorCode; }
    }

    /// <summary>
    /// Never returns null: a missing message reads as an empty string.
    /// </summary>
    public string Message
    {
        get { return _message != null ? _message : string.Empty; }
    }

    public override string ToString()
    {
        return String.Format("[BSError: {0} (Type: {1}, Code: {2})", _message, _errorType, _errorCode);
    }
}
