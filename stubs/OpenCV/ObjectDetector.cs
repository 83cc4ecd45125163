// Stands in for the native face-detection wrapper (global namespace opencvManaged): finds no faces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace opencvManaged
{
    public class Frame : IDisposable
    {
        public static Frame Decode(Stream stream)
        {
            return new Frame();
        }

        public void Dispose()
        {
        }
    }

    public class ObjectDetector : IDisposable
    {
        public void Load(string fileName)
        {
        }

        public IEnumerable<Rect> GetRects(Frame frame)
        {
            return new Rect[0];
        }

        public void Dispose()
        {
        }
    }
}
