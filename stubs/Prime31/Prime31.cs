// Stand-in for the Prime31 plugin namespace: empty, only so the bare `using Prime31;` lines compile (nothing from it is used).
namespace Prime31
{
}
