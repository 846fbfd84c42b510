/*
 * Credentials are turned into HTTP header name/value pairs: each subclass returns a fresh
 * dictionary from GetHeaders, and the three flags report whether the credential comes from an
 * outside provider and whether it goes with a user id or a user uniq. The Facebook variant sends
 * its access token as given. The password variant sends a lowercase hex MD5 string, either built
 * by CreateFromRawPassword or supplied already hashed.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;

public abstract class BSCredentials
{
    public abstract bool ExternalSource { get; }
    public abstract bool RequiresUserId { get; }
    public abstract bool RequiresUserUniq { get; }

    public abstract Dictionary<string, string> GetHeaders();

    public override string ToString()
    {
        // Renders as the runtime type name followed by each header in quotes. For example, a
        // password credential with hash "ab12" gives [BSPasswordCredentials "X-Password: ab12"  ],
        // with header values shown in full.
        Dictionary<string, string> headers = GetHeaders();

        string output = "[" + this.GetType().ToString() + " ";
        foreach (var entry in headers)
        {
            output += String.Format("\"{0}: {1}\"  ", entry.Key, entry.Value);
        }
        output += "]";

        return output;
    }
}

public class BSFacebookCredentials : BSCredentials
{
    private const string HEADER_NAME = "X-Facebook-Token";
    private string accessToken;

    public BSFacebookCredentials(string accessToken)
    {
        this.accessToken = accessToken;
    }

    public override bool ExternalSource
    {
        get { return true; }
    }

    public override bool RequiresUserId
    {
        get { return true; }
    }

    public override bool RequiresUserUniq
    {
        get { return false; }
    }

    public override Dictionary<string, string> GetHeaders()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add(HEADER_NAME, accessToken);
        return headers;
    }
}

public class BSPasswordCredentials : BSCredentials
{
    private const string HEADER_NAME = "X-Password";
    private string hashedPassword;

    public BSPasswordCredentials(string hashedPassword)
    {
        this.hashedPassword = hashedPassword;
    }

    public string HashedPassword
    {
        get { return hashedPassword; }
    }

    /// <summary>
    /// The UTF-8 bytes of the raw password go through MD5, which gives 16 bytes. Each byte becomes
    /// two lowercase hex digits, so the result is always 32 characters. A null password makes
    /// GetBytes throw.
    /// </summary>
    public static BSPasswordCredentials CreateFromRawPassword(string rawPassword)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = new System.Text.UTF8Encoding().GetBytes(rawPassword);
        hashBytes = md5.ComputeHash(hashBytes);

        StringBuilder sb = new StringBuilder();
        foreach (byte hashByte in hashBytes)
        {
            sb.Append(hashByte.ToString("x2").ToLower());
        }
        string hashedPassword = sb.ToString();
        return new BSPasswordCredentials(hashedPassword);
    }

    public override bool ExternalSource
    {
        get { return false; }
    }

    public override bool RequiresUserId
    {
        get { return false; }
    }

    public override bool RequiresUserUniq
    {
        get { return true; }
    }

    public override Dictionary<string, string> GetHeaders()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add(HEADER_NAME, hashedPassword);
        return headers;
    }
}
