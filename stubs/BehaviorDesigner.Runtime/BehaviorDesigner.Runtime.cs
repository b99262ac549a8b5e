// Stand-in for the Behavior Designer runtime namespace: empty, only so the bare `using BehaviorDesigner.Runtime;` line compiles (nothing from it is used).
namespace BehaviorDesigner.Runtime
{
}
