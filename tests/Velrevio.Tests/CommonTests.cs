/*
 * Checks the shared helpers on their own, with no workspace. The helpers covered are the undo and
 * redo stack, the string table, ordered and bound collections, collection tracking, move lists,
 * DistinctBy, version comparison and file persistence. Step and Item are the smallest CommandItem
 * and IOrderable these helpers accept. Step writes each undo and redo to a shared log so the order
 * of the calls can be asserted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velrevio.Common;
using Velrevio.Common.Extensions;
using Velrevio.Common.FileSystem;
using Velrevio.Common.Localization;
using Velrevio.Common.ServiceContracts.ContractClasses;
using Velrevio.Common.Undo;
using Velrevio.Common.Utils;
using Xunit;

namespace Velrevio.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Appends "undo" or "redo" plus its name to the shared log on each call.
        /// </summary>
        class Step : CommandItem
        {
            public readonly List<string> Log;
            public readonly string Name;
            public Step(List<string> log, string name) { Log = log; Name = name; }
            public override void Undo() { Log.Add("undo " + Name); }
            public override void Redo() { Log.Add("redo " + Name); }
        }

        /// <summary>
        /// Order is set by the collection view; Name drives the bound filter and projection.
        /// </summary>
        class Item : IOrderable
        {
            public Guid Id { get; } = Guid.NewGuid();
            public int Order { get; set; }
            public string Name;
        }

        [Fact]
        public void UndoAndRedoWalkTheStackAndANewStepDropsTheRedoHistory()
        {
            var log = new List<string>();
            var stack = new CommandStack();
            Step a = new Step(log, "a"), b = new Step(log, "b");
            stack.Enqueue(a);
            stack.Enqueue(b);
            // Undo walks back newest first (b, then a); Redo replays a, leaving b still redoable.
            stack.Undo();
            stack.Undo();
            stack.Redo();
            Assert.Equal(new[] { "undo b", "undo a", "redo a" }, log);
            Assert.True(stack.CanRedo);

            // A new step after an undo drops b from the redo side.
            stack.Enqueue(new Step(log, "c"));
            Assert.False(stack.CanRedo);
            // Removing a leaves c as the only step, so the second Undo adds nothing to the log and
            // CanUndo ends false.
            stack.RemoveCommand(a);
            stack.Undo();
            stack.Undo();
            Assert.Equal("undo c", log.Last());
            Assert.False(stack.CanUndo);
        }

        [Fact]
        public void StringsComeFromTheEmbeddedEnglishTableAndAMissingKeyIsReturnedAsIs()
        {
            // Lookups ignore the key's case; a missing key comes back unchanged from GetString and
            // as null from GetStringNullable.
            var strings = ResourceManager.Current;
            Assert.Equal("Attention", strings.GetString("attention"));
            Assert.Equal("Attention", strings.GetString("Attention"));
            Assert.Equal("no_such_key", strings.GetString("no_such_key"));
            Assert.Null(strings.GetStringNullable("no_such_key"));
            Assert.Equal("English", strings.GetCurrentLanguage());
            Assert.Equal("en", strings.DefaultLanguage);
        }

        [Fact]
        public void ARegionalLanguageLoadsWhenTheWorkingFolderIsTheDriveRoot()
        {
            var folder = Environment.CurrentDirectory;
            // Runs from the drive root to show that loading en-GB does not depend on the working
            // folder.
            Environment.CurrentDirectory = System.IO.Path.GetPathRoot(folder);
            try
            {
                Assert.Equal("Attention", ResourceManager.Current.GetResource("en-GB")["attention"]);
            }
            finally
            {
                // The current directory belongs to the whole process, so it is restored even when
                // the assertion fails.
                Environment.CurrentDirectory = folder;
            }
        }

        [Fact]
        public void BoundCollectionFollowsTheOrderedSourceThroughItsFilter()
        {
            var source = new ObservableCollection<Item>();
            // Adding through the view gives each item an Order; the target mirrors the view,
            // dropping items named x and keeping only names.
            var ordered = new OrderedCollectionView<Item>(source);
            ordered.Add(new Item { Name = "a" });
            ordered.Add(new Item { Name = "x" });
            var target = new ObservableCollection<string>();
            target.BindCollection(ordered, i => i.Name != "x", i => i.Name);

            var c = new Item { Name = "c" };
            ordered.Add(c);
            var b = new Item { Name = "b" };
            // BuildInsertList puts b's id at index 1, so the view reads a, b, x, c and the target
            // reads a, b, c.
            ordered.Insert(b, ordered.BuildInsertList(i => i.Id, b.Id, 1));
            Assert.Equal(new[] { "a", "b", "c" }, target);

            // Removing a renumbers the rest: b, x and c get orders 0, 1 and 2.
            ordered.Remove(ordered.First(i => i.Name == "a"));
            Assert.Equal(new[] { "b", "c" }, target);
            Assert.Equal(new[] { 0, 1, 2 }, ordered.Select(i => i.Order));
        }

        [Fact]
        public void StopTrackGivenTheCallbacksOfTrackEndsTheCallbacks()
        {
            var source = new ObservableCollection<Item>();
            var seen = new List<string>();
            Action<Item> added = i => seen.Add("+" + i.Name), removed = i => seen.Add("-" + i.Name);
            Action changed = () => seen.Add("changed");
            // Registers add and remove callbacks for each item, plus a callback for any change to
            // the collection.
            source.Track(added, removed);
            source.Track<Item>(changed);
            source.Add(new Item { Name = "a" });

            // StopTrack is given the same delegate instances as Track; afterwards, adding b logs
            // nothing.
            CollectionObserver.StopTrack(source, added, removed);
            CollectionObserver.StopTrack<Item>(source, changed);
            source.Add(new Item { Name = "b" });
            Assert.Equal(new[] { "+a", "changed" }, seen);
        }

        [Fact]
        public void MovedIdLandsBeforeTheItemThatHeldTheTargetIndex()
        {
            var ids = Enumerable.Range(0, 5).Select(i => Guid.NewGuid()).ToList();
            // Moving ids[1] to index 3 puts it before ids[3], the item that held that index,
            // giving 0, 2, 1, 3, 4; an index of -1 puts it last.
            var moved = ids.BuildMoveList(i => i, ids[1], 3);
            Assert.Equal(new[] { ids[0], ids[2], ids[1], ids[3], ids[4] }, moved);
            Assert.Equal(ids[1], ids.BuildMoveList(i => i, ids[1], -1).Last());
        }

        [Fact]
        public void DistinctByGivesTheSameItemsEachTimeItIsEnumerated()
        {
            // Keeps the first item for each first letter, so "ab" wins over "ac"; Count and Equal
            // enumerate it twice and must see the same two items.
            var distinct = new[] { "ab", "ac", "b" }.DistinctBy(s => s[0]);
            Assert.Equal(2, distinct.Count());
            Assert.Equal(new[] { "ab", "b" }, distinct);
        }

        [Fact]
        public void TheProgramsVersionMeetsAServerAskingForItAndFallsShortOfALaterOne()
        {
            var client = VersionHelper.GetCurrentAssemblyVersion();
            Assert.Equal("1.5.52.425", client);
            // CompareVersions(server, client) > 0 means the server asks for a later version than
            // the client's; an equal version does not count.
            Assert.False(VersionHelper.CompareVersions("1.5.52.425", client) > 0);
            Assert.True(VersionHelper.CompareVersions("1.5.53.0", client) > 0);
        }

        [Fact]
        public void PersistedValueIsReadBackAndAnUnknownKeyGivesTheDefault()
        {
            var service = new FilePersistenceService();
            // The value goes to a file named by the key plus ".state" in PersistenceFolder; the
            // random key keeps the test away from other files, and finally deletes the file.
            var key = "test-" + Guid.NewGuid().ToString("N");
            var state = new BoardState { BoardId = Guid.NewGuid(), RowStates = new List<BoardRowState> { new BoardRowState { RowId = Guid.NewGuid(), IsVisible = true } } };
            service.WriteValue(key, state);
            try
            {
                var read = service.ReadValue<BoardState>(key);
                Assert.Equal(state.BoardId, read.BoardId);
                Assert.True(read.RowStates.Single().IsVisible);
                // A missing key and a file with malformed content both read back as null.
                Assert.Null(service.ReadValue<BoardState>(key + "-missing"));
                System.IO.File.WriteAllText(System.IO.Path.Combine(VelrevioFileSystem.PersistenceFolder, key + ".state"), "{ not json");
                Assert.Null(service.ReadValue<BoardState>(key));
            }
            finally
            {
                System.IO.File.Delete(System.IO.Path.Combine(VelrevioFileSystem.PersistenceFolder, key + ".state"));
            }
        }
    }
}
