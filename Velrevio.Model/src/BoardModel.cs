/*
 * Board, BoardRow and BoardSection are change-notifying model entities, and their navigation
 * properties keep both ends of each parent-child link in agreement. Assigning a parent reference
 * adds the child to the parent's collection and copies the parent's Id into the child's
 * foreign-key field. Adding to or removing from a lazily created FixupCollection sets or clears
 * the child's parent reference. Every link is guarded by a reference-equality check in the setter,
 * so the two sides call each other at most once and the recursion ends. Scalar properties raise
 * PropertyChanged only when the value actually changes, and navigation properties never raise it.
 */
using Velrevio.Common;
using Velrevio.Model.Data;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Velrevio.Model
{
	/// <summary>
	/// Top of the graph in this file: owns Sections, Rows and TaskReferences, and is itself linked
	/// to a WorkspaceMember (Owner) and a Workspace through the same fixup pattern the child
	/// classes use.
	/// </summary>
	public class Board : IOrderable, INotifyPropertyChanged
	{
		private Guid _Id;
		private string _Name;
		private int _Order;
		private bool _ShowGoals;
		private bool _IsSyncing;
		private Guid? _OwnerId;
		private Guid _WorkspaceId;
		private string _CreatedBy;
		private DateTime _CreatedDate;
		private string _IntegrationType;
		private string _IntegrationUrl;
		private string _IntegrationConfig;
		private bool _AllowOverFlow;
		private bool _AreRowsTimebound;
		private int _EstimateUnitsFlags;
		private bool _CountSubTasks;
		private bool _ShowWeekendsInBurndowns;
		private bool _DisableHtmlInDescription;
		private bool _AutoClearEstimations;
		private bool _IsSharedScope;
		private bool _AllowChangeParent;
		private bool _AutoCollapseTasks;
		/// <summary>
		/// These fields are only written by the setters and lazy getters below, which run the fixup
		/// logic; writing a field directly would skip that synchronisation.
		/// </summary>
		private WorkspaceMember _owner;
		private Workspace _workspace;
		private ObservableCollection<BoardSection> _sections;
		private ObservableCollection<BoardRow> _rows;
		private ObservableCollection<TaskReference> _taskReferences;

		/// <summary>
		/// Built on first access and cached, wrapping the collection that Rows returned at that
		/// moment.
		/// </summary>
		[JsonIgnore]
		public OrderedCollectionView<BoardRow> OrderedRows
		{
			get
			{
				// If Rows is later replaced through its setter, this cached view still wraps the
				// earlier collection, because nothing resets orderedRows.
				if (orderedRows == null) orderedRows = new OrderedCollectionView<BoardRow>(Rows);
				return orderedRows;
			}
		}

		/// <summary>
		/// Same lazy, cached construction as OrderedRows, but over Sections; it is also bound to
		/// the first Sections instance it sees.
		/// </summary>
		[JsonIgnore]
		public OrderedCollectionView<BoardSection> OrderedSections
		{
			get
			{
				if (orderedSections == null) orderedSections = new OrderedCollectionView<BoardSection>(Sections);
				return orderedSections;
			}
		}
		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called only by the scalar setters after an inequality check, so assigning the current
		/// value raises nothing; Owner, Workspace and the collection properties never call it.
		/// </summary>
		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Changing Id does not update BoardId on existing rows or sections; they copy Id only when
		/// their Board property is assigned.
		/// </summary>
		public Guid Id
		{
			get { return _Id; }
			set
			{
				if (_Id != value)
				{
					_Id = value;
					OnPropertyChanged("Id");
				}
			}
		}

		public string Name
		{
			get { return _Name; }
			set
			{
				if (_Name != value)
				{
					_Name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		public int Order
		{
			get { return _Order; }
			set
			{
				if (_Order != value)
				{
					_Order = value;
					OnPropertyChanged("Order");
				}
			}
		}

		public bool ShowGoals
		{
			get { return _ShowGoals; }
			set
			{
				if (_ShowGoals != value)
				{
					_ShowGoals = value;
					OnPropertyChanged("ShowGoals");
				}
			}
		}

		public bool IsSyncing
		{
			get { return _IsSyncing; }
			set
			{
				if (_IsSyncing != value)
				{
					_IsSyncing = value;
					OnPropertyChanged("IsSyncing");
				}
			}
		}

		/// <summary>
		/// Kept in step by FixupOwner when Owner changes; setting OwnerId directly leaves Owner
		/// untouched.
		/// </summary>
		public Guid? OwnerId
		{
			get { return _OwnerId; }
			set
			{
				if (_OwnerId != value)
				{
					_OwnerId = value;
					OnPropertyChanged("OwnerId");
				}
			}
		}

		public Guid WorkspaceId
		{
			get { return _WorkspaceId; }
			set
			{
				if (_WorkspaceId != value)
				{
					_WorkspaceId = value;
					OnPropertyChanged("WorkspaceId");
				}
			}
		}

		public string CreatedBy
		{
			get { return _CreatedBy; }
			set
			{
				if (_CreatedBy != value)
				{
					_CreatedBy = value;
					OnPropertyChanged("CreatedBy");
				}
			}
		}

		public DateTime CreatedDate
		{
			get { return _CreatedDate; }
			set
			{
				if (_CreatedDate != value)
				{
					_CreatedDate = value;
					OnPropertyChanged("CreatedDate");
				}
			}
		}

		public string IntegrationType
		{
			get { return _IntegrationType; }
			set
			{
				if (_IntegrationType != value)
				{
					_IntegrationType = value;
					OnPropertyChanged("IntegrationType");
				}
			}
		}

		public string IntegrationUrl
		{
			get { return _IntegrationUrl; }
			set
			{
				if (_IntegrationUrl != value)
				{
					_IntegrationUrl = value;
					OnPropertyChanged("IntegrationUrl");
				}
			}
		}

		public string IntegrationConfig
		{
			get { return _IntegrationConfig; }
			set
			{
				if (_IntegrationConfig != value)
				{
					_IntegrationConfig = value;
					OnPropertyChanged("IntegrationConfig");
				}
			}
		}

		public bool AllowOverFlow
		{
			get { return _AllowOverFlow; }
			set
			{
				if (_AllowOverFlow != value)
				{
					_AllowOverFlow = value;
					OnPropertyChanged("AllowOverFlow");
				}
			}
		}

		public bool AreRowsTimebound
		{
			get { return _AreRowsTimebound; }
			set
			{
				if (_AreRowsTimebound != value)
				{
					_AreRowsTimebound = value;
					OnPropertyChanged("AreRowsTimebound");
				}
			}
		}

		/// <summary>
		/// Raw storage for EstimateUnits; both names share this field and its "EstimateUnitsFlags"
		/// change notification.
		/// </summary>
		public int EstimateUnitsFlags
		{
			get { return _EstimateUnitsFlags; }
			set
			{
				if (_EstimateUnitsFlags != value)
				{
					_EstimateUnitsFlags = value;
					OnPropertyChanged("EstimateUnitsFlags");
				}
			}
		}

		public bool CountSubTasks
		{
			get { return _CountSubTasks; }
			set
			{
				if (_CountSubTasks != value)
				{
					_CountSubTasks = value;
					OnPropertyChanged("CountSubTasks");
				}
			}
		}

		public bool ShowWeekendsInBurndowns
		{
			get { return _ShowWeekendsInBurndowns; }
			set
			{
				if (_ShowWeekendsInBurndowns != value)
				{
					_ShowWeekendsInBurndowns = value;
					OnPropertyChanged("ShowWeekendsInBurndowns");
				}
			}
		}

		public bool DisableHtmlInDescription
		{
			get { return _DisableHtmlInDescription; }
			set
			{
				if (_DisableHtmlInDescription != value)
				{
					_DisableHtmlInDescription = value;
					OnPropertyChanged("DisableHtmlInDescription");
				}
			}
		}

		public bool AutoClearEstimations
		{
			get { return _AutoClearEstimations; }
			set
			{
				if (_AutoClearEstimations != value)
				{
					_AutoClearEstimations = value;
					OnPropertyChanged("AutoClearEstimations");
				}
			}
		}

		public bool IsSharedScope
		{
			get { return _IsSharedScope; }
			set
			{
				if (_IsSharedScope != value)
				{
					_IsSharedScope = value;
					OnPropertyChanged("IsSharedScope");
				}
			}
		}

		public bool AllowChangeParent
		{
			get { return _AllowChangeParent; }
			set
			{
				if (_AllowChangeParent != value)
				{
					_AllowChangeParent = value;
					OnPropertyChanged("AllowChangeParent");
				}
			}
		}

		public bool AutoCollapseTasks
		{
			get { return _AutoCollapseTasks; }
			set
			{
				if (_AutoCollapseTasks != value)
				{
					_AutoCollapseTasks = value;
					OnPropertyChanged("AutoCollapseTasks");
				}
			}
		}


		/// <summary>
		/// Reassigning the same instance is a no-op; otherwise the field is swapped before
		/// FixupOwner runs, so the fixup sees the new Owner and receives the old one as a
		/// parameter.
		/// </summary>
		public virtual WorkspaceMember Owner
		{
			get
			{
				return _owner;
			}
			set
			{
				if (!ReferenceEquals(_owner, value))
				{
					var previousValue = _owner;
					_owner = value;
					FixupOwner(previousValue);
				}
			}
		}

		public virtual Workspace Workspace
		{
			get
			{
				return _workspace;
			}
			set
			{
				if (!ReferenceEquals(_workspace, value))
				{
					var previousValue = _workspace;
					_workspace = value;
					FixupWorkspace(previousValue);
				}
			}
		}

		/// <summary>
		/// Created on first read as a FixupCollection wired to FixupSections, so adding a section
		/// here sets that section's Board.
		/// </summary>
		public virtual ObservableCollection<BoardSection> Sections
		{
			get
			{
				if (_sections == null)
				{
					var newCollection = new FixupCollection<BoardSection>();
					newCollection.CollectionChanged += FixupSections;
					_sections = newCollection;
				}
				return _sections;
			}
			set
			{
				// Only a FixupCollection gets the handler moved; a plain ObservableCollection is
				// stored but not hooked. The items already inside the new collection get no fixup,
				// because no change event fires for them.
				if (!ReferenceEquals(_sections, value))
				{
					var previousValue = _sections as FixupCollection<BoardSection>;
					if (previousValue != null)
					{
						previousValue.CollectionChanged -= FixupSections;
					}
					_sections = value;
					var newValue = value as FixupCollection<BoardSection>;
					if (newValue != null)
					{
						newValue.CollectionChanged += FixupSections;
					}
				}
			}
		}

		public virtual ObservableCollection<BoardRow> Rows
		{
			get
			{
				if (_rows == null)
				{
					var newCollection = new FixupCollection<BoardRow>();
					newCollection.CollectionChanged += FixupRows;
					_rows = newCollection;
				}
				return _rows;
			}
			set
			{
				if (!ReferenceEquals(_rows, value))
				{
					var previousValue = _rows as FixupCollection<BoardRow>;
					if (previousValue != null)
					{
						previousValue.CollectionChanged -= FixupRows;
					}
					_rows = value;
					var newValue = value as FixupCollection<BoardRow>;
					if (newValue != null)
					{
						newValue.CollectionChanged += FixupRows;
					}
				}
			}
		}

		public virtual ObservableCollection<TaskReference> TaskReferences
		{
			get
			{
				if (_taskReferences == null)
				{
					var newCollection = new FixupCollection<TaskReference>();
					newCollection.CollectionChanged += FixupTaskReferences;
					_taskReferences = newCollection;
				}
				return _taskReferences;
			}
			set
			{
				if (!ReferenceEquals(_taskReferences, value))
				{
					var previousValue = _taskReferences as FixupCollection<TaskReference>;
					if (previousValue != null)
					{
						previousValue.CollectionChanged -= FixupTaskReferences;
					}
					_taskReferences = value;
					var newValue = value as FixupCollection<TaskReference>;
					if (newValue != null)
					{
						newValue.CollectionChanged += FixupTaskReferences;
					}
				}
			}
		}
		#endregion

		#region Association Fixup
		/// <summary>
		/// Caches behind OrderedRows and OrderedSections; null until the first read.
		/// </summary>
		private OrderedCollectionView<BoardRow> orderedRows = null;
		private OrderedCollectionView<BoardSection> orderedSections = null;

		/// <summary>
		/// Example: moving a board from member A to member B removes it from A.PersonalBoard, adds
		/// it to B.PersonalBoard if absent, then sets OwnerId to B.Id. The Contains checks stop a
		/// duplicate add or remove when the collection side has already changed.
		/// </summary>
		private void FixupOwner(WorkspaceMember previousValue)
		{
			if (previousValue != null && previousValue.PersonalBoard.Contains(this))
			{
				previousValue.PersonalBoard.Remove(this);
			}

			if (Owner != null)
			{
				if (!Owner.PersonalBoard.Contains(this))
				{
					Owner.PersonalBoard.Add(this);
				}
				if (OwnerId != Owner.Id)
				{
					OwnerId = Owner.Id;
				}
			}
			else
			{
				// Clearing Owner also clears OwnerId, unlike FixupWorkspace, which leaves
				// WorkspaceId at its last value when Workspace becomes null.
				OwnerId = default(Guid?);
			}
		}

		/// <summary>
		/// Mirrors FixupOwner for the Workspace.Boards collection and WorkspaceId, but has no else
		/// branch, so WorkspaceId is kept after the workspace is removed.
		/// </summary>
		private void FixupWorkspace(Workspace previousValue)
		{
			if (previousValue != null && previousValue.Boards.Contains(this))
			{
				previousValue.Boards.Remove(this);
			}

			if (Workspace != null)
			{
				if (!Workspace.Boards.Contains(this))
				{
					Workspace.Boards.Add(this);
				}
				if (WorkspaceId != Workspace.Id)
				{
					WorkspaceId = Workspace.Id;
				}
			}
		}

		/// <summary>
		/// Added sections take this board as their Board, which through BoardSection.FixupBoard
		/// also sets their BoardId. Removed sections are released only if they still point here.
		/// </summary>
		private void FixupSections(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (BoardSection item in e.NewItems)
				{
					item.Board = this;
				}
			}

			if (e.OldItems != null)
			{
				foreach (BoardSection item in e.OldItems)
				{
					// When a section is moved by setting section.Board to another board, it
					// already points at the new board by the time this board's removal event
					// arrives; this check keeps that new link from being cleared.
					if (ReferenceEquals(item.Board, this))
					{
						item.Board = null;
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as FixupSections for rows. Adding row R here sets R.Board, whose fixup
		/// finds R already in Rows and adds nothing. Removing R sets R.Board to null, and R's fixup
		/// finds R already gone.
		/// </summary>
		private void FixupRows(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (BoardRow item in e.NewItems)
				{
					item.Board = this;
				}
			}

			if (e.OldItems != null)
			{
				foreach (BoardRow item in e.OldItems)
				{
					if (ReferenceEquals(item.Board, this))
					{
						item.Board = null;
					}
				}
			}
		}

		/// <summary>
		/// Same add and release pattern for task references, through TaskReference.Board.
		/// </summary>
		private void FixupTaskReferences(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (TaskReference item in e.NewItems)
				{
					item.Board = this;
				}
			}

			if (e.OldItems != null)
			{
				foreach (TaskReference item in e.OldItems)
				{
					if (ReferenceEquals(item.Board, this))
					{
						item.Board = null;
					}
				}
			}
		}
		#endregion
		/// <summary>
		/// Linear scan of Sections that returns the first section with a matching Id, or null when
		/// none matches.
		/// </summary>
		public BoardSection GetSection(Guid id)
		{
			return Sections.Where(s => s.Id.Equals(id)).FirstOrDefault();
		}

		/// <summary>
		/// Casts the stored int to the enum and back without validation, so any integer
		/// round-trips. Setting this raises PropertyChanged for "EstimateUnitsFlags", not
		/// "EstimateUnits".
		/// </summary>
		public EstimateUnitsFlags EstimateUnits
		{
			get { return (EstimateUnitsFlags)EstimateUnitsFlags; }
			set { EstimateUnitsFlags = (int)value; }
		}
	}

	/// <summary>
	/// A horizontal row of a board, holding its own SectionRows; linked to its parent through Board
	/// and BoardId in the same way sections are.
	/// </summary>
	public class BoardRow : IOrderable, INotifyPropertyChanged
	{
		private Guid _Id;
		private int _Order;
		private string _Name;
		private Guid _BoardId;
		private string _CreatedBy;
		private DateTime _CreatedDate;
		private string _SyncId;
		private bool _IsHidden;
		private DateTime? _StartDate;
		private DateTime? _EndDate;
		private int? _Limit;
		private Board _board;
		private ObservableCollection<BoardSectionRow> _sectionRows;

		/// <summary>
		/// Lazily built and cached over SectionRows; it stays bound to the first SectionRows
		/// instance even if that property is later replaced.
		/// </summary>
		[JsonIgnore]
		public OrderedCollectionView<BoardSectionRow> OrderedSectionRows
		{
			get
			{
				if (orderedSectionRows == null) orderedSectionRows = new OrderedCollectionView<BoardSectionRow>(SectionRows);
				return orderedSectionRows;
			}
		}
		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		public Guid Id
		{
			get { return _Id; }
			set
			{
				if (_Id != value)
				{
					_Id = value;
					OnPropertyChanged("Id");
				}
			}
		}

		public int Order
		{
			get { return _Order; }
			set
			{
				if (_Order != value)
				{
					_Order = value;
					OnPropertyChanged("Order");
				}
			}
		}

		public string Name
		{
			get { return _Name; }
			set
			{
				if (_Name != value)
				{
					_Name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		/// <summary>
		/// Written by FixupBoard when Board is assigned; assigning BoardId alone does not attach
		/// the row to any board.
		/// </summary>
		public Guid BoardId
		{
			get { return _BoardId; }
			set
			{
				if (_BoardId != value)
				{
					_BoardId = value;
					OnPropertyChanged("BoardId");
				}
			}
		}

		public string CreatedBy
		{
			get { return _CreatedBy; }
			set
			{
				if (_CreatedBy != value)
				{
					_CreatedBy = value;
					OnPropertyChanged("CreatedBy");
				}
			}
		}

		public DateTime CreatedDate
		{
			get { return _CreatedDate; }
			set
			{
				if (_CreatedDate != value)
				{
					_CreatedDate = value;
					OnPropertyChanged("CreatedDate");
				}
			}
		}

		public string SyncId
		{
			get { return _SyncId; }
			set
			{
				if (_SyncId != value)
				{
					_SyncId = value;
					OnPropertyChanged("SyncId");
				}
			}
		}

		public bool IsHidden
		{
			get { return _IsHidden; }
			set
			{
				if (_IsHidden != value)
				{
					_IsHidden = value;
					OnPropertyChanged("IsHidden");
				}
			}
		}

		public DateTime? StartDate
		{
			get { return _StartDate; }
			set
			{
				if (_StartDate != value)
				{
					_StartDate = value;
					OnPropertyChanged("StartDate");
				}
			}
		}

		public DateTime? EndDate
		{
			get { return _EndDate; }
			set
			{
				if (_EndDate != value)
				{
					_EndDate = value;
					OnPropertyChanged("EndDate");
				}
			}
		}

		public int? Limit
		{
			get { return _Limit; }
			set
			{
				if (_Limit != value)
				{
					_Limit = value;
					OnPropertyChanged("Limit");
				}
			}
		}


		/// <summary>
		/// The ReferenceEquals guard ends the mutual calls between this setter and Board.FixupRows.
		/// When FixupRows assigns the same board back, nothing happens.
		/// </summary>
		public virtual Board Board
		{
			get
			{
				return _board;
			}
			set
			{
				if (!ReferenceEquals(_board, value))
				{
					var previousValue = _board;
					_board = value;
					FixupBoard(previousValue);
				}
			}
		}

		/// <summary>
		/// Lazily created FixupCollection wired to FixupSectionRows; the setter keeps the handler
		/// only on FixupCollection instances and does not fix up items already present.
		/// </summary>
		public virtual ObservableCollection<BoardSectionRow> SectionRows
		{
			get
			{
				if (_sectionRows == null)
				{
					var newCollection = new FixupCollection<BoardSectionRow>();
					newCollection.CollectionChanged += FixupSectionRows;
					_sectionRows = newCollection;
				}
				return _sectionRows;
			}
			set
			{
				if (!ReferenceEquals(_sectionRows, value))
				{
					var previousValue = _sectionRows as FixupCollection<BoardSectionRow>;
					if (previousValue != null)
					{
						previousValue.CollectionChanged -= FixupSectionRows;
					}
					_sectionRows = value;
					var newValue = value as FixupCollection<BoardSectionRow>;
					if (newValue != null)
					{
						newValue.CollectionChanged += FixupSectionRows;
					}
				}
			}
		}
		#endregion

		#region Association Fixup
		/// <summary>
		/// Cache behind OrderedSectionRows; never reset after creation.
		/// </summary>
		private OrderedCollectionView<BoardSectionRow> orderedSectionRows = null;

		/// <summary>
		/// Example: moving row R from board A to board B removes R from A.Rows. A's handler leaves
		/// R alone because R.Board is already B. R is then added to B.Rows, whose handler
		/// re-assigns B with no effect, and BoardId becomes B.Id.
		/// </summary>
		private void FixupBoard(Board previousValue)
		{
			if (previousValue != null && previousValue.Rows.Contains(this))
			{
				previousValue.Rows.Remove(this);
			}

			if (Board != null)
			{
				if (!Board.Rows.Contains(this))
				{
					Board.Rows.Add(this);
				}
				// When Board is set to null this block is skipped, so BoardId keeps the Id of the
				// last board.
				if (BoardId != Board.Id)
				{
					BoardId = Board.Id;
				}
			}
		}

		/// <summary>
		/// Added items get this row as their Row. Removed items are released only if they still
		/// reference this row, so an item already moved to another row keeps that link.
		/// </summary>
		private void FixupSectionRows(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (BoardSectionRow item in e.NewItems)
				{
					item.Row = this;
				}
			}

			if (e.OldItems != null)
			{
				foreach (BoardSectionRow item in e.OldItems)
				{
					if (ReferenceEquals(item.Row, this))
					{
						item.Row = null;
					}
				}
			}
		}
		#endregion

	}

	/// <summary>
	/// A section of a board that owns Lanes and BoardSectionRow entries. A BoardSectionRow can link
	/// both to a section, through Section, and to a BoardRow, through Row.
	/// </summary>
	public class BoardSection : IOrderable, INotifyPropertyChanged
	{
		private Guid _Id;
		private int _Order;
		private string _Name;
		private int? _Limit;
		private bool _AllowSubtasks;
		private Guid _BoardId;
		private string _CreatedBy;
		private DateTime _CreatedDate;
		private Board _board;
		private ObservableCollection<BoardLane> _lanes;
		private ObservableCollection<BoardSectionRow> _rows;

		/// <summary>
		/// Lazily built and cached over Lanes, and bound to the first Lanes instance it sees.
		/// </summary>
		[JsonIgnore]
		public OrderedCollectionView<BoardLane> OrderedLanes
		{
			get
			{
				if (orderedLanes == null) orderedLanes = new OrderedCollectionView<BoardLane>(Lanes);
				return orderedLanes;
			}
		}

		/// <summary>
		/// Like OrderedLanes but over this section's Rows, which are BoardSectionRow items rather
		/// than the board's BoardRow items.
		/// </summary>
		[JsonIgnore]
		public OrderedCollectionView<BoardSectionRow> OrderedRows
		{
			get
			{
				if (orderedRows == null) orderedRows = new OrderedCollectionView<BoardSectionRow>(Rows);
				return orderedRows;
			}
		}
		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		public Guid Id
		{
			get { return _Id; }
			set
			{
				if (_Id != value)
				{
					_Id = value;
					OnPropertyChanged("Id");
				}
			}
		}

		public int Order
		{
			get { return _Order; }
			set
			{
				if (_Order != value)
				{
					_Order = value;
					OnPropertyChanged("Order");
				}
			}
		}

		public string Name
		{
			get { return _Name; }
			set
			{
				if (_Name != value)
				{
					_Name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		public int? Limit
		{
			get { return _Limit; }
			set
			{
				if (_Limit != value)
				{
					_Limit = value;
					OnPropertyChanged("Limit");
				}
			}
		}

		public bool AllowSubtasks
		{
			get { return _AllowSubtasks; }
			set
			{
				if (_AllowSubtasks != value)
				{
					_AllowSubtasks = value;
					OnPropertyChanged("AllowSubtasks");
				}
			}
		}

		public Guid BoardId
		{
			get { return _BoardId; }
			set
			{
				if (_BoardId != value)
				{
					_BoardId = value;
					OnPropertyChanged("BoardId");
				}
			}
		}

		public string CreatedBy
		{
			get { return _CreatedBy; }
			set
			{
				if (_CreatedBy != value)
				{
					_CreatedBy = value;
					OnPropertyChanged("CreatedBy");
				}
			}
		}

		public DateTime CreatedDate
		{
			get { return _CreatedDate; }
			set
			{
				if (_CreatedDate != value)
				{
					_CreatedDate = value;
					OnPropertyChanged("CreatedDate");
				}
			}
		}


		/// <summary>
		/// Setting this runs FixupBoard, which moves the section between boards' Sections
		/// collections. The reference guard stops Board.FixupSections from re-entering.
		/// </summary>
		public virtual Board Board
		{
			get
			{
				return _board;
			}
			set
			{
				if (!ReferenceEquals(_board, value))
				{
					var previousValue = _board;
					_board = value;
					FixupBoard(previousValue);
				}
			}
		}

		/// <summary>
		/// Lazily created FixupCollection wired to FixupLanes, so adding a lane sets its Section. A
		/// plain ObservableCollection assigned here is stored but not hooked.
		/// </summary>
		public virtual ObservableCollection<BoardLane> Lanes
		{
			get
			{
				if (_lanes == null)
				{
					var newCollection = new FixupCollection<BoardLane>();
					newCollection.CollectionChanged += FixupLanes;
					_lanes = newCollection;
				}
				return _lanes;
			}
			set
			{
				if (!ReferenceEquals(_lanes, value))
				{
					var previousValue = _lanes as FixupCollection<BoardLane>;
					if (previousValue != null)
					{
						previousValue.CollectionChanged -= FixupLanes;
					}
					_lanes = value;
					var newValue = value as FixupCollection<BoardLane>;
					if (newValue != null)
					{
						newValue.CollectionChanged += FixupLanes;
					}
				}
			}
		}

		/// <summary>
		/// Holds BoardSectionRow entries, not BoardRow. Adding one here sets its Section, while
		/// BoardRow.SectionRows sets its Row.
		/// </summary>
		public virtual ObservableCollection<BoardSectionRow> Rows
		{
			get
			{
				if (_rows == null)
				{
					var newCollection = new FixupCollection<BoardSectionRow>();
					newCollection.CollectionChanged += FixupRows;
					_rows = newCollection;
				}
				return _rows;
			}
			set
			{
				if (!ReferenceEquals(_rows, value))
				{
					var previousValue = _rows as FixupCollection<BoardSectionRow>;
					if (previousValue != null)
					{
						previousValue.CollectionChanged -= FixupRows;
					}
					_rows = value;
					var newValue = value as FixupCollection<BoardSectionRow>;
					if (newValue != null)
					{
						newValue.CollectionChanged += FixupRows;
					}
				}
			}
		}
		#endregion

		#region Association Fixup
		private OrderedCollectionView<BoardLane> orderedLanes = null;
		private OrderedCollectionView<BoardSectionRow> orderedRows = null;

		/// <summary>
		/// Same move logic as BoardRow.FixupBoard, but on Board.Sections. The old board's handler
		/// leaves the section alone because it already points elsewhere, and BoardId is kept when
		/// Board becomes null.
		/// </summary>
		private void FixupBoard(Board previousValue)
		{
			if (previousValue != null && previousValue.Sections.Contains(this))
			{
				previousValue.Sections.Remove(this);
			}

			if (Board != null)
			{
				if (!Board.Sections.Contains(this))
				{
					Board.Sections.Add(this);
				}
				if (BoardId != Board.Id)
				{
					BoardId = Board.Id;
				}
			}
		}

		/// <summary>
		/// Added lanes take this section as their Section; removed lanes are cleared only if their
		/// Section is still this instance.
		/// </summary>
		private void FixupLanes(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (BoardLane item in e.NewItems)
				{
					item.Section = this;
				}
			}

			if (e.OldItems != null)
			{
				foreach (BoardLane item in e.OldItems)
				{
					if (ReferenceEquals(item.Section, this))
					{
						item.Section = null;
					}
				}
			}
		}

		/// <summary>
		/// Same pattern as FixupLanes for BoardSectionRow.Section. It does not touch the item's Row
		/// link, which the owning BoardRow manages.
		/// </summary>
		private void FixupRows(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (BoardSectionRow item in e.NewItems)
				{
					item.Section = this;
				}
			}

			if (e.OldItems != null)
			{
				foreach (BoardSectionRow item in e.OldItems)
				{
					if (ReferenceEquals(item.Section, this))
					{
						item.Section = null;
					}
				}
			}
		}
		#endregion

	}
}
