/*
 * Parameterless delegate type returning a bool, giving callers a yes-or-no answer.
 */
namespace LORVINEX
{
    public delegate bool FSMTransitionDg();
}
