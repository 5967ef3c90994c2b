using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Velrevio.TFS.Config
{
    /// <summary>
    /// Limits task states.
    /// </summary>
    [XmlTypeAttribute(TypeName = "Config")]
    public class IntegrationConfiguration
    {
        /// <summary>
        /// Array of rows.
        /// </summary>
        [XmlArrayAttribute()]
        public List<ConfigRow> Rows { get; set; }

        /// <summary>
        /// Indication that only users that are assigned to show up in teh application.
        /// </summary>
        [XmlAttributeAttribute()]
        public bool AddOnlyAssignedUsers { get; set; }

        /// <summary>
        /// TFS user group that contains valid users.
        /// </summary>
        [XmlAttributeAttribute()]
        public string ValidUserGroup { get; set; }

        /// <summary>
        /// Indication that all users need to be added to the board should be all users excluding the ones whose name match
        /// </summary>
        [XmlAttributeAttribute()]
        public bool TakeAllUsers { get; set; }

        /// <summary>
        /// Indication if users want to be able to add rows
        /// </summary>
        [XmlAttributeAttribute()]
        public bool CanAddRows { get; set; }

        /// <summary>
        /// Indication if users can rename rows
        /// </summary>
        [XmlAttributeAttribute()]
        public bool CanRenameRows { get; set; }

        /// <summary>
        /// Indication if users can delete rows
        /// </summary>
        [XmlAttributeAttribute()]
        public bool CanDeleteRows { get; set; }

        /// <summary>
        /// Indication if users can update dates of the rows
        /// </summary>
        [XmlAttributeAttribute()]
        public bool CanUpdateRowDates { get; set; }

        /// <summary>
        /// Indication if descriptions (and all other Rich text Format formatted fields) are displayed as Rich Text.
        /// </summary>
        [XmlAttributeAttribute("IsRtfDescriptionsEnabled")]
        [DefaultValue(true)]
        public bool IsRtfDescriptionsEnabled
        {
            get
            {
                return _IsRtfDescriptionsEnabled;
            }
            set
            {
                if ((this._IsRtfDescriptionsEnabled.Equals(value) != true))
                {
                    this._IsRtfDescriptionsEnabled = value;
                }
            }
        }

        /// <summary>
        /// Find configuration for a certain key
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="configKey"></param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">
        /// </exception>
        public T FindConfiguration<T>(string configKey)
        {
            // Throws InvalidOperationException when no row, story or task has the key. When an
            // item is found but its runtime type is not exactly T, this returns default(T), so
            // asking for a base type such as ConfigItem yields null. When the types match,
            // Convert.ChangeType returns the object itself.
            var c = FindConfiguration(configKey);
            if (c == null)
                throw new System.InvalidOperationException("Config item with key " + configKey + " Not found");

            return c.GetType() == typeof(T) ? (T)System.Convert.ChangeType(c, typeof(T)) : default(T);
            
        }
        

        /// <summary>
        /// Depth-first search in document order. A row's own Key is checked before its stories and
        /// their tasks, and earlier rows before later ones, so with duplicate keys the first match
        /// wins. A null Rows list, or a null Stories or Tasks list met on the way, throws
        /// NullReferenceException.
        /// </summary>
        public ConfigItem FindConfiguration(string configKey)
        {
            foreach (var r in Rows)
            {
                if ( r.Key != configKey)
                {
                    var c = r.FindConfiguration(configKey);
                    if (c != null)
                        return c;
                }
                else return r;
            }
            return null;
        }

        /// <summary>
        /// Starts as true to match DefaultValue(true). XmlSerializer omits the attribute when the
        /// value is true, so a missing attribute must read back as true.
        /// </summary>
        private bool _IsRtfDescriptionsEnabled = true;
    }

    /// <summary>
    /// Config Task type
    /// </summary>
    [XmlTypeAttribute(TypeName = "Row")]
    public class ConfigRow : ConfigItem
    {
        /// <summary>
        /// Type of the row
        /// </summary>
        [XmlAttribute]
        public RowType Type { get; set; }

        /// <summary>
        /// Row type
        /// </summary>
        [XmlAttribute]
        public StructureType StructType { get; set; }

        /// <summary>
        /// Array of stories.
        /// </summary>
        [XmlArrayAttribute()]
        public List<ConfigStory> Stories { get; set; }

        #region Methods

        /// <summary>
        /// Searches only Stories and, through each story, their Tasks; this override does not visit
        /// the row's own Tasks list.
        /// </summary>
        public override ConfigItem FindConfiguration(string configKey)
        {
            foreach (var st in Stories)
            {
                if (st.Key != configKey)
                {
                    var c = st.FindConfiguration(configKey);
                    if (c != null)
                        return c;
                }
                else return st;
            }
            return null;
        }
        #endregion


    }

    /// <summary>
    /// Config Task type!
    /// </summary>
    [XmlTypeAttribute(TypeName = "Story")]
    public class ConfigStory : ConfigItem
    {
    
    }

    /// <summary>
    /// Config Task type
    /// </summary>
    [XmlTypeAttribute(TypeName = "Task")]
    public class ConfigTask : ConfigItem
    {
    }

    /// <summary>
    /// Task limitation informations.
    /// </summary>
    public abstract class ConfigItem
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ConfigItem()
        {
            // XmlSerializer runs this constructor before reading attributes, so a config without a
            // LinkType attribute keeps this value.
            LinkType = "System.LinkTypes.Hierarchy";
        }

        /// <summary>
        /// Key of the config item
        /// </summary>
        [XmlAttribute]
        public string Key { get; set; }

        /// <summary>
        /// Parent filter
        /// </summary>
        [XmlElement]
        public ParentFilter ParentFilter { get; set; }

        /// <summary>
        /// Name of the field for story points estimation.
        /// </summary>
        [XmlAttributeAttribute()]
        public string StoryPoints { get; set; }

        /// <summary>
        /// Name of the field for Remaining hours.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Remaining { get; set; }

        /// <summary>
        /// Name of the field for Completed hours.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Completed { get; set; }

        /// <summary>
        /// Name of the identification property on the task.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Id { get; set; }

        /// <summary>
        /// Name of the id property on the task.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Name { get; set; }

        /// <summary>
        /// Name of the item type field.
        /// </summary>
        [XmlAttributeAttribute()]
        public string ItemType { get; set; }

        /// <summary>
        /// Name of the state field.
        /// </summary>
        [XmlAttributeAttribute()]
        public string State { get; set; }

        /// <summary>
        /// Name of the assigned to field.
        /// </summary>
        [XmlAttributeAttribute()]
        public string AssignedTo { get; set; }

        /// <summary>
        /// Name of the description field.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Description { get; set; }

        /// <summary>
        /// Name of the "due date" property on the task.
        /// </summary>
        [XmlAttributeAttribute()]
        public string DueDate { get; set; }

        /// <summary>
        /// Name of the "start date" property on the task.
        /// </summary>
        [XmlAttributeAttribute()]
        public string StartDate { get; set; }

        /// <summary>
        /// Name of the "end date" property on the task.
        /// </summary>
        [XmlAttributeAttribute()]
        public string EndDate { get; set; }

        /// <summary>
        /// Name of the property in the child (required for JIRA since these values depend on project settings).
        /// </summary>
        [XmlAttributeAttribute()]
        public string ChildAssociationProperty { get; set; }

        /// <summary>
        /// Name of the property or the association link type in the parent.
        /// </summary>
        [XmlAttributeAttribute()]
        public string ParentAssociationProperty { get; set; }

        /// <summary>
        /// Name of the property in the child (required for JIRA since these values depend on project settings).
        /// </summary>
        [XmlAttributeAttribute()]
        public ParentAssociationType ParentAssociationType { get; set; }

        /// <summary>
        /// The color of the task type.
        /// </summary>
        [XmlAttributeAttribute("Color")]
        public string ColorString { get; set; }

        /// <summary>
        /// The Link type that should be used on the parent that should be linked to.
        /// </summary>
        [XmlAttributeAttribute()]
        public string LinkType { get; set; }

        /// <summary>
        /// The color of the task type.
        /// </summary>
        [XmlIgnore]
        public int? Color
        {
            get
            {
                // Parsed as a decimal integer on every read: "255" gives 255. Null or empty gives
                // null. Other non-numeric text throws FormatException, and a value outside int
                // range throws OverflowException.
                return string.IsNullOrEmpty(ColorString) ? (int?)null : int.Parse(ColorString);
            }
        }

        /// <summary>
        /// Other field mappingd requested by customer
        /// </summary>
        [XmlArrayAttribute()]
        public List<AdditionalFieldMapping> AdditionalFieldMappings { get; set; }

        /// <summary>
        /// Array of state-to-lane mappings. Made a serialized non-required property in v2.8.4
        /// </summary>
        [XmlArrayAttribute()]
        public List<StateToLaneMapping> StateToLaneMappings { get; set; }

        /// <summary>
        /// Array of workflow items.
        /// </summary>
        [XmlArrayAttribute()]
        public List<WorkflowItem> Workflow { get; set; }

        /// <summary>
        /// Array of preset values.
        /// </summary>
        [XmlArrayAttribute()]
        public List<PresetValue> PresetValues { get; set; }

        /// <summary>
        /// The list of possible tasks for this Config task type
        /// </summary>
        [XmlArrayAttribute()]
        public List<ConfigTask> Tasks { get; set; }

        /// <summary>
        /// The list of filters for this Config task type
        /// </summary>
        [XmlArrayAttribute()]
        public List<Filter> Filters { get; set; }

        #region Methods
        /// <summary>
        /// Each task's Key is checked before its nested tasks, so a parent wins over a child with
        /// the same key. Tasks must not be null on any item reached.
        /// </summary>
        public virtual ConfigItem FindConfiguration(string configKey)
        {
            foreach (var t in Tasks)
            {
                if (t.Key == configKey)
                    return t;

                var c = t.FindConfiguration(configKey);
                if (c != null)
                    return c;

            }
            return null;
        }

        /// <summary>
        /// Finds the state that belongs to the lane. Parameter laneName MUST not be null.
        /// </summary>
        /// <param name="laneName">Name of the lane.</param>
        /// <returns>State</returns>
        public string GetStateByLane(string laneName)
        {
            try
            {
                // SingleOrDefault throws when two mappings share the lane. The catch turns that, a
                // null mapping list, or a mapping with a null LaneName into a null result, the
                // same as no match.
                var stateToLaneMapping = StateToLaneMappings.SingleOrDefault(o => o.LaneName.Equals(laneName));

                if (stateToLaneMapping != null)
                {
                    return stateToLaneMapping.State;
                }

            }
            catch
            {

            }


            return null;
        }

        /// <summary>
        /// Finds the lane that is associated with this task state.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns></returns>
        public string GetLaneByState(string state)
        {
            // The first mapping for the state wins when several share it. Unlike GetStateByLane,
            // no match returns string.Empty rather than null. A null mapping list, or a null State
            // reached before a match, throws instead of being caught.
            var stlm = StateToLaneMappings.FirstOrDefault(o => o.State.Equals(state));

            if (stlm != null)
                return stlm.LaneName;
            else
                return string.Empty;

        }

        /// <summary>
        /// Gets the workflow by lane.
        /// </summary>
        /// <param name="laneTo">The lane to.</param>
        /// <param name="stateFrom">The state from.</param>
        /// <returns></returns>
        public WorkflowItem GetWorkflowByLaneName(string laneTo, string stateFrom)
        {
            // With no stateFrom, or when the item already sits in the lane's state, any transition
            // ending in that state matches; otherwise both ends must match. Example: lane "Done"
            // mapped to "Closed" with stateFrom "Active" selects the item with StateFrom "Active"
            // and StateTo "Closed". An unmapped lane gives a null state, which matches nothing, so
            // the result is null.
            var state = GetStateByLane(laneTo);
            if (string.IsNullOrEmpty(stateFrom) || stateFrom.Equals(state))
                return Workflow.Where(wf => wf.StateTo.Equals(state)).FirstOrDefault();

            else return Workflow.Where(wf => wf.StateTo.Equals(state) && wf.StateFrom.Equals(stateFrom)).FirstOrDefault();
        }

        /// <summary>
        /// Gets the state to lane mapping by lane name.
        /// </summary>
        /// <param name="laneName">Name of the lane.</param>
        /// <returns></returns>
        public StateToLaneMapping GetStateMappingByLaneName(string laneName)
        {
            try
            {
                // Returns the whole mapping, including its setters and triggers. As in
                // GetStateByLane, duplicate lane names or a null list give null instead of an
                // exception.
                return StateToLaneMappings.Where(slm => slm.LaneName.Equals(laneName)).SingleOrDefault();
            }
            catch
            {
                //ignored
            }

            return null;
        }
        #endregion
    }

    /// <summary>
    /// One preset for the field named FieldName. AllowCustomValues lets the user enter values other
    /// than Value.
    /// </summary>
    [XmlTypeAttribute()]
    public class PresetValue
    {
        /// <summary>
        /// Field name
        /// </summary>
        [XmlAttributeAttribute()]
        public string FieldName { get; set; }

        /// <summary>
        /// Value of the preset  field
        /// </summary>
        [XmlAttributeAttribute()]
        public string Value { get; set; }

        /// <summary>
        /// If true, user can enter custom values in the control
        /// </summary>
        [XmlAttributeAttribute()]
        public bool AllowCustomValues { get; set; }
    }

    /// <summary>
    /// Pairs a board field with a TFS field by name. Both names are kept as plain strings and are
    /// not checked here.
    /// </summary>
    [XmlTypeAttribute()]
    public class AdditionalFieldMapping
    {
        /// <summary>
        /// Name of the field in velrevio
        /// </summary>
        [XmlAttributeAttribute()]
        public string VelrevioField { get; set; }

        /// <summary>
        /// Name of the field in TFS (custom field)
        /// </summary>
        [XmlAttributeAttribute()]
        public string TFSField { get; set; }

        /// <summary>
        /// Wanted type of the mapping
        /// </summary>
        [XmlAttributeAttribute()]
        public string Type { get; set; }

        /// <summary>
        /// If html mapping should be enforced
        /// </summary>
        [XmlAttributeAttribute()]
        public bool Html { get; set; }

        /// <summary>
        /// Should this field be shown on the visual card
        /// </summary>
        [XmlAttributeAttribute()]
        public bool ShowOnCard { get; set; }
    }

    /// <summary>
    /// Filter
    /// </summary>
    [XmlTypeAttribute()]
    public class Filter
    {
        /// <summary>
        /// Field name
        /// </summary>
        [XmlAttributeAttribute()]
        public string Field { get; set; }

        /// <summary>
        /// Filter value
        /// </summary>
        [XmlAttributeAttribute()]
        public string Value { get; set; }

        /// <summary>
        /// If this value should be negative. Filter would then use !=
        /// </summary>
        [XmlAttributeAttribute()]
        public bool Not { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [allow custom values].
        /// </summary>
        /// <value><c>true</c> if [allow custom values]; otherwise, <c>false</c>.</value>
        [XmlAttributeAttribute()]
        public bool AllowCustomValues { get; set; }
    }

    /// <summary>
    /// Filter
    /// </summary>
    [XmlTypeAttribute()]
    public class ParentFilter
    {
        /// <summary>
        /// Kept as one raw string; nothing in this class splits or validates the IDs.
        /// </summary>
        [XmlAttributeAttribute()]
        public string ParentIDs { get; set; }
    }

    /// <summary>
    /// Describes how ticket state is converted to lane.
    /// </summary>
    [XmlTypeAttribute()]
    public class StateToLaneMapping
    {
        /// <summary>
        /// Name of the state on the task
        /// </summary>
        [XmlAttributeAttribute()]
        public string State { get; set; }

        /// <summary>
        /// Name of the lane where task will be placed in velrevio board
        /// </summary>
        [XmlAttributeAttribute()]
        public string LaneName { get; set; }

        /// <summary>
        /// These fields will be set on target value when task will be imported and task state change is unsupported (do not match the workflow).
        /// </summary>
        [XmlArrayAttribute()]
        public List<FieldSetter> Setters { get; set; }

        /// <summary>
        /// These properties get updated only (never assignedTo or status or remaining work)
        /// </summary>
        [XmlArrayAttribute()]
        public List<Trigger> Triggers { get; set; }
    }

    /// <summary>
    /// Adds no members. The separate type gives its list items their own XML element name, Trigger.
    /// </summary>
    [XmlTypeAttribute()]
    public class Trigger: FieldSetter
    {
    }

    /// <summary>
    /// A Property name and the Value to write to it, shared by lane mappings and workflow
    /// transitions.
    /// </summary>
    [XmlTypeAttribute()]
    public class FieldSetter
    {
        [XmlAttributeAttribute()]
        public string Property { get; set; }

        [XmlAttributeAttribute()]
        public string Value { get; set; }

        [XmlAttributeAttribute()]
        public bool ApplyOnlyOnQueue { get; set; }

        [XmlAttributeAttribute()]
        public bool AllowCustomValues { get; set; }
    }

    /// <summary>
    /// One allowed transition from StateFrom to StateTo, with setters for that move.
    /// GetWorkflowByLaneName compares both states with exact, case-sensitive string equality.
    /// </summary>
    [XmlTypeAttribute()]
    public class WorkflowItem
    {
        [XmlAttributeAttribute()]
        public string StateFrom { get; set; }

        [XmlAttributeAttribute()]
        public string StateTo { get; set; }

        [XmlArrayAttribute()]
        public List<FieldSetter> Setters { get; set; }
    }

    /// <summary>
    /// Parent Assocation types
    /// </summary>
    public enum ParentAssociationType
    {
        /// <summary>
        /// Property
        /// </summary>
        [XmlEnumAttribute()]
        Property,
        /// <summary>
        /// The association link
        /// </summary>
        [XmlEnumAttribute()]
        AssociationLink,
    }

    /// <summary>
    /// Enum members are written to XML by name, so renaming one breaks stored configs. Deprecated
    /// is value 0, so a row without a StructType attribute reads as Deprecated; keep it first.
    /// </summary>
    public enum StructureType
    {
        /// <summary>
        /// Backward capability
        /// </summary>
        [XmlEnumAttribute()]
        Deprecated,
        /// <summary>
        /// Structure is areas
        /// </summary>
        [XmlEnumAttribute()]
        Areas,
        /// <summary>
        /// Sruicture is iterations
        /// </summary>
        [XmlEnumAttribute()]
        Iterations,
    }

    /// <summary>
    /// Row types
    /// </summary>
    public enum RowType
    {
        /// <summary>
        /// Main item
        /// </summary>
        [XmlEnumAttribute()]
        Item,

        /// <summary>
        /// Structure element
        /// </summary>
        [XmlEnumAttribute()]
        Structure,
    }
}
