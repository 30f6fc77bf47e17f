/*
 * Declares a parameterless void delegate type visible only within this assembly.
 */
namespace PelveNex
{
    internal delegate void Invoker();
}
