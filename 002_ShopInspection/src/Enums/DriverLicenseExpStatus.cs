/*
 * Three license expiration statuses with explicit codes from 256 to 258.
 */
namespace ShopInspection.Enums
{
	public enum DriverLicenseExpStatus
	{
		EXPIRED = 258,
		EXPIRES_45_DAYS_OR_LESS = 257,
		GOOD = 256
	}
}
