/*
 * Declares a callback type that takes one double signal value and returns nothing.
 */
namespace Peldatro.AudioFilter
{
    public delegate void InvokeDelegate(double signal);
}
