using System.Windows;

namespace SerialCommC
{
    public partial class App : Application
    {
    }
}
