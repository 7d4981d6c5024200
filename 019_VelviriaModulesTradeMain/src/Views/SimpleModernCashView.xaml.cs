/*
 * Main cash window that sets the thread's culture to Persian (Iran). Closing the window or
 * clicking its close button ends the whole application, not just this window.
 */
using Syncfusion.Windows.Shared;
using Syncfusion.XlsIO;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Trade.Main.Views;

/// <summary>
/// Interaction logic for SimpleModernCashView.xaml
/// </summary>
public partial class SimpleModernCashView : Window
{
    public SimpleModernCashView()
    {
        InitializeComponent();
        // Passing true keeps any user overrides of the fa-IR settings for number and date
        // formatting on this thread.
        Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fa-Ir", true);
    }

    private void uc_Closing(object sender, CancelEventArgs e)
    {
        Application.Current.Shutdown();
    }

    private void minimize_Click(object sender, RoutedEventArgs e)
    {
        uc.WindowState = WindowState.Minimized;
    }

    private void close_Click(object sender, RoutedEventArgs e)
    {
        Application.Current.Shutdown();
    }
}
