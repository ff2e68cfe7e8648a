/*
 * Delegate that passes all call arguments packed into one object array.
 */
namespace TalvaTia
{
    public delegate void MethodCallInvoker(object[] o);
}
