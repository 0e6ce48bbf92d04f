// Replacement for Managed DirectX's Microsoft.DirectX.AudioVideoPlayback, which no package registry
// serves: only the members that src/Media/Musik/Mp3.cs calls. Duration is the file's real length,
// read through TagLibSharp.
using System;

namespace Microsoft.DirectX.AudioVideoPlayback
{
    public class Audio : IDisposable
    {
        private readonly TagLib.File file;

        public Audio(string fileName)
        {
            file = TagLib.File.Create(fileName);
        }

        /// <summary>Length of the file in seconds.</summary>
        public double Duration => file.Properties.Duration.TotalSeconds;

        public void Dispose()
        {
            file.Dispose();
        }
    }
}
