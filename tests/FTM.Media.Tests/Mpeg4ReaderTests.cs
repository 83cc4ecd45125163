/*
 * Reads durations and track types from MPEG-4 files that ffmpeg generates into temporary paths,
 * which are deleted afterwards. One test rewrites the mvhd and tkhd boxes of a file from version 0
 * to version 1 in place, so that the reader's 64-bit time fields are exercised.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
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
                // Creates a 3-second test pattern with a sine sound, stopped at the shorter input,
                // and a separate 2-second sine-only file.
                TestTree.RunMediaTool("ffmpeg", "-v error -f lavfi -i testsrc=size=160x120:rate=10:duration=3 -f lavfi -i sine=duration=3 -pix_fmt yuv420p -shortest \"" + movie + "\"");
                TestTree.RunMediaTool("ffmpeg", "-v error -f lavfi -i sine=duration=2 \"" + sound + "\"");

                var info = MPEG4MovieInfo.ReadMovieInfo(movie);
                // Durations are accepted within a tenth of a second either way.
                Assert.InRange(info.Duration.TotalSeconds, 2.9, 3.1);
                // The video track must come before the audio track.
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

        [Fact]
        public void MovieInfo_ReadsVersion1HeadersWithLongTimes()
        {
            var sound = Path.Combine(Path.GetTempPath(), "ftm-mp4-" + Guid.NewGuid().ToString("N") + ".m4a");
            try
            {
                TestTree.RunMediaTool("ffmpeg", "-v error -f lavfi -i sine=duration=2 \"" + sound + "\"");
                // For mvhd, offsets 0, 4 and 12 after version and flags are the creation time,
                // modification time and duration. The timescale at 8 stays 32-bit.
                var bytes = ToVersion1(File.ReadAllBytes(sound), "mvhd", new[] { 0, 4, 12 }, "moov");
                // For tkhd, the duration is at 16, after the track id and a reserved field. This
                // call runs on the output of the mvhd rewrite.
                File.WriteAllBytes(sound, ToVersion1(bytes, "tkhd", new[] { 0, 4, 16 }, "moov", "trak"));

                var audio = MPEG4MovieInfo.ReadMovieInfo(sound);
                Assert.InRange(audio.Duration.TotalSeconds, 1.9, 2.1);
                Assert.InRange(audio.Tracks.Single().Duration.TotalSeconds, 1.9, 2.1);
            }
            finally
            {
                File.Delete(sound);
            }
        }

        // The file with a version 0 box rewritten as version 1: the 32-bit fields at the given offsets
        // (counted after the version and flags) become 64-bit, and the box and its parents grow.
        private static byte[] ToVersion1(byte[] file, string box, int[] fields, params string[] parents)
        {
            var text = Encoding.ASCII.GetString(file);
            var bytes = new List<byte>(file);
            // Box names are found as ASCII text. The 4-byte big-endian size comes just before the
            // name, so the box starts 4 bytes earlier.
            var start = text.IndexOf(box) - 4;
            // Inserts in reverse order so that lower offsets are still valid. The zero bytes go in
            // front of each field and become its high half in big-endian order.
            foreach (var field in fields.Reverse())
                bytes.InsertRange(start + 12 + field, new byte[4]);
            // Sets the version byte, which follows the 4-byte size and the 4-byte name.
            bytes[start + 8] = 1;
            foreach (var name in parents.Concat(new[] { box }))
            {
                // Uses the first occurrence of each name. The box and its parents come before the
                // inserted bytes, so positions taken from the old text still hold.
                var at = text.IndexOf(name) - 4;
                // Each enclosing size grows by 4 bytes per widened field. For example, a size of
                // 108 with three fields becomes 120.
                var size = (bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3]) + 4 * fields.Length;
                bytes.RemoveRange(at, 4);
                bytes.InsertRange(at, new[] { (byte)(size >> 24), (byte)(size >> 16), (byte)(size >> 8), (byte)size });
            }
            return bytes.ToArray();
        }
    }
}
