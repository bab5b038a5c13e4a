/*
 * Stateless helpers with no shared data: walking enumerables and exception chains, validating and
 * extracting zip files, splitting and formatting text, shortening a directory principal's name,
 * and importing a GDI region function.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

using System.DirectoryServices.AccountManagement;

namespace WeakPasswords
{
    public static class Utils
    {
        /// <summary>
        /// Runs the action eagerly on each element in order. An exception thrown by the action
        /// stops the loop and propagates.
        /// </summary>
        public static void forEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var obj in enumerable)
            {
                action(obj);
            }
        }

        /// <summary>
        /// Opening the archive reads its central directory. A missing file, an unreadable file or a
        /// corrupt archive all end in the catch and return false; entry contents are not checked.
        /// </summary>
        public static bool isValidZipFile(string zipFiePath)
        {
            try
            {
                using (var zipFile = File.OpenRead(zipFiePath))
                using (var zip = new ZipArchive(zipFile, ZipArchiveMode.Read))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Extracts only the first entry, in place of any file already at the output path. An
        /// empty archive throws.
        /// </summary>
        public static async Task extractZip(string zipPath, string outputPath)
        {
            using (var file = File.OpenRead(zipPath))
            using (var zip = new ZipArchive(file, ZipArchiveMode.Read))
            using (var readStream = zip.Entries.FirstOrDefault().Open())
            using (var writeStream = File.Create(outputPath))
                await readStream.CopyToAsync(writeStream);
        }

        /// <summary>
        /// Lazy: nothing is read until enumeration starts. Lines split on \r\n, \n or \r, and an
        /// empty string yields no lines. A null string throws only once enumeration begins, because
        /// this is an iterator.
        /// </summary>
        public static IEnumerable<string> stringToLines(string str)
        {
            using (var sr = new StringReader(str))
            {
                var line = sr.ReadLine();

                while (line != null)
                {
                    yield return line;
                    line = sr.ReadLine();
                }
            }
        }

        /// <summary>
        /// Yields the exception first, then each InnerException down the chain; null yields
        /// nothing. For an AggregateException, only InnerException is followed, not its other inner
        /// exceptions.
        /// </summary>
        public static IEnumerable<Exception> flattenException(Exception e)
        {
            while (e != null)
            {
                yield return e;
                e = e.InnerException;
            }
        }

        /// <summary>
        /// Coordinates are in pixels; the last two arguments size the ellipse that rounds the
        /// corners.
        /// </summary>
        [DllImport("Gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
        public static extern IntPtr CreateRoundRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect,
            int nWidthEllipse, int nHeightEllipse);

        internal static string extractUserName(Principal pr)
        {
            if (string.IsNullOrEmpty(pr.UserPrincipalName))
            {
                return pr.Name;
            }

            if (pr.UserPrincipalName.LastIndexOf("@") >= 0)
            {
                return pr.UserPrincipalName.Substring(0, pr.UserPrincipalName.IndexOf("@"));
            }

            return pr.UserPrincipalName;
        }

        /// <summary>
        /// Zero-pads values below 10 to two digits: 7 gives "07" and 12 stays "12". A negative
        /// value such as -5 gives "0-5".
        /// </summary>
        internal static string getTimeUnitsWithPaddingZero(int time)
        {
            return (time >= 10) ? string.Format("{0}", time) : string.Format("0{0}", time);
        }
    }
}
