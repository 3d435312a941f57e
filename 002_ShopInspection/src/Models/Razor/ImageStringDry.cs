namespace ShopInspection.Models.Razor
{
    //Back page of the dry trailer work card as a data URI. The original art is missing: a blank 1x1 placeholder PNG.
    public static class ImageStringDry
    {
        public const string DRY_BACK = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR42mP4DwABAQEAHLCMmQAAAABJRU5ErkJggg==";
    }
}
