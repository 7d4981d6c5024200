using System.Windows.Controls;

namespace Velviria.Projects.Solratix.Main.Views
{
    /// <summary>
    /// Interaction logic for PatientProfileDView.xaml
    /// </summary>
    public partial class PatientProfileDView : UserControl
    {
        public PatientProfileDView()
        {
            InitializeComponent();
        }
    }
}
