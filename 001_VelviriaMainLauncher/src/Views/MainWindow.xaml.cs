using System.Windows;

namespace Velviria.Main.Launcher.Views
{
    // The shell: module menus (MainWindowViewModel) and the "ContentRegion" the screens open in.
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
