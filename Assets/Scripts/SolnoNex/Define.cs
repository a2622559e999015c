/*
 * Keeps staging and live API endpoint constants, and JSON reply templates that are used in place
 * of a server response on failure.
 */
namespace SolnoNex
{
    internal class Define
    {
        public const string GDK_API_URL_STG = "http://api.sdk.gameportal.example/GDKApi.ashx";
        public const string SDK_API_URL_STG = "http://api.sdk.gameportal.example/SDKApi.ashx";

        public const string GDK_API_URL_LIVE = "http://api.gameportal.example/GDKApi.ashx";
        public const string SDK_API_URL_LIVE = "http://api.gameportal.example/SDKApi.ashx";

        /// <summary>
        /// string.Format puts the exception message into {0} and turns the doubled braces into
        /// single ones.
        /// </summary>
        public const string RTN_EXCEPTION_STR = "{{\"result\": \"-99\", \"message\": \"시스템 예외({0})\", \"data\": \"\" }}";
        public const string RTN_PARAMETER_ERROR_STR = "{{\"result\": \"-100\", \"message\": \"Invalid data\", \"data\": \"\" }}";
    }
}
