namespace TapjoyUnity
{
    /// <summary>
    /// An example of how to set up callback functions from Tapjoy.
    /// </summary>
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks 
    {
        /// <summary>
        /// An example Fyber user ID field.
        /// </summary>
        /// <returns>A Fyber user ID string.</returns>
        public override string GetFyberUserId()
        {
            // Returns an empty ID, so no Fyber user is supplied.
            return string.Empty;
        }
    }
}
