/*
 * Application class for the WiFi program; it declares no members itself.
 */
using System.Windows;

namespace WiFi
{
    public class App : Application
    {
    }
}
