/*
 * Two stage values, DEV and PROD, numbered 1 and 2, so neither equals default zero.
 */
namespace ShopInspection.Enums
{
    public enum Stage
    {
        DEV = 1,
        PROD = 2
    }
}
