/*
 * Callback type for reporting operation progress messages as strings.
 */
namespace ElbeTo
{
    public delegate void StateCallback(string state);
}
