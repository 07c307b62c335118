/*
 * Declares State, a delegate type for methods that take no arguments and return nothing.
 */
namespace StateSwitching
{
    namespace StateGraphs
    {
        public delegate void State();
    }
}
