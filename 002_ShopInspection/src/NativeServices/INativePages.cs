/*
 * Platform-side calls: starting an Android activity from JSON, printing work cards, returning a
 * directory path.
 */
namespace ShopInspection.NativeServices
{
    public interface INativePages
    {
        void StartActivityInAndroid(string json);
        void PrintWorkCards();
        string GetDirectoryPath();
    }
}
