// The private and watermark check boxes of the media details, bound to WatermarkMediaPanelVm.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using FTM.Data.NextDB.Managers;
using Microsoft.Practices.CompositeUI;

namespace FTM.Shared.Controls.WatermarkMediaPanel
{
    /// <summary>
    /// The bindings go by property name, so whatever DataContext is set must expose IsMediaPrivate,
    /// UseWatermark and IsWatermarkEnable.
    /// </summary>
    public class WatermarkMediaPanel : UserControl
    {
        public WatermarkMediaPanel()
        {
            var isPrivate = new CheckBox { Content = "Private", Margin = new Thickness(0, 2, 0, 2) };
            isPrivate.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsMediaPrivate") { Mode = BindingMode.TwoWay });
            var watermark = new CheckBox { Content = "Use watermark", Margin = new Thickness(0, 2, 0, 2) };
            watermark.SetBinding(ToggleButton.IsCheckedProperty, new Binding("UseWatermark") { Mode = BindingMode.TwoWay });
            // IsEnabled binds one way, so the watermark box turns grey when IsWatermarkEnable is
            // false, while its checked state still binds both ways.
            watermark.SetBinding(IsEnabledProperty, new Binding("IsWatermarkEnable"));
            var panel = new StackPanel();
            panel.Children.Add(isPrivate);
            panel.Children.Add(watermark);
            Content = panel;
        }
    }

    /// <summary>
    /// Changes made through Set raise PropertyChanged; SelectedWatermarkName is a plain
    /// auto-property and raises nothing.
    /// </summary>
    public class WatermarkMediaPanelVm : INotifyPropertyChanged
    {
        private readonly IDbWatermarkManager _watermarks;
        private bool _isMediaPrivate;
        private bool _isWatermarkEnable;
        private bool _useWatermark;
        private string _mediaImagePath;

        public WatermarkMediaPanelVm(IDbWatermarkManager watermarks, WorkItem workItem, bool isEnabled)
        {
            _watermarks = watermarks;
            // The watermark option is enabled only when the caller allows it and the manager
            // returns a watermark id; a null manager leaves it disabled.
            _isWatermarkEnable = isEnabled && watermarks?.GetWatermarkIdByName() != null;
            SelectedWatermarkName = watermarks?.GetWatermarkName();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsMediaPrivate
        {
            get { return _isMediaPrivate; }
            set { Set(ref _isMediaPrivate, value); }
        }

        public bool IsWatermarkEnable
        {
            get { return _isWatermarkEnable; }
            // The setter checks the manager again, so setting true without a watermark id stores
            // false; with a null manager the value is always false.
            set { Set(ref _isWatermarkEnable, value && _watermarks?.GetWatermarkIdByName() != null); }
        }

        public bool UseWatermark
        {
            get { return _useWatermark; }
            set { Set(ref _useWatermark, value); }
        }

        public string MediaImagePath
        {
            get { return _mediaImagePath; }
            set { Set(ref _mediaImagePath, value); }
        }

        public string SelectedWatermarkName { get; set; }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            // Equals compares the boxed values, so setting an equal bool or string skips both the
            // assignment and the event. [CallerMemberName] supplies the calling property's name.
            if (Equals(field, value))
                return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
