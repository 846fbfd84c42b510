/*
 * Request progress stages, numbered 0 to 2: Waiting, Reading, then Done.
 */
namespace HTTP
{
	public enum RequestState
	{
		Waiting,
		Reading,
		Done,
	}
}
