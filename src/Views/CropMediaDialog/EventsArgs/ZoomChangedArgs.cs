/*
 * Reports a zoom change as the stretch mode now in effect, together with the numeric zoom value.
 */
using FTM.Shared.Controls.WPFControls.ImageViewer2.Enums;

namespace FTM.Media.Views.CropMediaDialog.EventsArgs
{
    public class ZoomChangedArgs : System.EventArgs
    {
        #region Properties
        public Stretch ZoomBehavior { get; private set; }

        public double ZoomPercent { get; private set; }
        #endregion

        #region Constructor
        public ZoomChangedArgs(Stretch zoomBehavior, double zoomPercent)
        {
            ZoomBehavior = zoomBehavior;
            ZoomPercent = zoomPercent;
        }
        #endregion
    }
}
