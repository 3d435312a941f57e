namespace ShopInspection.Models.Razor
{
    //Work card images as data URIs. The original art is missing: each is a blank 1x1 placeholder PNG.
    public static class ImageStrings
    {
        public const string HEADER = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR42mP4DwABAQEAHLCMmQAAAABJRU5ErkJggg==";
        public const string TRUCK_BACK = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR42mP4DwABAQEAHLCMmQAAAABJRU5ErkJggg==";
    }
}
