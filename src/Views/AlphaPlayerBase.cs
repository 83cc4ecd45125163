/*
 * Declares the abstract contract for a wrapped WPF player control: subclasses supply the volume
 * range, media display, refresh and story-spot callback, and call OnPageDisplayed to raise
 * PageDisplayed.
 */
using FTM.Interop.User32;
using FTM.Shared.Controls.WPFUtils;
using FTM.Utilities;
using System;
using System.Windows.Controls;

namespace FTM.Media.Views
{
    public abstract class AlphaPlayerBase : WpfControlWrapper, IVolumable
    {
        public abstract double VolumeMin { get; }

        public abstract double VolumeMax { get; }

        public abstract double VolumeCurrent { get; set; }

        /// <summary>
        /// Starts with an empty handler, so the event is never null and raising it needs no
        /// subscriber.
        /// </summary>
        public event System.EventHandler PageDisplayed = (s, e) => { };

        public virtual event EventHandler SoundSpotChanged;

        public abstract void DisplayMedia(TaldaTor.Shared.Interfaces.IMedia tapMedia, bool isRefresh = false);

        public abstract Action<string> AWStorySpotSelectionChanged { set; }

        public abstract void Refresh();

        protected static string LastAwalkfile { get; set; }

        protected static string LastAwalkSelectedSpot { get; set; }

        protected void OnPageDisplayed()
        {
            PageDisplayed?.Invoke(this, new EventArgs());
        }
    }
}
