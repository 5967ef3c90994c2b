/*
 * Converts a Board object graph to and from an XML template. SerializeBoard walks the board, its
 * ordered sections, their lanes and columns, the optional integration block, and the rows with
 * their section rows. Each element carries its scalar values as attributes, and ids are written
 * only on request. BoardFromTemplate parses the text and rebuilds the graph top-down. It fills in
 * missing ids with new Guids, missing creators with the given user's name and missing dates with
 * the current time. Sections are read before rows, because every row's section rows are linked to
 * the sections already on the new board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Velrevio.Common;

namespace Velrevio.Model
{
    public class BoardTemplateSerializer : IBoardTemplateSerializer
    {

        #region Constants

        /// <summary>
        /// XML names shared by both directions. The section and lane limit constants both map to
        /// "Limit", but on different elements.
        /// </summary>
        private const string XmlId = "Id";
        private const string XmlCreatedDate = "CreatedDate";
        private const string XmlCreatedBy = "CreatedBy";
        private const string XmlName = "Name";

        private const string XmlBoard = "Board";
        private const string XmlBoardShowGoals = "ShowGoals";
        private const string XmlEnableRtfDescriptions = "EnableRtfDescriptions";
        private const string XmlBoardAreRowsTimebound = "AreRowsTimebound";
        private const string XmlBoardStoryComplexity = "StoryComplexity";
        private const string XmlBoardStoryHours = "StoryHours";
        private const string XmlBoardTaskComplexity = "TaskComplexity";
        private const string XmlBoardTaskHours = "TaskHours";

        private const string XmlSection = "Section";
        private const string XmlSectionLimit = "Limit";
        private const string XmlSectionAllowSubtasks = "AllowSubtasks";

        private const string XmlLane = "Lane";
        private const string XmlLaneState = "LaneState";
        private const string XmlLaneLimit = "Limit";
        /// <summary>
        /// The Columns and Queue attributes on a lane are counts. The reader uses them only when
        /// the lane has no Column child elements.
        /// </summary>
        private const string XmlLaneColumns = "Columns";
        private const string XmlLaneQueue = "Queue";
        private const string XmlLaneShowInMyTasks = "ShowInMyTasks";

        private const string XmlColumn = "Column";
        private const string XmlColumnIsQueue = "IsQueue";

        private const string XmlRow = "Row";

        private const string XmlIntegration = "Integration";
        private const string XmlIntegrationUrl = "IntegrationUrl";
        private const string XmlIntegrationType = "IntegrationType";
        private const string XmlIntegrationConfig = "Config";

        private const string XmlSectionRow = "SectionRow";
        private const string XmlSectionRowSectionId = "SectionId";

        #endregion

        /// <summary>
        /// Create a board from an XML template
        /// </summary>
        public Board BoardFromTemplate(User user, string template)
        {


            XDocument xdoc = XDocument.Parse(template);
            return DeserializeBoard(user, xdoc.Root, false);
        }

        /// <summary>
        /// With keepSectionRowIds true, SectionRow elements stored in the template are restored
        /// with their ids. Otherwise they are regenerated as in the shorter overload.
        /// </summary>
        public Board BoardFromTemplate(User user, string template, bool keepSectionRowIds)
        {


            XDocument xdoc = XDocument.Parse(template);
            return DeserializeBoard(user, xdoc.Root, keepSectionRowIds);
        }

        /// <summary>
        /// Default form: ids and rows are written, so the output can be read back with
        /// keepSectionRowIds and keep its ids.
        /// </summary>
        public XElement SerializeBoard(Board board)
        {
            return SerializeBoard(board, true, true);
        }

        public XElement SerializeBoard(Board board, bool writeIds, bool serializeRows)
        {
            // The EstimateUnits flags are split into four boolean attributes, which
            // DeserializeBoard combines again.
            XElement boardEl = new XElement(XmlBoard, 
                new XAttribute(XmlName, board.Name),
                new XAttribute(XmlBoardAreRowsTimebound, board.AreRowsTimebound),
                new XAttribute(XmlBoardStoryComplexity, board.EstimateUnits.HasFlag(EstimateUnitsFlags.StoryComplexity)),
                new XAttribute(XmlBoardStoryHours, board.EstimateUnits.HasFlag(EstimateUnitsFlags.StoryHours)),
                new XAttribute(XmlBoardTaskComplexity, board.EstimateUnits.HasFlag(EstimateUnitsFlags.TaskComplexity)),
                new XAttribute(XmlBoardTaskHours, board.EstimateUnits.HasFlag(EstimateUnitsFlags.TaskHours)),
                new XAttribute(XmlBoardShowGoals, board.ShowGoals)
            );

            if (writeIds) boardEl.Add(new XAttribute(XmlId, board.Id));

            board.OrderedSections.Do(s =>
            {
                XElement sectionEl = new XElement(XmlSection, 
                    new XAttribute(XmlName, s.Name), 
                    new XAttribute(XmlSectionAllowSubtasks, s.AllowSubtasks),
                    new XAttribute(XmlSectionLimit, s.Limit.HasValue? s.Limit.Value.ToString():"(null)")
                    );

                if (writeIds) sectionEl.Add(new XAttribute(XmlId, s.Id));

                s.OrderedLanes.Do(l =>
                {
                    // The counts here duplicate the Column children below. A lane with three
                    // columns, one of them a queue, writes Columns="2" and Queue="1".
                    XElement laneEl = new XElement(XmlLane, 
                        new XAttribute(XmlName, l.Name), 
                        new XAttribute(XmlLaneShowInMyTasks, l.ShowInMyTasks),
                        new XAttribute(XmlLaneColumns, l.Columns.Where(c => !c.IsQueue).Count()),
                        new XAttribute(XmlLaneState, l.LaneState),
                        new XAttribute(XmlLaneLimit, l.Limit.HasValue ? l.Limit.Value.ToString() : "(null)"),
                        new XAttribute(XmlLaneQueue, l.Columns.Where(c => c.IsQueue).Count())
                        );

                    if (writeIds) laneEl.Add(new XAttribute(XmlId, l.Id));

                    l.OrderedColumns.Do(c =>
                    {
                        XElement columnEl = new XElement(XmlColumn, new XAttribute(XmlColumnIsQueue, c.IsQueue));

                        if (writeIds) columnEl.Add(new XAttribute(XmlId, c.Id));

                        laneEl.Add(columnEl);

                    });

                    sectionEl.Add(laneEl);
                });

                boardEl.Add(sectionEl);
            });

            if (!string.IsNullOrEmpty(board.IntegrationType))
            {
                // IntegrationConfig must hold well-formed XML with a single root, because
                // XElement.Parse embeds it as a child element. DeserializeIntegration reads back a
                // child named Config, so the stored config's root must carry that name for a round
                // trip.
                XElement integration = new XElement("Integration", new XAttribute("IntegrationType", board.IntegrationType), XElement.Parse(board.IntegrationConfig));
                boardEl.Add(integration);
            }

            // Rows are optional. Template-only output can leave out rows and their section-row
            // links.
            if (serializeRows) board.OrderedRows.Do(r =>
            {
                XElement rowEl = new XElement(XmlRow, new XAttribute(XmlName, r.Name));

                if (writeIds) rowEl.Add(new XAttribute(XmlId, r.Id));

                r.OrderedSectionRows.Do(sc =>
                {
                    XElement sectionRowEl = new XElement(XmlSectionRow, new XAttribute(XmlSectionRowSectionId, sc.SectionId));

                    // A section row whose Id is Guid.Empty is written with a new Guid, so the
                    // written id differs on each call and does not match the object in memory.
                    if (writeIds) sectionRowEl.Add(new XAttribute(XmlId, sc.Id != Guid.Empty ? sc.Id : Guid.NewGuid()));

                    rowEl.Add(sectionRowEl);
                });

                boardEl.Add(rowEl);
            });

            return boardEl;
        }

        /// <summary>
        /// Parses the whole template only to check whether the root has an Integration child.
        /// </summary>
        public bool IsIntegration(string template)
        {
            XDocument xdoc = XDocument.Parse(template);
            return xdoc.Root.Element(XmlIntegration) != null;
        }

        /// <summary>
        /// Returns the IntegrationType attribute of that child, or an empty string if there is no
        /// Integration element.
        /// </summary>
        public string IntegrationType(string template)
        {
            XDocument xdoc = XDocument.Parse(template);
            var integrationDoc = xdoc.Root.Element(XmlIntegration);
            if (integrationDoc != null)
                return integrationDoc.GetAttribute(XmlIntegrationType, string.Empty);
            else
                return string.Empty;
        }

        #region Deserialization

        private Board DeserializeBoard(User user, XElement boardElement, bool keepSectionRowIds)
        {
            Board board = new Board();

            // Each GetAttribute call passes a fallback. Here an element without an Id gets a new
            // Guid.
            board.Id = boardElement.GetAttribute(XmlId, Guid.NewGuid());
            board.Name = boardElement.GetAttribute(XmlName, string.Empty);
            // The creator from the template takes priority. The user's name is used only as the
            // fallback, and with no user the fallback is empty.
            if (user != null)
                board.CreatedBy = boardElement.GetAttribute(XmlCreatedBy, user.Name);
            else
                board.CreatedBy = boardElement.GetAttribute(XmlCreatedBy, string.Empty);

            board.CreatedDate = boardElement.GetAttribute(XmlCreatedDate, DateTime.Now);
            board.ShowGoals = boardElement.GetAttribute(XmlBoardShowGoals, true);
            board.AreRowsTimebound = boardElement.GetAttribute(XmlBoardAreRowsTimebound, false);
            // All four estimate flags fall back to true, so a template without these attributes
            // enables every unit. The flags are only added with |=, never cleared here.
            if (boardElement.GetAttribute(XmlBoardStoryComplexity, true)) board.EstimateUnits |= EstimateUnitsFlags.StoryComplexity;
            if (boardElement.GetAttribute(XmlBoardStoryHours, true)) board.EstimateUnits |= EstimateUnitsFlags.StoryHours;
            if (boardElement.GetAttribute(XmlBoardTaskComplexity, true)) board.EstimateUnits |= EstimateUnitsFlags.TaskComplexity;
            if (boardElement.GetAttribute(XmlBoardTaskHours, true)) board.EstimateUnits |= EstimateUnitsFlags.TaskHours;

            // Sections must exist on the board before rows are read, because DeserializeBoardRow
            // looks them up in board.OrderedSections.
            foreach (var sectionElement in boardElement.Elements(XmlSection))
            {
                board.OrderedSections.Add(DeserializeSection(user, sectionElement));
            }

            foreach (var rowElement in boardElement.Elements(XmlRow))
            {
                board.OrderedRows.Add(DeserializeBoardRow(user, rowElement, board, keepSectionRowIds));
            }

            // Integration is read last. It only copies the type and the Config element text.
            DeserializeIntegration(board, boardElement);

            return board;
        }

        private BoardSection DeserializeSection(User user, XElement sectionElement)
        {
            BoardSection section = new BoardSection();

            section.Id = sectionElement.GetAttribute(XmlId, Guid.NewGuid());
            section.Name = sectionElement.GetAttribute(XmlName, string.Empty);
            if (user != null)
                section.CreatedBy = sectionElement.GetAttribute(XmlCreatedBy, user.Name);
            else
                section.CreatedBy = sectionElement.GetAttribute(XmlCreatedBy, string.Empty);

            section.CreatedDate = sectionElement.GetAttribute(XmlCreatedDate, DateTime.Now);
            // The fallback is a null int?, so a section without a Limit attribute gets no limit.
            section.Limit = sectionElement.GetAttribute(XmlSectionLimit, (int?)null);
            section.AllowSubtasks = sectionElement.GetAttribute(XmlSectionAllowSubtasks, false);

            foreach (var laneElement in sectionElement.Elements(XmlLane))
            {
                section.OrderedLanes.Add(DeserializeLane(user, laneElement));
            }

            return section;
        }

        private BoardLane DeserializeLane(User user, XElement laneElement)
        {
            BoardLane lane = new BoardLane();

            lane.Id = laneElement.GetAttribute(XmlId, Guid.NewGuid());
            lane.Name = laneElement.GetAttribute(XmlName, string.Empty);
            if (user != null)
                lane.CreatedBy = laneElement.GetAttribute(XmlCreatedBy, user.Name);
            else
                lane.CreatedBy = laneElement.GetAttribute(XmlCreatedBy, string.Empty);

            lane.CreatedDate = laneElement.GetAttribute(XmlCreatedDate, DateTime.Now);

            // ShowInMyTasks falls back to true, and LaneState to 0.
            lane.ShowInMyTasks = laneElement.GetAttribute(XmlLaneShowInMyTasks, true);

            lane.Limit = laneElement.GetAttribute(XmlLaneLimit, (int?)null);

            lane.LaneState = laneElement.GetAttribute(XmlLaneState, 0);

            // Explicit Column children are preferred. The count attributes are used only for
            // templates without them.
            if (laneElement.Elements(XmlColumn).Count() > 0)
            {
                foreach (var columnElement in laneElement.Elements(XmlColumn))
                    lane.OrderedColumns.Add(DeserializeColumn(user, columnElement));
            }
            else
            {
                // Fallback build from counts. Columns="2" with Queue="3" gives two normal columns
                // followed by a single queue column, since any positive queue count adds exactly
                // one. With neither attribute, the lane gets one normal column.
                int columnAttribute = laneElement.GetAttribute(XmlLaneColumns, 1);
                int queueAttribute = laneElement.GetAttribute(XmlLaneQueue, 0);
                string createdby = string.Empty;
                if (user != null)
                    createdby = user.Name;
                for (int i = 0; i < columnAttribute; i++)
                {
                    lane.OrderedColumns.Add(new BoardColumn()
                    {
                        Id = Guid.NewGuid(),
                        CreatedBy = createdby,
                        CreatedDate = DateTime.Now,
                        IsQueue = false
                    });
                }
                if (queueAttribute > 0)
                {
                    lane.OrderedColumns.Add(new BoardColumn()
                    {
                        Id = Guid.NewGuid(),
                        CreatedBy = createdby,
                        CreatedDate = DateTime.Now,
                        IsQueue = true
                    });
                }
            }
            return lane;
        }

        private BoardColumn DeserializeColumn(User user, XElement columnElement)
        {
            BoardColumn column = new BoardColumn();

            column.Id = columnElement.GetAttribute(XmlId, Guid.NewGuid());
            if (user != null)
                column.CreatedBy = columnElement.GetAttribute(XmlCreatedBy, user.Name);
            else
                column.CreatedBy = columnElement.GetAttribute(XmlCreatedBy, string.Empty);
            column.CreatedDate = columnElement.GetAttribute(XmlCreatedDate, DateTime.Now);
            // A column without IsQueue is a normal column.
            column.IsQueue = columnElement.GetAttribute(XmlColumnIsQueue, false);

            return column;
        }

        private BoardRow DeserializeBoardRow(User user, XElement rowElement, Board board, bool keepSectionRowIds)
        {

            // BoardId comes from board.Id, which DeserializeBoard has already set.
            BoardRow row = new BoardRow() { BoardId = board.Id };

            row.Id = rowElement.GetAttribute(XmlId, Guid.NewGuid());
            string userName = string.Empty;
            // Unlike the other elements, a supplied user's name overrides any CreatedBy in the row
            // element. The attribute is read only when user is null.
            if (user != null)
            {
                row.CreatedBy = user.Name;
            }
            else
            {
                row.CreatedBy = rowElement.GetAttribute(XmlCreatedBy, string.Empty);
            }
            row.Name = rowElement.GetAttribute(XmlName, string.Empty);
            row.CreatedDate = rowElement.GetAttribute(XmlCreatedDate, DateTime.Now);

            // Stored section rows are kept only when SectionRow children exist and
            // keepSectionRowIds is true. In every other case a new section row is created for each
            // board section, linked to row.Id and to that section.
            if (rowElement.Elements(XmlSectionRow).Count() > 0 & keepSectionRowIds)
            {
                foreach (var sectionRowElement in rowElement.Elements(XmlSectionRow))
                {
                    row.OrderedSectionRows.Add(DeserializeSectionRow(user, sectionRowElement, board));
                }
            }
            else
            {
                board.OrderedSections.Do(s =>
                    {
                        row.OrderedSectionRows.Add(new BoardSectionRow()
                        {
                            CreatedBy = userName,
                            CreatedDate = DateTime.Now,
                            Id = Guid.NewGuid(),
                            RowId = row.Id,
                            SectionId = s.Id,
                            Section = s
                        });
                    });
            }
            return row;
        }

        private BoardSectionRow DeserializeSectionRow(User user, XElement sectionRowElement, Board board)
        {

            BoardSectionRow sectionRow = new BoardSectionRow();

            sectionRow.Id = sectionRowElement.GetAttribute(XmlId, Guid.NewGuid());
            sectionRow.CreatedBy = sectionRowElement.GetAttribute(XmlCreatedBy, string.Empty);
            sectionRow.CreatedDate = sectionRowElement.GetAttribute(XmlCreatedDate, DateTime.Now);
            sectionRow.SectionId = sectionRowElement.GetAttribute(XmlSectionRowSectionId, Guid.NewGuid());
            // The section is found by id among those already on the board. If SectionId is
            // missing, the fallback is a new Guid that matches no section, so Section stays null.
            sectionRow.Section = board.OrderedSections.SingleOrDefault(o => o.Id.Equals(sectionRow.SectionId));
            return sectionRow;
        }

        /// <summary>
        /// Leaves IntegrationType and IntegrationConfig unchanged when the board element has no
        /// Integration child.
        /// </summary>
        public void DeserializeIntegration(Board board, XElement boardElement)
        {
            var integration = boardElement.Element("Integration");

            if (integration != null)
            {

                board.IntegrationType = integration.GetAttribute(XmlIntegrationType, string.Empty);
                board.IntegrationConfig = integration.Element(XmlIntegrationConfig).ToString();
            }
        }

        #endregion



        Guid _getGuidWithAssert()
        {
            var result = Guid.NewGuid();
            return result;
        }

        List<Guid> guids = new List<Guid>();


    }



}
