/*
 * Contracts for album-walk files. The pool hands out one file object per media item. That object
 * exposes the paths of extracted files, a read-only view of the story, and spot edits that can be
 * saved back. Disposing it releases the extracted copy.
 */
using System;
using System.Collections.Generic;

namespace FTM.Shared.AlbumWalk.Interfaces
{
    public interface IAlbumWalkTapFilePool
    {
        IAlbumWalkTapFile this[IMedia media] { get; }
    }

    public interface IAlbumWalkTapFile : IDisposable
    {
        string ImageFilePath { get; }
        string BackgroundAudioFilePath { get; }
        IAWStory Story { get; }
        event EventHandler SoundSpotChanged;
        string GetSpotAudioFilePath(string id);
        void SetStorySpotCenter(string id, string center, bool save);
        void SetStorySpotRadius(string id, double radius, bool save);
        void Save();
    }

    public interface IAlbumWalkTapFileBackup
    {
        bool HasBackup { get; }
    }

    public interface IAWStory
    {
        IAWCreator Creator { get; }
        IAWSound BackgroundSound { get; }
        IEnumerable<IAWSpot> Spots { get; }
        bool LoopOption { get; }
    }

    public interface IAWCreator
    {
        string CreatorName { get; }
    }

    public interface IAWSound
    {
        double Volume { get; }
    }

    public interface IAWSpot
    {
        string Id { get; }
        string Center { get; }
        double Radius { get; }
        int PlayIdx { get; }
        string FirstName { get; }
        string LastName { get; }
        string NickName { get; }
        string Relation { get; }
    }

    public interface IAWSpotMetadata
    {
        string Id { get; }
        /// <summary>
        /// The only settable member, so callers can attach citation text to a spot.
        /// </summary>
        string CitationText { get; set; }
    }
}
