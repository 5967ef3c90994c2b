/*
 * Checks how template folders become the groups offered when a board is created. One test writes a
 * uniquely named group beside a folder holding no template and a shared preview image, then reads
 * back the groups and each template's icon, preview and file paths. The other adds a board from
 * the shipped Basic template through the local command dispatcher and checks its lanes, columns
 * and row. The first test writes into the real templates folder, so its finally block removes only
 * what it made, or the whole folder if the folder did not exist before.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Velrevio.Common.FileSystem;
using Velrevio.Model;
using Velrevio.Model.Commands;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Ribbon.TemplateSelector;
using Xunit;

namespace Velrevio.Tests
{
    /// <summary>
    /// The template list the welcome wizard and the new-board dialog offer, read from the templates folder.
    /// </summary>
    public class WelcomeTests
    {
        [Fact]
        public void TemplateGroupsSkipFoldersWithoutTemplatesAndFallBackToTheSharedImages()
        {
            // The Guid suffix keeps the names from clashing with a shipped group; the "e" variant
            // is the folder that holds no template.
            string root = VelrevioFileSystem.TemplatesFolder, group = "G" + Guid.NewGuid().ToString("N"), empty = group + "e";
            // Both flags are read before anything is written, so the cleanup knows whether the
            // root folder and the shared image were made by this test.
            bool made = !Directory.Exists(root);
            string shared = Path.Combine(root, "custom_board_template_v1_preview.png");
            bool sharedMade = !File.Exists(shared);
            try
            {
                Directory.CreateDirectory(Path.Combine(root, group));
                Directory.CreateDirectory(Path.Combine(root, empty));
                // Only a non-template file goes here, so the folder exists but must not become a
                // group.
                File.WriteAllText(Path.Combine(root, empty, "readme.txt"), "");
                File.WriteAllText(shared, "");
                File.WriteAllText(Path.Combine(root, group, "Kanban.lean"), "<board/>");
                File.WriteAllText(Path.Combine(root, group, "Kanban_icon.png"), "");
                File.WriteAllText(Path.Combine(root, group, "Scrum.lean"), "<board/>");
                File.WriteAllText(Path.Combine(root, group, "Scrum_preview.png"), "");

                var groups = TemplateHelper.LoadGroupedTemplates();

                Assert.DoesNotContain(groups, g => g.GroupName == empty);
                var templates = groups.Single(g => g.GroupName == group).Templates.OrderBy(t => t.Title).ToList();
                // Titles are the .lean file names without their extension.
                Assert.Equal(new[] { "Kanban", "Scrum" }, templates.Select(t => t.Title));
                Assert.Equal(Path.Combine(root, group, "Kanban_icon.png"), templates[0].TemplateIconUrl);
                // Kanban has an icon but no preview of its own, so its preview falls back to the
                // shared image in the root.
                Assert.Equal(shared, templates[0].PreviewImageUrl);
                Assert.Equal(Path.Combine(root, group, "Scrum_preview.png"), templates[1].PreviewImageUrl);
                // Scrum has its own preview but no icon, and a missing icon reads as null with no
                // fallback.
                Assert.Null(templates[1].TemplateIconUrl);
                Assert.Equal(Path.Combine(root, group, "Scrum.lean"), templates[1].TemplateFileUrl);
            }
            finally
            {
                if (made) Directory.Delete(root, true);
                else
                {
                    Directory.Delete(Path.Combine(root, group), true);
                    Directory.Delete(Path.Combine(root, empty), true);
                    if (sharedMade) File.Delete(shared);
                }
            }
        }

        [Fact]
        public void TheShippedTemplateAddsABoardOfItsLanesColumnsAndRow()
        {
            // Single also fails if the shipped Basic group holds more than one template.
            var template = TemplateHelper.LoadGroupedTemplates().Single(g => g.GroupName == "Basic").Templates.Single();
            Assert.Equal("Kanban", template.Title);

            var container = new UnityContainer();
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterType<IBoardTemplateSerializer, BoardTemplateSerializer>();
            var m = new WorkspaceMemoryContext("local://test");
            var user = new User { Id = Guid.NewGuid(), Name = "ann" };
            var ws = new Workspace { Id = Guid.NewGuid(), Name = "ws" };
            m.GetRepository<User>().Add(user);
            m.GetRepository<Workspace>().Add(ws);
            var dispatcher = new LocalCommandDispatcher(container, () => m);
            var args = dispatcher.ResolveCommand<AddBoardCommand>().BuildCommandArgs(m, user.Id, ws.Id, "B", null, File.ReadAllText(template.TemplateFileUrl), -1);
            Assert.True(dispatcher.ExecuteCommand<AddBoardCommand, AddBoardCommandArgs, AddBoardUndoCommandArgs>(args).IsSuccessful);

            var board = m.GetRepository<Board>().Exact(args.NewBoardId);
            var lanes = board.OrderedSections.Single().OrderedLanes;
            Assert.Equal(new[] { "To do", "In progress", "Done" }, lanes.Select(l => l.Name));
            // Each lane's IsQueue flags are joined with spaces. The middle lane has two columns,
            // the second of them a queue, which gives "False True"; the other two lanes each have
            // one column that is not a queue.
            Assert.Equal(new[] { "False", "False True", "False" }, lanes.Select(l => string.Join(" ", l.OrderedColumns.Select(c => c.IsQueue))));
            Assert.Equal("Tasks", board.OrderedRows.Single().Name);
            Assert.Single(board.OrderedRows.Single().OrderedSectionRows);
        }
    }
}
