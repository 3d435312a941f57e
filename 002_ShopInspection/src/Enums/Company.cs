/*
 * Enumerates two company values, numbered 1 and 2 rather than from 0.
 */
namespace ShopInspection.Enums
{
    public enum Company
    {
        Swift = 1,
        Knight = 2
    }
}
