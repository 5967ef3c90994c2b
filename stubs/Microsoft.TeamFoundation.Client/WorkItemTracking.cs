// Stand-in for the TFS work item client (Microsoft.TeamFoundation.WorkItemTracking.Client), written from
// the project's calls. A WorkItemStore is only had from a connected collection, and no TFS server is
// reachable, so none of these objects is ever filled from a server: every call that would go to one
// (queries, reads, saves, deletes, cache refreshes) throws TeamFoundationServiceUnavailableException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    public class WorkItemStore
    {
        /// <summary>
        /// This constructor is private and the class has no other, so no store can be made in this
        /// stub; the real WorkItemStore has public constructors, for example one taking a
        /// TfsTeamProjectCollection.
        /// </summary>
        WorkItemStore()
        {
            Projects = new ProjectCollection();
            WorkItemLinkTypes = new WorkItemLinkTypeCollection();
        }

        public ProjectCollection Projects { get; private set; }

        public WorkItemLinkTypeCollection WorkItemLinkTypes { get; private set; }

        public WorkItemCollection Query(string wiql)
        {
            throw TeamFoundationServiceUnavailableException.For(null);
        }

        public WorkItemCollection Query(BatchReadParameterCollection batchReadParameters, string wiql)
        {
            throw TeamFoundationServiceUnavailableException.For(null);
        }

        public WorkItem GetWorkItem(int id)
        {
            throw TeamFoundationServiceUnavailableException.For(null);
        }

        public IEnumerable<WorkItemOperationError> DestroyWorkItems(IEnumerable<int> ids)
        {
            throw TeamFoundationServiceUnavailableException.For(null);
        }

        public void RefreshCache()
        {
            throw TeamFoundationServiceUnavailableException.For(null);
        }

        public void SyncToCache()
        {
            throw TeamFoundationServiceUnavailableException.For(null);
        }
    }

    public class Query
    {
        public Query(WorkItemStore store, string wiql)
        {
        }

        public WorkItemLinkInfo[] RunLinkQuery()
        {
            throw TeamFoundationServiceUnavailableException.For(null);
        }
    }

    public struct WorkItemLinkInfo
    {
        public int SourceId { get; private set; }
        public int TargetId { get; private set; }

        public static bool operator ==(WorkItemLinkInfo a, WorkItemLinkInfo b)
        {
            return a.SourceId == b.SourceId && a.TargetId == b.TargetId;
        }

        public static bool operator !=(WorkItemLinkInfo a, WorkItemLinkInfo b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is WorkItemLinkInfo && this == (WorkItemLinkInfo)obj;
        }

        public override int GetHashCode()
        {
            return SourceId * 397 ^ TargetId;
        }
    }

    public class BatchReadParameter
    {
        public BatchReadParameter(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }

    public class BatchReadParameterCollection : Collection<BatchReadParameter>
    {
    }

    public class WorkItemOperationError
    {
        public Exception Exception { get; private set; }
    }

    public class WorkItemCollection : ReadOnlyCollection<WorkItem>
    {
        WorkItemCollection() : base(new List<WorkItem>()) { }
    }

    public class WorkItem
    {
        WorkItem()
        {
            Fields = new FieldCollection();
            WorkItemLinks = new WorkItemLinkCollection();
            Links = new LinkCollection();
        }

        /// <summary>A new work item of the type, not yet saved.</summary>
        public WorkItem(WorkItemType type) : this()
        {
        }

        public int Id { get; private set; }
        public string Title { get; private set; }
        public string State { get; private set; }
        public string AreaPath { get; set; }
        public FieldCollection Fields { get; private set; }
        public WorkItemLinkCollection WorkItemLinks { get; private set; }
        public LinkCollection Links { get; private set; }

        public void Open()
        {
            throw TeamFoundationServiceUnavailableException.For(null);
        }

        public void Save()
        {
            throw TeamFoundationServiceUnavailableException.For(null);
        }

        public void Close()
        {
        }

        /// <summary>An item is never opened here (Open throws), so it holds no unsaved change to revert.</summary>
        public void Reset()
        {
        }

        /// <summary>The fields that keep the item from being saved: required fields left empty.</summary>
        public ArrayList Validate()
        {
            // Only required fields whose value is null or an empty string are reported; the real
            // Validate also reports fields that break other rules of the work item type, such as a
            // value outside the allowed list.
            return new ArrayList(Fields.Where(f => f.IsRequired && (f.Value == null || f.Value as string == string.Empty)).ToList());
        }

        public bool IsValid()
        {
            return Validate().Count == 0;
        }
    }

    public class Field
    {
        public string Name { get; private set; }
        public bool IsRequired { get; private set; }
        public object Value { get; set; }
    }

    /// <summary>An unknown field name gives null.</summary>
    public class FieldCollection : ReadOnlyCollection<Field>
    {
        internal FieldCollection() : base(new List<Field>()) { }

        /// <summary>
        /// The real FieldCollection throws FieldDefinitionNotExistException for a name it does not
        /// hold, rather than giving null.
        /// </summary>
        public Field this[string name] { get { return this.FirstOrDefault(f => f.Name == name); } }
    }

    public class Link
    {
    }

    public class LinkCollection : Collection<Link>
    {
    }

    public class WorkItemLinkTypeEnd
    {
        public string ImmutableName { get; private set; }
    }

    public class WorkItemLink : Link
    {
        /// <summary>A link from the work item it is added to.</summary>
        public WorkItemLink(WorkItemLinkTypeEnd linkTypeEnd, int targetId) : this(linkTypeEnd, 0, targetId)
        {
        }

        public WorkItemLink(WorkItemLinkTypeEnd linkTypeEnd, int sourceId, int targetId)
        {
            LinkTypeEnd = linkTypeEnd;
            SourceId = sourceId;
            TargetId = targetId;
        }

        public WorkItemLinkTypeEnd LinkTypeEnd { get; private set; }
        public int SourceId { get; private set; }
        public int TargetId { get; private set; }
    }

    public class WorkItemLinkCollection : Collection<WorkItemLink>
    {
    }

    public class WorkItemLinkType
    {
        /// <summary>The end seen from the child: its link to its parent.</summary>
        public WorkItemLinkTypeEnd ReverseEnd { get; private set; }
    }

    /// <summary>An unknown link type name throws KeyNotFoundException.</summary>
    public class WorkItemLinkTypeCollection
    {
        readonly Dictionary<string, WorkItemLinkType> types = new Dictionary<string, WorkItemLinkType>();

        internal WorkItemLinkTypeCollection() { }

        public WorkItemLinkType this[string name] { get { return types[name]; } }
    }

    public class Project
    {
        Project()
        {
            WorkItemTypes = new WorkItemTypeCollection();
            AreaRootNodes = new NodeCollection();
            IterationRootNodes = new NodeCollection();
        }

        public int Id { get; private set; }
        public Uri Uri { get; private set; }
        public WorkItemTypeCollection WorkItemTypes { get; private set; }
        public NodeCollection AreaRootNodes { get; private set; }
        public NodeCollection IterationRootNodes { get; private set; }
    }

    public class ProjectCollection
    {
        readonly Dictionary<string, Project> projects = new Dictionary<string, Project>();

        internal ProjectCollection() { }

        public Project this[string projectName] { get { return projects[projectName]; } }
    }

    public class WorkItemType
    {
        WorkItemType()
        {
            FieldDefinitions = new FieldDefinitionCollection();
        }

        public string Name { get; private set; }
        public FieldDefinitionCollection FieldDefinitions { get; private set; }
    }

    public class WorkItemTypeCollection : ReadOnlyCollection<WorkItemType>
    {
        internal WorkItemTypeCollection() : base(new List<WorkItemType>()) { }

        /// <summary>An unknown type name throws KeyNotFoundException.</summary>
        public WorkItemType this[string typeName]
        {
            // The real collection throws WorkItemTypeDeniedOrNotExistException for an unknown type
            // name, not KeyNotFoundException.
            get { return this.FirstOrDefault(t => t.Name == typeName) ?? throw new KeyNotFoundException(typeName); }
        }
    }

    public class FieldDefinition
    {
        FieldDefinition()
        {
            AllowedValues = new AllowedValuesCollection();
        }

        public string Name { get; private set; }
        public AllowedValuesCollection AllowedValues { get; private set; }
    }

    public class FieldDefinitionCollection : ReadOnlyCollection<FieldDefinition>
    {
        internal FieldDefinitionCollection() : base(new List<FieldDefinition>()) { }
    }

    public class AllowedValuesCollection : ReadOnlyCollection<string>
    {
        internal AllowedValuesCollection() : base(new List<string>()) { }
    }

    public class Node
    {
        Node()
        {
            ChildNodes = new NodeCollection();
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public string Path { get; private set; }
        public Uri Uri { get; private set; }
        public NodeCollection ChildNodes { get; private set; }
        public bool HasChildNodes { get { return ChildNodes.Count > 0; } }
    }

    public class NodeCollection : ReadOnlyCollection<Node>
    {
        internal NodeCollection() : base(new List<Node>()) { }
    }
}
