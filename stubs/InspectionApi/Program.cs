// Stand-in for the company's InspectionAppAPI server: starts the minimal API built by InspectionApiServer.
// Run: dotnet run --project stubs/InspectionApi -- --urls http://127.0.0.1:5080
namespace InspectionApi
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            InspectionApiServer.Build(args).Run();
        }
    }
}
