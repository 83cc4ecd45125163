/*
 * Supplies slideshow pictures from the whole tree, using the data service itself as the media
 * container. Initialize stores the service and, when given a string, the starting category.
 * UpdateMedia then returns either all tree media or one category, and the relationship and fact
 * options in MovieOptions have no effect here.
 */
namespace FTM.Media.Views.Slideshow {
    using System;
    using System.Collections.Generic;

    using FTM.Shared;

    using TaldaTor.Shared.Interfaces;

    using Properties;

    internal class TreeMediaProvider : IMediaProvider {
        #region string CurrentCategory { get; }
        public string CurrentCategory { get; private set; }
        #endregion

        #region IData DataService { get; }
        public IDataService DataService { get; private set; }
        #endregion

        #region MediaContainer MediaContainer { get; }
        public IMediaContainer MediaContainer {
            get { return this.DataService; }
        }
        #endregion

        #region string SlideshowTitle { get; }
        public string SlideshowTitle {
            get { return string.Format("{0} {1}", Utils.FileNameWithoutExtension(this.DataService.FileName), Resources.SlideshowExtension); }
        }
        #endregion

        #region bool EnableOtherMedia { get; }
        public bool EnableOtherMedia {
            // Tree slideshows do not offer the relationship and fact media options.
            get { return false; }
        }
        #endregion

        #region TreeMediaProvider()
        public TreeMediaProvider() {
        }
        #endregion

        #region Initialize(IDataService service, object category)
        public void Initialize(IDataService service, object category) {
            this.DataService = service;
            // A non-string category leaves CurrentCategory unchanged, so it stays null on a new
            // provider.
            if (category != null && category is string) {
                this.CurrentCategory = category as string;
            }
        }
        #endregion

        #region ImageMediaList UpdateMedia(MovieOptions options, string category)
        public ImageMediaList UpdateMedia(MovieOptions options, string category) {
            var allMedia = new ImageMediaList();
            // The localized all-categories entry returns every media item in the tree; any other
            // text filters by that category.
            if (category.Equals(Resources.SlideshowAllCategories)) {
                allMedia.AddRange(this.DataService.Media.GetAll());
            } else {
                allMedia.AddRange(this.DataService.Media.FindAll(this.DataService.FilterMedia_ByCategory(category)));
            }

            return allMedia;
        }
        #endregion

        #region IMedia RefreshMedia(IMedia media, int order)
        public IMedia RefreshMedia(IMedia media, int order) {
            // Looks the item up by ID across the whole tree to pick up edits, and wraps it with
            // the given order.
            return new SlideshowMedia(this.DataService.Media.Get(media.ID), order);
        }
        #endregion

        #region string AddMessage()
        public string AddMessage() {
            return Resources.SlideshowAddMovie;
        }
        #endregion
    }
}
