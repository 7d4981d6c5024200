/*
 * Code-behind of the bank-to-bank transfer dialog; it only loads its XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velviria.Modules.Exchequer.Main.Views
{
    /// <summary>
    /// Interaction logic for BankToBankDView.xaml
    /// </summary>
    public partial class BankToBankDView : UserControl
    {
        public BankToBankDView()
        {
            InitializeComponent();
        }
    }
}
