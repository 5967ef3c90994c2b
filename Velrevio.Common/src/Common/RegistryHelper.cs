/*
 * Reads and writes string values and string lists of the current user under one registry root.
 * Each list is a single multi-string value that is loaded whole, changed in memory and written
 * back. AppendItem adds new items at the end and trims the oldest from the front.
 * AppendItemInBeginning moves an item to the front and trims the tail, like a most-recently-used
 * list. SetAutoStartValue adds or removes a start-up entry under the Windows Run key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Velrevio.Common
{
    /// <summary>
    /// Values and lists of the current user under HKCU\Software\Velrevio\&lt;key&gt;. A list is one
    /// multi-string value; a limit below 1 keeps every item.
    /// </summary>
    public static class RegistryHelper
    {
        private const string Root = @"Software\Velrevio\";
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public static string LoadValue(string key, string name)
        {
            // OpenSubKey returns null for a missing key, so a missing key, a missing value or a
            // non-string value all give null.
            using (var k = Registry.CurrentUser.OpenSubKey(Root + key))
                return k?.GetValue(name) as string;
        }

        public static void SaveValue(string key, string name, string value)
        {
            using (var k = Registry.CurrentUser.CreateSubKey(Root + key))
                k.SetValue(name, value ?? string.Empty);
        }

        public static IList<string> LoadList(string key, string name)
        {
            // A missing key, a missing value or a value of another kind gives an empty list.
            using (var k = Registry.CurrentUser.OpenSubKey(Root + key))
                return ((k?.GetValue(name) as string[]) ?? new string[0]).ToList();
        }

        public static void AppendItem(string key, string name, int limit, string item)
        {
            var list = LoadList(key, name);
            // An item that is already present keeps its place, and nothing is written.
            if (list.Contains(item))
                return;
            list.Add(item);
            // With a limit, the oldest items at the front are dropped: 5 items with a limit of 3
            // skip 2 and keep the last 3.
            SaveList(key, name, limit > 0 ? list.Skip(Math.Max(0, list.Count - limit)) : list);
        }

        public static void AppendItemInBeginning(string key, string name, int limit, string item)
        {
            var list = LoadList(key, name);
            // Removing the item first moves an existing item to the front instead of storing it
            // twice. Take then drops the tail: a limit of 3 on 4 items keeps the first 3.
            list.Remove(item);
            list.Insert(0, item);
            SaveList(key, name, limit > 0 ? list.Take(limit) : list);
        }

        public static void RemoveItem(string key, string name, int limit, string item)
        {
            var list = LoadList(key, name);
            // Only writes when the item was actually found.
            if (list.Remove(item))
                SaveList(key, name, list);
        }

        /// <summary>
        /// Starts the program with Windows, or stops doing so.
        /// </summary>
        public static void SetAutoStartValue(bool autoStart)
        {
            using (var k = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                // The path is quoted so that a location containing spaces is read as one command.
                if (autoStart)
                    k.SetValue("Velrevio", "\"" + System.Reflection.Assembly.GetEntryAssembly().Location + "\"");
                else if (k.GetValue("Velrevio") != null)
                    k.DeleteValue("Velrevio");
            }
        }

        private static void SaveList(string key, string name, IEnumerable<string> items)
        {
            using (var k = Registry.CurrentUser.CreateSubKey(Root + key))
                k.SetValue(name, items.ToArray(), RegistryValueKind.MultiString);
        }
    }
}
