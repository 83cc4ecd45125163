// The program's user settings, kept per user by the settings provider of the framework.
using System.Configuration;
using System.Drawing;

namespace FTM.Shared
{
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks this instance as synchronized and returns the same object, so the
        /// cast succeeds and access to the values is locked.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Reads a value by property name and casts it; the name must match a declared property,
        /// and the cast fails if the stored value has another type.
        /// </summary>
        private T Value<T>(string name) => (T)this[name];

        /// <summary>
        /// Reading and reassigning each property loads its value and marks it changed. Save then
        /// writes every value, including those still at their defaults.
        /// </summary>
        public override void Save()
        {
            foreach (SettingsProperty property in Properties)
            {
                this[property.Name] = this[property.Name];
            }
            base.Save();
        }

        /// <summary>
        /// Default values are strings that the settings framework converts to the property type:
        /// "0.5" to a double, "True" to a bool.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0.5")]
        public double AlphaPlayerVolume { get => Value<double>(nameof(AlphaPlayerVolume)); set => this[nameof(AlphaPlayerVolume)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool AutoRINPersonEnabled { get => Value<bool>(nameof(AutoRINPersonEnabled)); set => this[nameof(AutoRINPersonEnabled)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool AutoRINUnionEnabled { get => Value<bool>(nameof(AutoRINUnionEnabled)); set => this[nameof(AutoRINUnionEnabled)] = value; }

        /// <summary>
        /// Enum defaults name a member of the enum, here Prompt, and are converted by that name.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Prompt")]
        public AutoPopulateSmartStories Auto_PopulateSmartStories { get => Value<AutoPopulateSmartStories>(nameof(Auto_PopulateSmartStories)); set => this[nameof(Auto_PopulateSmartStories)] = value; }

        [UserScopedSetting, DefaultSettingValue("WarningEveryTime")]
        public CopyMediaFilesWarning CopyMediaFiles { get => Value<CopyMediaFilesWarning>(nameof(CopyMediaFiles)); set => this[nameof(CopyMediaFiles)] = value; }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool CopyMediaFilesDefault { get => Value<bool>(nameof(CopyMediaFilesDefault)); set => this[nameof(CopyMediaFilesDefault)] = value; }

        /// <summary>
        /// Colour defaults are colour names, such as "Control" or "DimGray", converted to Color
        /// through the colour type's converter.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Control")]
        public Color ControlColor { get => Value<Color>(nameof(ControlColor)); set => this[nameof(ControlColor)] = value; }

        [UserScopedSetting, DefaultSettingValue("ControlDark")]
        public Color ControlDarkColor { get => Value<Color>(nameof(ControlDarkColor)); set => this[nameof(ControlDarkColor)] = value; }

        [UserScopedSetting, DefaultSettingValue("ControlDarkDark")]
        public Color ControlDarkDarkColor { get => Value<Color>(nameof(ControlDarkDarkColor)); set => this[nameof(ControlDarkDarkColor)] = value; }

        [UserScopedSetting, DefaultSettingValue("ControlLight")]
        public Color ControlLightColor { get => Value<Color>(nameof(ControlLightColor)); set => this[nameof(ControlLightColor)] = value; }

        [UserScopedSetting, DefaultSettingValue("ControlText")]
        public Color ControlTextColor { get => Value<Color>(nameof(ControlTextColor)); set => this[nameof(ControlTextColor)] = value; }

        [UserScopedSetting, DefaultSettingValue("DimGray")]
        public Color ControlTextSoft { get => Value<Color>(nameof(ControlTextSoft)); set => this[nameof(ControlTextSoft)] = value; }

        [UserScopedSetting, DefaultSettingValue("GrayText")]
        public Color GrayTextColor { get => Value<Color>(nameof(GrayTextColor)); set => this[nameof(GrayTextColor)] = value; }

        [UserScopedSetting, DefaultSettingValue("DimGray")]
        public Color GrayTextColorDark { get => Value<Color>(nameof(GrayTextColorDark)); set => this[nameof(GrayTextColorDark)] = value; }

        [UserScopedSetting, DefaultSettingValue("2")]
        public int MediaSizeInTabPanel { get => Value<int>(nameof(MediaSizeInTabPanel)); set => this[nameof(MediaSizeInTabPanel)] = value; }

        /// <summary>
        /// Size defaults are written as "width, height": "640, 480" gives width 640 and height 480.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("640, 480")]
        public Size MediaUsageViewSize { get => Value<Size>(nameof(MediaUsageViewSize)); set => this[nameof(MediaUsageViewSize)] = value; }

        [UserScopedSetting, DefaultSettingValue("900, 650")]
        public Size MediaViewerDialogSize { get => Value<Size>(nameof(MediaViewerDialogSize)); set => this[nameof(MediaViewerDialogSize)] = value; }

        [UserScopedSetting, DefaultSettingValue("900, 650")]
        public Size StoryDialogSize { get => Value<Size>(nameof(StoryDialogSize)); set => this[nameof(StoryDialogSize)] = value; }

        [UserScopedSetting, DefaultSettingValue("600")]
        public int StoryDialogSplitterDistance { get => Value<int>(nameof(StoryDialogSplitterDistance)); set => this[nameof(StoryDialogSplitterDistance)] = value; }

        [UserScopedSetting, DefaultSettingValue("Inactive")]
        public SyncValidateState SyncValidateState { get => Value<SyncValidateState>(nameof(SyncValidateState)); set => this[nameof(SyncValidateState)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool UseMediaCaptionInsteadOfFilename { get => Value<bool>(nameof(UseMediaCaptionInsteadOfFilename)); set => this[nameof(UseMediaCaptionInsteadOfFilename)] = value; }
    }
}
