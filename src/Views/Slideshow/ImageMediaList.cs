/*
 * Builds a slideshow list from media, keeping only files that ImageUtils accepts as image or TAP.
 * Each kept item is wrapped in SlideshowMedia with an order number. Any file not found on disk
 * gets a thumbnail marked as missing.
 */
using System.Collections.Generic;
using FTM.Shared;
using MyFamily.Shared.Interfaces;

namespace FTM.Media.Views.Slideshow
{
    using System.IO;

    public class ImageMediaList : MediaList
    {
        internal ImageMediaList()
        {
        }
       
        public override void Add(IMedia mediaObject)
        {
           // A single addition always gets order 0.
           AddItem(mediaObject, 0);
        }

        public override void AddRange(IEnumerable<IMedia> mediaCollection)
        {
            
            int order = 0;
            foreach (IMedia mediaObject in mediaCollection)
            {
               // The order counter advances for every input item, skipped ones included. For a
               // JPEG, an MP3 and a PNG, the kept items get orders 0 and 2.
               AddItem(mediaObject,order++);
            }
        }
        private void AddItem(IMedia mediaObject,int order)
        {
            if (ImageUtils.IsImage(mediaObject.Filename) || ImageUtils.IsTap(mediaObject.Filename))
            {

         
            SlideshowMedia slideshowMedia = new SlideshowMedia(mediaObject, order);

                if (!File.Exists(mediaObject.Filename))
                {
                    slideshowMedia.Thumbnail = FTM.Shared.Controls.ImageProcessing.ImageUtils.MarkAsMissing(mediaObject.Thumbnail);
                }


                base.Add(slideshowMedia);
            }
        }
        
    }
}
