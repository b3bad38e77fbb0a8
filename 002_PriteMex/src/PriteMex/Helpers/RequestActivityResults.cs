/*
 * Integer codes only; RESULT_RELOGIN and RequestCode.RequestLogin both have the value 1.
 */
namespace PriteMex.Helpers
{
    // Codigos de StartActivityForResult
    public static class RequestActivityResults
    {
        public const int RESULT_RELOGIN = 1;
        public const int RESULT_REFRESH = 2;
    }

    public enum RequestCode
    {
        RequestLogin = 1
    }
}
