/*
 * Runs the slideshow flow for the current work item. It picks a media provider based on whether
 * the selected container is a person, initializes it with the data service and the selected
 * categories, and shows the slideshow dialog modally. If the dialog reports a created movie with a
 * path, that single file goes to a rename-and-copy child work item, and the files it returns are
 * added to the provider's container. Failures are shown as message boxes rather than propagated.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FTM.Media.Controllers;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Collections;
using Microsoft.Practices.CompositeUI.WinForms;
using Microsoft.Practices.SmartClient.Data;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared.Interfaces;
using FTM.Shared.Controls.DataGridView;
using System.Reflection;
using System.IO;
using FTM.Media.Views.Slideshow;

namespace FTM.Media.Views
{
    /// <summary>
    /// Slideshow controller
    /// </summary>
    public class SlideShowController : AddMediaController
    {
        private SlideShowDialog slideShow;

        [State("MediaLinkToPerson")]
        public bool LinkMedia
        {
            get;
            set;
        }

        [State("SelectedCategories")]
        public object SelectedCategories
        {
            get;
            set;
        }

        public override void Run()
        {
            try
            {
                // The dialog is created once per controller and reused on later Run calls.
                if ( slideShow == null )
                {
                    slideShow = WorkItem.Items.AddNew<SlideShowDialog>();
                }

                IMediaProvider provider = null;

                // A person selection gives person-scoped media; any other value, including null,
                // uses the tree provider.
                if ( WorkItem.State["SelectedMediaContainer"] is IPerson )
                {
                    provider = new PersonMediaProvider();
                }
                else
                {
                    provider = new TreeMediaProvider();
                }

                provider.Initialize( this.DataService, SelectedCategories );

                // When Initialize returns false, nothing is shown and no movie handling runs.
                if ( slideShow.Initialize( provider ) )
                {
                    // Show blocks until the modal dialog closes, so MovieCreated and MoviePath
                    // below reflect the finished session.
                    this.WorkItem.Workspaces["ModalWindows"].Show( slideShow );
                    if ( slideShow.MovieCreated && !String.IsNullOrEmpty( slideShow.MoviePath ) )
                    {
                        IList<string> fileList = new List<string>( 1 );
                        fileList.Add( slideShow.MoviePath );
                        ControlledWorkItem<RenameAndCopyMediaController> item = WorkItem.WorkItems.AddNew<ControlledWorkItem<RenameAndCopyMediaController>>();
                        item.State["SelectedMediaFiles"] = fileList;
                        item.Run();
                        // Categories and files are read back from the child state before Terminate
                        // discards the child work item.
                        this.categoryList = item.State["SelectedCategories"] as IList<string>;
                        IList<string> selectedFiles = item.State["SelectedMediaFiles"] as IList<string>;
                        item.Terminate();
                        // A null list from the child skips adding any media.
                        if ( selectedFiles != null )
                        {
                            AddItems( selectedFiles, provider.MediaContainer, true );
                        }
                    }
                }
            }
            catch ( TargetInvocationException )
            {
                // Reflection invocation failures are reported as an incompatible operating system.
                MessageBox.Show( Properties.Resources.SlideshowIncompatibleOS, Properties.Resources.SlideshowErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
            }
            catch ( Exception ex )
            {
                // Low disk space is recognized only by the exact English text of an IOException
                // message; every other exception gets the generic error message.
                if ( ex is IOException && ex.Message.Contains( "There is not enough space on the disk." ) )
                {
                    MessageBox.Show( Properties.Resources.SlideshowLowDiskSpace, Properties.Resources.SlideshowLowDiskSpaceTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
                }
                else
                {
                    MessageBox.Show( Properties.Resources.SlideshowError, Properties.Resources.SlideshowErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
                }
            }
        }
    }
}
