/*
 * Wraps one cashier chair entity for display and keeps a brush, StatusColor, in step with its
 * state. The brush is recomputed whenever a non-null Chair is assigned or IsSelected changes.
 */
using Velviria.Models.Entities;
using Prism.Mvvm;
using System.Windows.Media;

namespace Velviria.Modules.Trade.Main.ViewModels
{
    public class ChairDto: BindableBase
    {
        private TrCashierChairs chair;

        public TrCashierChairs Chair
        {
            get { return chair; }
            set 
            {
                SetProperty(ref chair, value);
                if(value != null)
                {
                    StatusColor = GetColor();
                }
            }
        }
        private SolidColorBrush statusColor;

        public SolidColorBrush StatusColor
        {
            get { return statusColor; }
            set { SetProperty(ref statusColor , value); }
        }

        /// <summary>
        /// Selection wins over state: a selected chair gets the selection color whether busy or
        /// not, and only then do free and busy chairs get their own colors. This reads
        /// chair.IsBusy, so Chair must be set unless IsSelected is true.
        /// </summary>
        private SolidColorBrush GetColor()
        {
            if (IsSelected)
                return (SolidColorBrush)new BrushConverter().ConvertFrom("#039be5");
            if (!chair.IsBusy)
                return (SolidColorBrush)new BrushConverter().ConvertFrom("#81d4fa");
            return (SolidColorBrush)new BrushConverter().ConvertFrom("#009688");
        }
        
        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                SetProperty(ref isSelected , value);
                StatusColor = GetColor();
            }
        }

        /// <summary>
        /// Reads Chair.Num, so Chair must be set.
        /// </summary>
        public string ChairName => Chair.Num.ToString();

    }
}
