using System;
using System.Xml.Linq;
using Velrevio.TFS.Config;
using Xunit;

namespace Velrevio.Tests
{
    public class TfsTests
    {
        // A board's integration config as the board stores it and Integration.Initialize reads it.
        const string Config =
            "<Config TakeAllUsers=\"true\" CanRenameRows=\"true\">" +
            "<Rows><Row Key=\"R\" Type=\"{0}\" StructType=\"Iterations\" Name=\"System.Title\">" +
            "<Stories><Story Key=\"S\" ItemType=\"User Story\" Name=\"System.Title\" State=\"System.State\" Color=\"255\"" +
            " ParentAssociationType=\"Property\" ParentAssociationProperty=\"System.IterationPath\">" +
            "<StateToLaneMappings><StateToLaneMapping State=\"New\" LaneName=\"Backlog\" />" +
            "<StateToLaneMapping State=\"Active\" LaneName=\"Doing\" /><StateToLaneMapping State=\"Closed\" LaneName=\"Done\" /></StateToLaneMappings>" +
            "<Workflow><WorkflowItem StateFrom=\"New\" StateTo=\"Active\" /><WorkflowItem StateFrom=\"Active\" StateTo=\"Closed\" /></Workflow>" +
            "<Tasks><Task Key=\"T\" ItemType=\"Task\" ParentAssociationType=\"AssociationLink\" /></Tasks>" +
            "</Story></Stories></Row></Rows></Config>";

        [Fact]
        public void ConfigIsReadWithItsFieldsStatesAndWorkflow()
        {
            var config = GenericXmlSerializer.Deserialize<IntegrationConfiguration>(string.Format(Config, "Structure"));

            Assert.True(config.TakeAllUsers && config.CanRenameRows && !config.CanAddRows && config.IsRtfDescriptionsEnabled);
            Assert.Equal(RowType.Structure, config.FindConfiguration<ConfigRow>("R").Type);
            var story = config.FindConfiguration<ConfigStory>("S");
            Assert.Equal(255, story.Color);
            Assert.Equal("System.IterationPath", story.ParentAssociationProperty);
            Assert.Equal("Active", story.GetStateByLane("Doing"));
            Assert.Equal("Done", story.GetLaneByState("Closed"));
            Assert.Equal("Closed", story.GetWorkflowByLaneName("Done", "Active").StateTo);
            Assert.Null(story.GetWorkflowByLaneName("Done", "New"));
            var task = config.FindConfiguration("T");
            Assert.IsType<ConfigTask>(task);
            Assert.Equal("System.LinkTypes.Hierarchy", task.LinkType);
            // Asked for another type than the item's, the lookup gives nothing; an unknown key throws.
            Assert.Null(config.FindConfiguration<ConfigStory>("T"));
            Assert.Throws<InvalidOperationException>(() => config.FindConfiguration<ConfigRow>("X"));
        }

        [Fact]
        public void ConfigWithAnUnknownRowTypeIsRejected()
        {
            Assert.Throws<InvalidOperationException>(() => GenericXmlSerializer.Deserialize<IntegrationConfiguration>(string.Format(Config, "Sprint")));
        }
    }
}
