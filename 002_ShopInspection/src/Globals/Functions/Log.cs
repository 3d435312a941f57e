/*
 * Appends a plain-text record of each submission to a log file in the directory given by the
 * platform INativePages service. Any failure is caught and only written to the console, so logging
 * does not interrupt the caller.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using ShopInspection.NativeServices;
using Xamarin.Forms;

namespace ShopInspection.Globals.Functions
{
    public static class Log
    {
        public static readonly string SUBMISSION_LOG_FILE_NAME = "SubmissionLog.txt";

        //Appends one submission (time, url, status, response body and the sent json) to the submission log file.
        public static async Task WriteSubmissionLogFileAsync(string url, HttpResponseMessage response, string json)
        {
            try
            {
                // A response without content is logged with an empty body.
                var responseBody = response.Content == null ? "" : await response.Content.ReadAsStringAsync();
                var entry = $"{DateTime.Now}\nURL: {url}\nSTATUS: {(int)response.StatusCode} {response.StatusCode}\nRESPONSE: {responseBody}\nJSON: {json}\n\n";
                var path = Path.Combine(DependencyService.Get<INativePages>().GetDirectoryPath(), SUBMISSION_LOG_FILE_NAME);
                // AppendAllText creates the file on first use and adds to its end afterwards, so
                // entries accumulate across submissions.
                File.AppendAllText(path, entry);
            }
            catch (Exception e)
            {
                Console.Write(e);
            }
        }
    }
}
