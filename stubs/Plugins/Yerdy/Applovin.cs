// Stand-in for the Yerdy SDK's Hooks.Applovin namespace (imported by the game; none of its types are used).
namespace Hooks.Applovin
{
}
