namespace cyteRia
{
    using System.Windows;

    public partial class App : Application
    {

    }
}
