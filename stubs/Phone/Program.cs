// Stand-in for the tablet: starts the app as the Android activity would and lets a person use it by typed commands.
using System;

namespace Phone
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("Data folder: " + NativePages.DataFolder);
            var driver = new Driver();
            Console.WriteLine(driver.Start());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                if (line.Trim() == "")
                    continue;
                Console.WriteLine("> " + line);
                Console.WriteLine(driver.Run(line));
            }
        }
    }
}
