using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;

namespace Plot2014
{
    // Helpers of ActivatorFactory (stream, text and cipher calls).
    internal static class ContextTree { internal static readonly MemoryStream generatorDisposed = null; }
    internal static class ContextList { internal static readonly byte[] generatorDisposed = null; }
    internal static class PluginInfo { internal static MemoryStream ProcessPane(int capacity) => new MemoryStream(capacity); }
    internal static class BookmarkSettings { internal static object ProcessPane() => new object(); }
    internal static class PartitionList { internal static string ProcessPane(Assembly a) => a.FullName; }
    internal static class OptionsEventArgs { internal static Assembly ProcessPane() => typeof(ActivatorFactory).Assembly; }
    internal static class Bitmap { internal static int ProcessPane(string s, char c) => s.IndexOf(c); }
    internal static class BitmapCollection { internal static int ProcessPane(string s, string value) => s.IndexOf(value, StringComparison.Ordinal); }
    internal static class ImageSerializer { internal static string ProcessPane(string s, int start, int length) => s.Substring(start, length); }
    internal static class DriveList { internal static char ProcessPane(string s, int i) => s[i]; }
    internal static class NetworkProvider { internal static long ProcessPane(string s, NumberStyles style) => long.Parse(s, style); }
    internal static class ContextDesigner { internal static byte[] ProcessPane(long v) => BitConverter.GetBytes(v); }
    internal static class AssistantLayout { internal static void ProcessPane(byte[] a) => Array.Reverse(a); }
    internal static class ViewSerializer { internal static int ProcessPane(Stream s) => s.ReadByte(); }
    internal static class StoreInvoker { internal static int ProcessPane(Stream s, byte[] buffer, int offset, int count) => s.Read(buffer, offset, count); }
    internal static class SolutionList { internal static void ProcessPane(Stream s, byte[] buffer, int offset, int count) => s.Write(buffer, offset, count); }
    internal static class SelectionType { internal static long ProcessPane(Stream s) => s.Length; }
    internal static class EditorList { internal static long ProcessPane(Stream s) => s.Position; }
    internal static class DriveManager { internal static void ProcessPane(Stream s, long position) => s.Position = position; }
    internal static class MenuItemManager { internal static void ProcessPane(MemoryStream s, int capacity) => s.Capacity = capacity; }
    internal static class PageSerializer { internal static byte[] ProcessPane(MemoryStream s) => s.ToArray(); }
    internal static class DriveHelper { internal static DeflateStream ProcessPane(Stream s, CompressionMode mode) => new DeflateStream(s, mode); }
    internal static class ConfigSite { internal static void ProcessPane(DESCryptoServiceProvider des, byte[] key) => des.Key = key; }
    internal static class View { internal static void ProcessPane(DESCryptoServiceProvider des, byte[] iv) => des.IV = iv; }
    internal static class PackageStream { internal static ICryptoTransform ProcessPane(DESCryptoServiceProvider des) => des.CreateDecryptor(); }
    internal static class DirectorySerializer { internal static int ProcessPane(ICryptoTransform t) => t.InputBlockSize; }
    internal static class EmulatorList { internal static int ProcessPane(ICryptoTransform t) => t.OutputBlockSize; }
    internal static class QueueTable
    {
        internal static int ProcessPane(ICryptoTransform t, byte[] input, int inOffset, int count, byte[] output, int outOffset) =>
            t.TransformBlock(input, inOffset, count, output, outOffset);
    }
    internal static class TemplateHelper { internal static byte[] ProcessPane(ICryptoTransform t, byte[] input, int offset, int count) => t.TransformFinalBlock(input, offset, count); }
}
