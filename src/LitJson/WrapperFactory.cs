/*
 * Delegate that takes no arguments and produces an IJsonWrapper on demand.
 */
namespace LitJson
{
	public delegate IJsonWrapper WrapperFactory();
}
