/*
 * Delegate type for methods with no parameters and no return value.
 */
namespace LORVINEX
{
    public delegate void VoidDelegate();
}
