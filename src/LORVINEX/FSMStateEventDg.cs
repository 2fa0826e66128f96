/*
 * Delegate type for methods taking no arguments and returning nothing.
 */
namespace LORVINEX
{
    public delegate void FSMStateEventDg();
}
