using FTM.Shared;
using MyFamily.Shared.Interfaces;
using System.Windows;
using Microsoft.Practices.SmartClient.Library;
using FTM.Media.Views.CropMediaDialog.Enums;

namespace FTM.Media.Views.CropMediaDialog
{
    /// <summary>
    /// Provides the infoDdialog of instructions to the user on how to use the FaceCrop dialog
    /// </summary>
    public interface IMediaCropDialogController
    {
        /// <summary>
        /// Determines if the associated PersonG is Null or has no Primary Display Picture (PDP).
        /// </summary>
        bool? HasProfilePricture {get;}

        void OpenSourceMedia();

        /// <summary>
        /// Will open the image dialog for associated with this control
        /// </summary>
        /// <returns>IMedia object of the source image</returns>
        IMedia TryRecoveryMedia();

        /// <summary>
        /// LinkAndSetMediaPhoto method converts the an absoute crop area rect into a percentage of a Crop Rect Polygon and
        /// updates the media and person objects with new information.
        /// 
        /// WARNING: THis method is required for proper use. Failure to use this method properly will result in errors in the media, and person objects
        /// and cause future errors
        /// </summary>
        /// <param name="cropRect">Rect of the selected area to be cropped</param>
        /// <param name="imageRect">Rect of the image been crop</param>
        void LinkAndSetMediaPhoto(Rect cropRect, Rect imageRect);

        /// <summary>
        /// Launches the link media window for the controller and reloads the MediaEdit window if reloadEditWindow is set to true.
        /// </summary>
        /// <param name="reloadEditWindow">Flag set to true if the media edit window should be reloaded. False if no reloading should occur.</param>
        void OpenDialogLinkAddPicture(bool reloadEditWindow);
    }
}
