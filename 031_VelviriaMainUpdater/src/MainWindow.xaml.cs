using System.Windows;

namespace Velviria.Main.Updater;

/// <summary>
/// Логика взаимодействия для MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        // Loads the layout from MainWindow.xaml; without it the window stays blank.
        InitializeComponent();
    }
}
