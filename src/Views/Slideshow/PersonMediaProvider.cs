/*
 * Supplies slideshow pictures for the current person of the open tree. Initialize must run first:
 * it loads that person and keeps a copy of the name with invalid path characters replaced, which
 * is used in the title and the add message. UpdateMedia gathers the person's own media and, as the
 * movie options allow, the media of the person's relationships and facts, taking either everything
 * or only one category. RefreshMedia re-reads an entry from the person's media so the slideshow
 * sees edits made in the meantime.
 */
namespace FTM.Media.Views.Slideshow {
    using System;
    using System.Collections.Generic;
    using System.IO;

    using TaldaTor.Shared.Interfaces;

    using Properties;

    internal class PersonMediaProvider : IMediaProvider {
        #region IPerson currentPerson
        private IPerson currentPerson;
        #endregion

        #region IData dataService
        private IDataService dataService;
        #endregion

        #region string personName
        private string personName;
        #endregion

        #region IData DataService { get; }
        public IDataService DataService {
            get {
                return this.dataService;
            }
        }
        #endregion

        #region MediaContainer MediaContainer { get; }
        public IMediaContainer MediaContainer {
            get {
                // The person object doubles as the media container; this is null if the person
                // does not implement IMediaContainer.
                return this.currentPerson as IMediaContainer;
            }
        }
        #endregion

        #region string SlideshowTitle { get; }
        public string SlideshowTitle {
            // Person name, with invalid path characters already replaced, followed by the
            // localized slideshow suffix.
            get { return string.Format("{0} {1}", this.personName, Resources.SlideshowExtension); }
        }
        #endregion

        #region bool EnableOtherMedia { get; }
        public bool EnableOtherMedia {
            // Person slideshows offer the relationship and fact media options, unlike tree
            // slideshows.
            get { return true; }
        }
        #endregion

        #region string CurrentCategory { get; }
        public string CurrentCategory { get; private set; }
        #endregion

        #region PersonMediaProvider()
        public PersonMediaProvider() {
        }
        #endregion

        #region Initialize(IData service, object category)
        public void Initialize(IDataService service, object category) {
            this.dataService = service;
            this.currentPerson = this.dataService.People.Get(this.dataService.CurrentPerson);
            this.personName = this.currentPerson.Name.ToString();
            // Each character returned by Path.GetInvalidPathChars becomes an underscore, so Smith
            // <Jones> turns into Smith _Jones_.
            foreach (var invalidChar in Path.GetInvalidPathChars()) {
                this.personName = this.personName.Replace(invalidChar, '_');
            }
        }
        #endregion

        #region ImageMediaList UpdateMedia()
        public ImageMediaList UpdateMedia(MovieOptions options, string category) {
            var allMedia = new ImageMediaList();
            // The localized all-categories entry selects unfiltered media; any other value is
            // treated as a category name. Relationship and fact media are read with GetAll(true),
            // while the person's own media uses GetAll().
            if (category.Equals(Resources.SlideshowAllCategories)) {
                allMedia.AddRange(this.MediaContainer.Media.GetAll());
                if (options.IncludeRelationMedia) {
                    foreach (var relation in this.currentPerson.GetRelationships(false)) {
                        allMedia.AddRange(relation.Media.GetAll(true));
                    }
                }
                if (options.IncludeFactMedia) {
                    foreach (var fact in this.currentPerson.Facts.GetAll()) {
                        allMedia.AddRange(fact.Media.GetAll(true));
                    }
                }
            } else {
                // Same three sources as above, each filtered by the data service's category
                // predicate.
                allMedia.AddRange(this.MediaContainer.Media.FindAll(DataService.FilterMedia_ByCategory(category)));
                if (options.IncludeRelationMedia) {
                    foreach (var relation in this.currentPerson.GetRelationships(false)) {
                        allMedia.AddRange(relation.Media.FindAll(DataService.FilterMedia_ByCategory(category)));
                    }
                }
                if (options.IncludeFactMedia) {
                    foreach (var fact in this.currentPerson.Facts.GetAll()) {
                        allMedia.AddRange(fact.Media.FindAll(DataService.FilterMedia_ByCategory(category)));
                    }
                }
            }

            return allMedia;
        }
        #endregion

        #region IMedia RefreshMedia(IMedia media, int order)
        public IMedia RefreshMedia(IMedia media, int order) {
            // Get updated media in case user started editing
            foreach (var item in this.MediaContainer.Media.GetAll(true)) {
                if (item.ID == media.ID) {
                    return new SlideshowMedia(item, order);
                }
            }

            return null;
        }
        #endregion

        #region string AddMessage()
        public string AddMessage() {
            // Inserts the sanitized person name into the localized message.
            return string.Format(Resources.SlideshowAddLinkMovie, this.personName);
        }
        #endregion
    }
}
