/*
 * String codes name each integration option, from "0" for none up to "5"; DefaultScale is a
 * separate integer constant.
 */
namespace Zensaro.Kiosk.Utils
{
    public static class Consts
    {
        public const string NoIntegration = "0";
        public const string Printer = "1";
        public const string Pavo = "2";
        public const string Hugin = "3";
        public const string Ingenico = "4";
        public const string InPos = "5";
        public const int DefaultScale = 1;
    }
}
