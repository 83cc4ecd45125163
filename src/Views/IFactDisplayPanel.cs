using System;
using System.Windows.Forms;

namespace FTM.Media.Views {
    public interface IFactDisplayPanel {

        // Setting this to an object which doesn't correspond to the panel type
        // results in undefined behavior
        object PanelObject { get; set; }
        IFormatProvider FormatProvider { get; set; }

        //Provides us a way to update the display of this panel if the format has changed.
        string FormatString { get; set; }

        void SetActive();
        void SetInactive();

        bool Focus();

        bool UseHistoricalWeather { get; }
    }
}
