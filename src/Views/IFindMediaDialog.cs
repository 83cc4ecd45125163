/*
 * Exposes the media chosen in a find dialog, together with a selected person and a flag limiting
 * results to images.
 */
using System.Collections.Generic;
using MyFamily.Shared.Interfaces;
using System.Windows.Forms;

namespace FTM.Media.Views
{
    public interface IFindMediaDialog
    {
        IList<IMedia> SelectedMedia
        {
            get; set;
        }

        IPerson SelectedPerson
        {
            get; set;
        }

        bool ImagesOnly
        {
            get; set;
        }
    }
}
