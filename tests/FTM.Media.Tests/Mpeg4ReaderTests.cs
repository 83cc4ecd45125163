using System;
using System.IO;
using System.Linq;
using MPEG4;
using Xunit;

namespace FTM.Media.Tests
{
    public class Mpeg4ReaderTests
    {
        [Fact]
        public void MovieInfo_ReadsDurationAndTracksOfRealMovieAndSound()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ftm-mp4-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var movie = Path.Combine(folder, "clip.m4v");
                var sound = Path.Combine(folder, "clip.m4a");
                TestTree.RunMediaTool("ffmpeg", "-v error -f lavfi -i testsrc=size=160x120:rate=10:duration=3 -f lavfi -i sine=duration=3 -pix_fmt yuv420p -shortest \"" + movie + "\"");
                TestTree.RunMediaTool("ffmpeg", "-v error -f lavfi -i sine=duration=2 \"" + sound + "\"");

                var info = MPEG4MovieInfo.ReadMovieInfo(movie);
                Assert.InRange(info.Duration.TotalSeconds, 2.9, 3.1);
                Assert.Equal(new[] { MPEG4TrackType.Video, MPEG4TrackType.Audio }, info.Tracks.Select(t => t.TrackType).ToArray());
                Assert.InRange(info.GetFirstVideoTrack().Duration.TotalSeconds, 2.9, 3.1);

                var audio = MPEG4MovieInfo.ReadMovieInfo(sound);
                Assert.InRange(audio.Duration.TotalSeconds, 1.9, 2.1);
                Assert.Equal(MPEG4TrackType.Audio, audio.Tracks.Single().TrackType);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
