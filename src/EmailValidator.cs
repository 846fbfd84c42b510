/// <summary>
/// Simple static class which can used to check validity of email addresses.
/// 
/// Usage:
///     var isValid = EmailValidator.Validate(email);   
/// </summary>
public static class EmailValidator
{
    /// <summary>
    /// Validate an email address
    /// </summary>
    /// <param name="email">String.</param>
    /// <returns> True if valid, false otherwise. </returns>
    public static bool Validate(string email)
    {
        if (email == null)
        {
            return false;
        }

        string[] substrings = email.Split('@');

        // Zero or several '@' characters give a part count other than 2 and fail.
        if (substrings.Length != 2)
        {
            return false;
        }

        // check neither substrings are empty or null, false since need characters both before and after '@'
        for (int i = 0; i < substrings.Length; i++)
        {
            if (string.IsNullOrEmpty(substrings[i]))
            {
                return false;
            }
        }

        // check domain
        string domain = substrings[1];
        // "a.b" is the shortest domain accepted.
        if (domain.Length < 3)
        {
            return false;
        }
        bool containsDot = false;
        // The loop stops at index 1, so a dot as the first domain character does not count, while
        // a trailing dot does: "a@ab." passes.
        for (int i = domain.Length - 1; i >= 1; i--)
        {
            if (domain[i] == '.')
            {
                containsDot = true;
                break;
            }
        }

        if (!containsDot)
        {
            return false;
        }

        return true;
    }
}
