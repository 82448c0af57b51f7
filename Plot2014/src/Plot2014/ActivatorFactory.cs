/*
 * Decodes a byte stream laid out as three header bytes, a flags byte, and then either raw data or
 * an optional DES key and IV followed by ciphertext that may also be deflate-compressed. Two
 * static memory streams receive the decrypted and decompressed output and are shared by every
 * call, so the public entry point takes a lock before decoding. When the stored IV is all zeros,
 * the IV comes from the public key token in the name of an assembly. The decoded bytes come from
 * the last stage that ran, or from the rest of the input when no stage ran.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Globalization;
using System.IO.Compression;
using System.Reflection;

namespace Plot2014
{
    /// <summary>
    /// Reads embedded data streams that may be encrypted and/or compressed.
    /// </summary>
    internal class ActivatorFactory
    {
        /// <summary>
        /// The synchronization object.
        /// </summary>
        private readonly static object syncRoot;

        /// <summary>
        /// The initial capacity of the decrypted stream.
        /// </summary>
        private readonly static int decryptedCapacity;

        /// <summary>
        /// The initial capacity of the decompressed stream.
        /// </summary>
        private readonly static int decompressedCapacity;

        /// <summary>
        /// The stream receiving decrypted data.
        /// </summary>
        private readonly static MemoryStream decryptedStream;

        /// <summary>
        /// The stream receiving decompressed data.
        /// </summary>
        private readonly static MemoryStream decompressedStream;

        /// <summary>
        /// The reserved value.
        /// </summary>
        private readonly static byte reserved;

        /// <summary>
        /// Initializes static members of the <see cref="ActivatorFactory"/> class.
        /// </summary>
        static ActivatorFactory()
        {
            decryptedStream = ContextTree.generatorDisposed;
            decompressedStream = ContextTree.generatorDisposed;
            // These sentinels choose the sizing branches in the decoder: MaxValue sizes the
            // decrypted stream by the input length, and MinValue sizes the decompressed stream at
            // twice the current length.
            decryptedCapacity = Int32.MaxValue;
            decompressedCapacity = Int32.MinValue;

            decryptedStream = PluginInfo.ProcessPane(0);
            decompressedStream = PluginInfo.ProcessPane(0);
            // One shared lock object guards the two static streams, which every decode call
            // reuses.
            syncRoot = BookmarkSettings.ProcessPane();
        }

        /// <summary>
        /// Gets the name of the assembly up to the first comma.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>The short name.</returns>
        private static string GetShortName(Assembly assembly)
        {
            string name = PartitionList.ProcessPane(assembly);
            int comma = Bitmap.ProcessPane(name, ',');
            if (comma >= 0)
            {
                name = ImageSerializer.ProcessPane(name, 0, comma);
            }

            return name;
        }

        /// <summary>
        /// Gets the public key token of an assembly.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <returns>The token bytes.</returns>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                string name = PartitionList.ProcessPane(assembly);
                int start = BitmapCollection.ProcessPane(name, "PublicKeyToken=");
                if (start < 0)
                {
                    // The lower-case spelling is tried second, so the upper-case form wins when
                    // both appear.
                    start = BitmapCollection.ProcessPane(name, "publickeytoken=");
                }

                if (start < 0)
                {
                    return ContextList.generatorDisposed;
                }

                // Skips the 15 characters of "PublicKeyToken=" so that start points at the first
                // character of the token value.
                start += 15;
                // A value starting with 'n' or 'N' is the text "null", meaning the assembly has no
                // token.
                if (DriveList.ProcessPane(name, start) == 'n' || DriveList.ProcessPane(name, start) == 'N')
                {
                    return ContextList.generatorDisposed;
                }

                // The 16 hex characters are parsed as one 64-bit number, which gives the 8 token
                // bytes.
                string hex = ImageSerializer.ProcessPane(name, start, 16);
                long value = NetworkProvider.ProcessPane(hex, NumberStyles.HexNumber);
                byte[] token = ContextDesigner.ProcessPane(value);
                AssistantLayout.ProcessPane(token);
                return token;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Decodes the specified stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <returns>The decoded contents.</returns>
        internal static byte[] ProcessPane(Stream stream)
        {
            // The lock keeps concurrent callers from interleaving writes into the shared static
            // streams.
            lock (syncRoot)
            {
                return ProcessPane(97, (object)stream);
            }
        }

        /// <summary>
        /// Decodes the specified stream.
        /// </summary>
        /// <param name="id">The Id of the stream.</param>
        /// <param name="stream">The stream.</param>
        /// <returns>The decoded contents.</returns>
        internal static byte[] ProcessPane(long id, Stream stream)
        {
            try
            {
                return ProcessPane(stream);
            }
            catch
            {
            }

            // If the locked call throws, the same decode is tried once more by calling the decoder
            // directly.
            return ProcessPane(97, (object)stream);
        }

        /// <summary>
        /// Decodes the specified stream.
        /// </summary>
        /// <param name="id">The stream Id.</param>
        /// <param name="source">The stream.</param>
        /// <returns>The decoded contents.</returns>
        internal static byte[] ProcessPane(long id, object source)
        {
            Stream input = source as Stream;
            Stream current = input;
            MemoryStream result = ContextTree.generatorDisposed;
            // This loop runs three times, for i = 1, 2 and 3.
            for (int i = 1; i < 4; i++)
            {
                // Skip the three header bytes
                ViewSerializer.ProcessPane(input);
            }

            ushort flags = (ushort)ViewSerializer.ProcessPane(input);
            // The flags are stored inverted. For example, a stored byte of 0xF5 becomes 0xFF0A,
            // which sets both 0x02 (decrypt) and 0x08 (decompress).
            flags = (ushort)~flags;
            if ((flags & 0x02) != 0)
            {
                DESCryptoServiceProvider des = ActivityInfo.ProcessPane();
                byte[] key = EmulatorLoader.ProcessPane(8);
                // The key and then the IV are read in that order, 8 bytes each, right after the
                // flags byte.
                StoreInvoker.ProcessPane(input, key, 0, 8);
                ConfigSite.ProcessPane(des, key);
                byte[] iv = EmulatorLoader.ProcessPane(8);
                StoreInvoker.ProcessPane(input, iv, 0, 8);
                bool emptyIv = true;
                foreach (byte value in iv)
                {
                    if (value != 0)
                    {
                        emptyIv = false;
                        break;
                    }
                }

                // An all-zero IV in the stream means the IV is instead derived from the assembly's
                // public key token.
                if (emptyIv)
                {
                    iv = GetPublicKeyToken(OptionsEventArgs.ProcessPane());
                }

                View.ProcessPane(des, iv);

                if (decryptedStream == null)
                {
                    if (decryptedCapacity == Int32.MaxValue)
                    {
                        MenuItemManager.ProcessPane(decryptedStream, (int)SelectionType.ProcessPane(input));
                    }
                    else
                    {
                        MenuItemManager.ProcessPane(decryptedStream, decryptedCapacity);
                    }
                }

                // The shared stream is rewound so this call overwrites output left by the previous
                // call.
                DriveManager.ProcessPane(decryptedStream, 0);

                ICryptoTransform transform = PackageStream.ProcessPane(des);

                int inputBlockSize = DirectorySerializer.ProcessPane(transform);
                byte[] outputBuffer = EmulatorLoader.ProcessPane(EmulatorList.ProcessPane(transform));
                byte[] inputBuffer = EmulatorLoader.ProcessPane(DirectorySerializer.ProcessPane(transform));
                int position = (int)EditorList.ProcessPane(input);
                // Only blocks that leave bytes after them are transformed here. For example, with
                // 8-byte blocks, position 20 and length 44, the loop handles bytes 20 to 36, and
                // the last 8 bytes are left for the final transform.
                while (position + inputBlockSize < SelectionType.ProcessPane(input))
                {
                    StoreInvoker.ProcessPane(input, inputBuffer, 0, inputBlockSize);
                    int written = QueueTable.ProcessPane(transform, inputBuffer, 0, inputBlockSize, outputBuffer, 0);
                    SolutionList.ProcessPane(decryptedStream, outputBuffer, 0, written);
                    position += inputBlockSize;
                }

                StoreInvoker.ProcessPane(input, inputBuffer, 0, (int)(SelectionType.ProcessPane(input) - position));
                // The final transform handles the last block so the cipher can finish its output.
                byte[] finalBlock = TemplateHelper.ProcessPane(transform, inputBuffer, 0, (int)(SelectionType.ProcessPane(input) - position));
                SolutionList.ProcessPane(decryptedStream, finalBlock, 0, finalBlock.Length);

                // Decompression then reads from the decrypted data instead of the raw input, and
                // it starts from position 0.
                current = decryptedStream;
                DriveManager.ProcessPane(current, 0);
                result = decryptedStream;
            }

            if ((flags & 0x08) != 0)
            {
                if (decompressedStream == null)
                {
                    if (decompressedCapacity == Int32.MinValue)
                    {
                        // Twice the compressed length serves as the starting capacity guess.
                        MenuItemManager.ProcessPane(decompressedStream, (int)SelectionType.ProcessPane(current) * 2);
                    }
                    else
                    {
                        MenuItemManager.ProcessPane(decompressedStream, decompressedCapacity);
                    }
                }

                DriveManager.ProcessPane(decompressedStream, 0);

                DeflateStream deflate = DriveHelper.ProcessPane(current, CompressionMode.Decompress);

                // Output is copied in chunks of 1000 bytes.
                int bufferSize = 1000;
                byte[] buffer = EmulatorLoader.ProcessPane(bufferSize);
                int read;
                do
                {
                    read = StoreInvoker.ProcessPane(deflate, buffer, 0, bufferSize);
                    if (read > 0)
                    {
                        SolutionList.ProcessPane(decompressedStream, buffer, 0, read);
                    }
                }
                while (read >= bufferSize);

                result = decompressedStream;
            }

            // result holds the last stage that ran, so decompressed output takes precedence over
            // decrypted output.
            if (result != null)
            {
                return PageSerializer.ProcessPane(result);
            }

            // With neither flag set, the returned data is everything from just after the flags
            // byte to the end of the input.
            byte[] data = EmulatorLoader.ProcessPane((int)(SelectionType.ProcessPane(input)
                - EditorList.ProcessPane(input)));
            StoreInvoker.ProcessPane(input, data, 0, data.Length);
            return data;
        }
    }
}
