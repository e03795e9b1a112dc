using System.Windows;

namespace Wosk
{
    public partial class App : Application
    {
    }
}
