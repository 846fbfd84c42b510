// Namespace named by OpeningAnimation's `using BSStatsTracking;`; nothing in it is used.
namespace BSStatsTracking
{
}
