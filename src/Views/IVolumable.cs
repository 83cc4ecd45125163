/*
 * Exposes a volume's minimum, maximum and current value.
 */
namespace FTM.Media.Views
{
    internal interface IVolumable
    {
        double VolumeMin { get; }
        double VolumeMax { get; }

        double VolumeCurrent { get; set; }
    }
}
