// Stand-in for the SessionM SDK's ISessionMCallback (the game implements it with no members).
public interface ISessionMCallback
{
}
