// Stand-in for the Mono namespace: empty, only so the bare `using Mono;` lines compile (nothing from it is used).
namespace Mono
{
}
