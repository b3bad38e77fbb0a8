/*
 * Holds the game server's base address in a single public static field that can be reassigned at
 * run time.
 */
using PriteMex.Models;
using ModernHttpClient;
using System.Net.Http;

namespace PriteMex.Helpers
{
    public static class ApiHelper
    {
        public static string apiHost = "https://api-us.gameserver.example";
    }
}
