// Stand-in for the AnimatedGif library, which no registry serves: writes an animated GIF from
// frames (images or image files). Each frame is encoded by System.Drawing's GIF encoder and its
// colour table and image data are copied into the animation, after a graphic control block that
// carries the frame delay. The quality argument is accepted and not used (frames are 8-bit).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace AnimatedGif
{
    public enum GifQuality { Default, Bit8, Bit4, Grayscale }

    public static class AnimatedGif
    {
        /// <summary>Starts a GIF file; delay is the default frame delay in milliseconds, repeat 0 loops for ever.</summary>
        public static AnimatedGifCreator Create(string filePath, int delay, int repeat = 0)
        {
            return new AnimatedGifCreator(filePath, delay, repeat);
        }
    }

    public class AnimatedGifCreator : IDisposable
    {
        private readonly Stream _stream;
        private readonly int _delay;
        private readonly int _repeat;
        private bool _headerWritten;

        public AnimatedGifCreator(string filePath, int delay, int repeat = 0)
        {
            _stream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            _delay = delay;
            _repeat = repeat;
        }

        public void AddFrame(string path, int delay = -1, GifQuality quality = GifQuality.Default)
        {
            using (var img = Image.FromFile(path))
                AddFrame(img, delay, quality);
        }

        public void AddFrame(Image img, int delay = -1, GifQuality quality = GifQuality.Default)
        {
            byte[] b;
            using (var ms = new MemoryStream())
            {
                img.Save(ms, ImageFormat.Gif);
                b = ms.ToArray();
            }
            int pos = 13;
            byte screenPacked = b[10];
            byte[] globalTable = new byte[0];
            if ((screenPacked & 0x80) != 0)
            {
                globalTable = new byte[3 << ((screenPacked & 7) + 1)];
                Array.Copy(b, pos, globalTable, 0, globalTable.Length);
                pos += globalTable.Length;
            }
            // skip the encoder's own extensions up to the image descriptor
            while (b[pos] == 0x21)
            {
                pos += 2;
                while (b[pos] != 0) pos += b[pos] + 1;
                pos++;
            }
            if (!_headerWritten)
            {
                Write(Encoding.ASCII.GetBytes("GIF89a"));
                Write(new byte[] { b[6], b[7], b[8], b[9], 0x70, 0, 0 }); // screen size of the first frame, no global colour table
                Write(new byte[] { 0x21, 0xFF, 0x0B });
                Write(Encoding.ASCII.GetBytes("NETSCAPE2.0"));
                Write(new byte[] { 3, 1, (byte)(_repeat & 0xFF), (byte)(_repeat >> 8), 0 });
                _headerWritten = true;
            }
            int centiseconds = (delay < 0 ? _delay : delay) / 10;
            Write(new byte[] { 0x21, 0xF9, 4, 0x08, (byte)(centiseconds & 0xFF), (byte)(centiseconds >> 8), 0, 0 });
            // image descriptor: the frame's global table becomes its local table
            byte imagePacked = b[pos + 9];
            byte[] descriptor = new byte[10];
            Array.Copy(b, pos, descriptor, 0, 10);
            pos += 10;
            if ((imagePacked & 0x80) == 0 && globalTable.Length > 0)
                descriptor[9] = (byte)(0x80 | (imagePacked & 0x40) | (screenPacked & 7));
            Write(descriptor);
            if ((imagePacked & 0x80) == 0) Write(globalTable);
            // the local table (if any), the LZW code size and the data sub-blocks, up to the trailer
            int end = b.Length - 1;
            while (end > pos && b[end] != 0x3B) end--;
            _stream.Write(b, pos, end - pos);
        }

        private void Write(byte[] bytes)
        {
            _stream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            if (_headerWritten) _stream.WriteByte(0x3B);
            _stream.Dispose();
        }
    }
}
