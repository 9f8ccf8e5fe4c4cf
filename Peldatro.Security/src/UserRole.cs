/*
 * Two roles; Administrator, value 0, is CurrentRole's starting value.
 */
namespace Peldatro.Security
{
    public enum UserRole
    {
        Administrator,
        Operator
    }
}
