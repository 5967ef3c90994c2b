/*
 * Connects a board to a Team Foundation project. It authenticates, reads users, area and iteration
 * nodes and work items into sync objects, and writes card edits back to work items. On the read
 * side, GetSyncRows builds rows from work item queries or iteration nodes, and GetRowSyncTasks
 * gathers the stories and nested tasks for one row, marks board cards that are no longer in scope
 * and lists those to delete. On the write side, each edit method finds the ConfigItem by the
 * card's ConfigKey sync parameter and the work item by its SourceId. It opens the item, sets the
 * mapped fields and saves only when the item validates; otherwise it returns a message built from
 * the invalid fields. The project field is created in Authenticate and nearly every other member
 * uses it, so Authenticate has to succeed first; latestWiql always holds the most recently built
 * query.
 */
using Velrevio.Common.Integration;
using Velrevio.Common.Localization;
using Velrevio.Common.Undo;
using Velrevio.Common.Utils;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Velrevio.Common.Events;
using Velrevio.Common.Extensions;
using Velrevio.Common.RichText.XamlToHtmlParser;
using Velrevio.Common.RichText;
using Velrevio.Model.Commands.BoardCommands;
using Velrevio.Model.Commands.TaskCommands;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
using Velrevio.Model.Entities;
using Velrevio.Model.Utils;
using Velrevio.TFS.Config;
using Velrevio.TFS.Events;
using Velrevio.TFS.Properties;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.Framework.Client;
using Microsoft.TeamFoundation.Framework.Common;
using Microsoft.TeamFoundation.Server;
using System;
using System.Diagnostics;
using System.Xml;
using Velrevio.Model;
using Microsoft.Practices.Unity;
using SyncTask = Velrevio.TFS.SyncTask;
using Task = Velrevio.Model.Task;


namespace Velrevio.TFS.TFS
{
	public partial class TfsIntegration : Integration, IIntegration
	{
		/// <summary>
		/// Created once in Authenticate from integrationUrl and the auth provider's credential;
		/// almost every other member dereferences it.
		/// </summary>
		private TfsProject project;
		/// <summary>
		/// Stays null when requesting the service fails in Authenticate; GetSyncChildNodes uses it
		/// inside a try whose catch swallows every error, so iteration dates then stay unset.
		/// </summary>
		private ICommonStructureService3 css3;
		/// <summary>
		/// Backing cache for TFSUsers, filled by LoadTFSUsers with non-container identities only.
		/// </summary>
		private TeamFoundationIdentity[] _TFSUsers;
		/// <summary>
		/// Loads lazily on first read; assigning null through the setter makes the next read reload
		/// from the server.
		/// </summary>
		public TeamFoundationIdentity[] TFSUsers
		{
			get
			{
				// LoadTFSUsers throws InvalidOperationException when the user group cannot be
				// resolved, so the first read of this property can throw.
				if (_TFSUsers == null)
				{LoadTFSUsers();}

				return _TFSUsers;
			}
			set { _TFSUsers = value; }
		}

		public TfsIntegration(Model.Board board, IVelrevioWorkspaceContext context, IUnityContainer container)
			: base(board, context, container)
		{
		}

		public override void Initialize(string uri)
		{
			base.Initialize(uri);
		}

		/// <summary>
		/// Authenticates using one of the providers.
		/// </summary>
		/// <returns></returns>
		public override bool Authenticate()
		{
			// The project is built only on the first call; later calls reuse it and its
			// credential, even if the auth provider would now return a different one.
			if (project == null)
				project = new TfsProject(new Uri(integrationUrl), authProvider.GetNetworkCredential());

			try
			{
				var collection =  project.ProjectCollection;

				// Authentication is run through ExecuteActionOnUIThread before any service is
				// requested from the collection.
				ExecuteActionOnUIThread(() => collection.EnsureAuthenticated());
				// A failure to obtain ICommonStructureService3 is swallowed, so authentication
				// still reports success and css3 keeps its previous value.
				try
				{
					css3 = collection.GetService<ICommonStructureService3>();
				}
				catch
				{
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and reported to the sync log, and the method returns false
				// instead of throwing.
				ClientExceptionLogger.LogError(ex);
				LogSynchronisationMessage(ex.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Without a SyncId the item cannot link out; otherwise the link is built from the SourceId
		/// sync parameter and is always reported as available.
		/// </summary>
		protected override void CanDeepLink(Velrevio.Model.Events.CanDeepLinkEventArgs args)
		{
			if (String.IsNullOrEmpty(args.SyncId))
			{
				args.Result = false;
				return;
			}

			args.DeepLink = ExtractDeepLink(SyncHelpers.GetSyncParameter<string>(args.SyncId, "SourceId"));
			args.Result = true;
		}

		protected override void OnSortFieldsEvent(Velrevio.Model.Events.SortFieldsEventArgs args)
		{
			// The configured order of AdditionalFieldMappings becomes the display order of the
			// additional fields; when the mappings are null, OrderedResults is left unchanged.
			ConfigItem c = configuration.FindConfiguration(SyncHelpers.GetSyncParameter(args.SyncId, "ConfigKey"));
			if (c.AdditionalFieldMappings != null)
			args.OrderedResults = c.AdditionalFieldMappings.Select(f => f.VelrevioField);
		}

		/// <summary>
		/// The link is built directly from the given work item id by ExtractDeepLink.
		/// </summary>
		protected override void GetDeepLink(Velrevio.Model.Events.GetDeepLinkArgs args)
		{
			args.Link = ExtractDeepLink(args.SourceId);
		}

		/// <summary>
		/// Builds a breadcrumb from the outermost ancestor down to the item. For a card with id 42
		/// whose board parent is 17, the list becomes [42], then [17, 42] after the board walk, and
		/// QueryForHierarchy then prepends server-side parents above 17, for example [5, 17, 42].
		/// </summary>
		protected override void GetHierarchy(Velrevio.Model.Events.GetHierarchyEventArgs args)
		{
			List<ItemLog> members = new List<ItemLog>();
			int id = SyncHelpers.GetSyncParameter<int>(args.T.SyncId, "SourceId");
			members.Add(new ItemLog { Id = id.ToString(), Name = args.T.Name, Link = ExtractDeepLink(id.ToString()) });
			WorkItem wi = project.WorkItemStore.GetWorkItem(id);
			// The reported state is that of the item itself, not of any ancestor.
			args.CurrentItemState = wi.State;
			Task parent = args.T.ParentTask;
			Task child = args.T;
			while (parent != null)
			{
				string pid = SyncHelpers.GetSyncParameter<string>(parent.SyncId, "SourceId");
				members.Insert(0, new ItemLog { Id = pid, Name = parent.Name, Link = ExtractDeepLink(pid) });
				child = parent;
				parent = parent.ParentTask;
			}
			// The server walk starts from the topmost item the board knows, which is the first
			// element after the loop.
			QueryForHierarchy(int.Parse(members.First().Id), members);
			args.Result = members;
			args.IsProcessed = true;
		}

		/// <summary>
		/// Recursively prepends each parent found by QueryWILink; recursion ends when no parent
		/// link exists, because the default WorkItemLinkInfo returned then has SourceId 0.
		/// </summary>
		private void QueryForHierarchy(int chilId, List<ItemLog> members)
		{
			WorkItemLinkInfo winfo = QueryWILink(chilId);
			if (winfo.SourceId != 0)
			{
				WorkItem pitem = project.WorkItemStore.GetWorkItem(winfo.SourceId);
				string pid = pitem.Id.ToString();
				members.Insert(0, new ItemLog { Id = pid, Name = pitem.Title, Link = ExtractDeepLink(pid) });
				QueryForHierarchy(winfo.SourceId, members);
			}
		}

		/// <summary>
		/// In a Hierarchy-Forward link the parent is the source and the child the target, so
		/// querying links whose target is the child yields its parent as SourceId.
		/// </summary>
		private WorkItemLinkInfo QueryWILink(int childId)
		{
			// The project name is quote-escaped; childId is an int and is inserted as is.
			string wiql = string.Format(@"SELECT * FROM WorkItemLinks WHERE ([Source].[System.TeamProject] = '{0}') AND ([Target].[System.Id] = {1}) AND ([System.Links.LinkType] = 'System.LinkTypes.Hierarchy-Forward')", EscapeWiqlValue(project.ProjectName), childId);
			Query q = new Query(project.WorkItemStore, wiql);
			var linkInfo = q.RunLinkQuery();
			// Link queries also return root rows whose SourceId is 0; those are skipped so only a
			// real parent link is returned.
			return linkInfo.Where(l => l.SourceId != 0).FirstOrDefault();
		}

		/// <summary>
		/// Builds a browser link for a work item id in one of two forms, chosen by whether
		/// integrationUrl contains ".visualstudio.com" in any letter case.
		/// </summary>
		protected string ExtractDeepLink(string souceId)
		{
			string link = string.Empty;
			if (integrationUrl.ToLower().Contains(".visualstudio.com"))
			{
				// Hosted form: the project URI followed by the work item edit fragment and the id.
				link = string.Format("{0}{1}{2}", project.ProjectUri.AbsoluteUri, "/_workitems#_a=edit&id=", souceId);
			}
			else
			{
				// Server form: the scheme, the collection authority,
				// Settings.Default.WorkItemServiceUrlPart, the id and a pguid parameter holding
				// the last segment of the project URI. The scheme is https whenever the lowercased
				// collection URI contains "https" anywhere, otherwise http. The format
				// placeholders are numbered out of order, with {4} holding the scheme.
				link = string.Format("{4}://{0}{1}{2}{3}", project.CollectionUri.Authority, Settings.Default.WorkItemServiceUrlPart, souceId, "&pguid=" + project.Project.Uri.Segments.Last(), project.CollectionUri.AbsoluteUri.ToLower().Contains("https") ? "https" : "http");
			}
			return link;
		}

		public override string AssignTask(Task task, WorkspaceMember member, Velrevio.Model.Events.TaskAssigningEventArgs args)
		{
			// The command stack is cleared before the server item is touched.
			eventAggregator.GetEvent<CommandStackClearEvent>().Publish(null);
			ConfigItem config = configuration.FindConfiguration(SyncHelpers.GetSyncParameter(task.SyncId, "ConfigKey"));
			WorkItem wi = project.GetWorkItem(SyncHelpers.GetSyncParameter<int>(task.SyncId, "SourceId"));
			wi.Open();

			// The board member's user name is looked up as an account name in project.IMS.
			TeamFoundationIdentity mem = project.IMS.ReadIdentity(IdentitySearchFactor.AccountName, member.User.Name, MembershipQuery.None,
				ReadIdentityOptions.TrueSid);
			// An unknown account falls back to the identity that authenticated the collection, so
			// the item is then assigned to the signed-in account.
			if (mem == null) mem = project.ProjectCollection.AuthorizedIdentity;

			// The configured assigned-to field receives the display name, not the account name.
			wi.Fields[config.AssignedTo].Value = mem.DisplayName;

			// Saves only a valid item and returns null; an invalid item is left unsaved and a
			// message is returned.
			if (wi.IsValid())
			{
				wi.Save();
				return null;
			}

			// Validate returns the invalid fields, and one line is appended to the message for
			// each of them.
			var errors = wi.Validate();
			string message = ResourceManager.Current.GetString("TfsIntegration.WorkitemCannotBeSaved") + "\n";
			foreach (Field field in errors)
				message += string.Format(ResourceManager.Current.GetString("TfsIntegration.FieldCannotHaveValue") + "\n", config.AssignedTo, mem.DisplayName);
			return message;
		}

		public override string UnassignTask(Task task, Velrevio.Model.Events.TaskUnassigningEventArgs args)
		{
			eventAggregator.GetEvent<CommandStackClearEvent>().Publish(null);
			ConfigItem config = configuration.FindConfiguration(SyncHelpers.GetSyncParameter(task.SyncId, "ConfigKey"));
			WorkItem wi = project.GetWorkItem(SyncHelpers.GetSyncParameter<int>(task.SyncId, "SourceId"));
			wi.Open();

			// Clearing the field makes IsValid false when the field is required, and the message
			// path below is taken without saving.
			wi.Fields[config.AssignedTo].Value = null;

			if (wi.IsValid())
			{
				wi.Save();
				return null;
			}

			var errors = wi.Validate();
			string message = ResourceManager.Current.GetString("TfsIntegration.WorkitemCannotBeSaved") + "\n";
			foreach (Field field in errors)
				message += ResourceManager.Current.GetString("TfsIntegration.FieldCannotHaveValue") + "\n";
			return message;
		}

		/// <summary>
		/// Writes the card's new name to the configured name field. When that field is required and
		/// the new name is empty, the server field is left unchanged, the card receives the empty
		/// name and the command args receive the old name. Without a name mapping nothing is
		/// changed, but a valid item is still saved.
		/// </summary>
		public override string RenameTask(Task task, Velrevio.Model.Events.TaskRenamingEventArgs args)
		{
			eventAggregator.GetEvent<CommandStackClearEvent>().Publish(null);
			ConfigItem config = configuration.FindConfiguration(SyncHelpers.GetSyncParameter(task.SyncId, "ConfigKey"));
			WorkItem wi = project.GetWorkItem(SyncHelpers.GetSyncParameter<int>(task.SyncId, "SourceId"));
			wi.Open();

			if (!string.IsNullOrEmpty(config.Name))
			{
				var oldValue = task.Name;
				var newValue = args.CommandArgs.Name;

				var field = wi.Fields[config.Name];

				if (field.IsRequired)
				{
					if (!string.IsNullOrEmpty(newValue))
						field.Value = newValue;
					else
					{
						task.Name = newValue;
						args.CommandArgs.Name = oldValue;
					}
				}
				else
					field.Value = newValue;
			}

			if (wi.IsValid())
			{
				wi.Save();
				return null;
			}

			var errors = wi.Validate();
			string message = ResourceManager.Current.GetString("TfsIntegration.WorkitemCannotBeSaved") + "\n";
			foreach (Field field in errors)
				message += ResourceManager.Current.GetString("TfsIntegration.FieldCannotHaveValue") + "\n";
			return message;
		}

		/// <summary>
		/// Prepares a new card from a work item and writes the card's chosen values back into the
		/// work item. The description is read from the work item and moved into args, and each
		/// other field is written only when both a mapping and a value exist.
		/// </summary>
		private void SetNewWorkItemFields(WorkItem wi, ConfigItem config, Velrevio.Model.Events.TaskAddingToBoardEventArgs args)
		{
			//Get Description from the workitem at this point so that you can translate to RTF
			string htmlDescription = GetFieldValue<string>(wi, config.Description);
			// Three cases: non-empty HTML with HTML enabled is converted to XAML; HTML disabled
			// passes the raw value on, which may be null; empty HTML with HTML enabled keeps the
			// incoming description, with null turned into an empty string.
			if (!string.IsNullOrEmpty(htmlDescription) && !board.DisableHtmlInDescription)
			{
				string xamlDescription = Velrevio.Common.RichText.XamlToHtmlParser.HtmlToXamlConverter.ConvertHtmlToXaml(htmlDescription, true);
				args.Description = xamlDescription;
			}
			else if (board.DisableHtmlInDescription)
			{
				args.Description = htmlDescription;
			}
			else
			{
				args.Description = args.Description != null ? args.Description : string.Empty;
			}

			if (!string.IsNullOrEmpty(config.AssignedTo) && args.CommandArgs.AssignedMemberId.HasValue)
			{
				// SingleOrDefault gives null when no member has the id, which skips the
				// assignment, and throws when several members share it.
				var member = context.MemoryContext.GetRepository<WorkspaceMember>()
				                    .Find(m => m.Id.Equals(args.CommandArgs.AssignedMemberId.Value)).SingleOrDefault();
				if (member != null)
				{
					TeamFoundationIdentity mem = project.IMS.ReadIdentity(IdentitySearchFactor.AccountName, member.User.Name, MembershipQuery.None,
						ReadIdentityOptions.TrueSid);
					// As in AssignTask, an unknown account falls back to the authenticated
					// identity.
					if (mem == null) mem = project.ProjectCollection.AuthorizedIdentity;

					wi.Fields[config.AssignedTo].Value = mem.DisplayName;
				}
			}
			// The dates, story points and estimation are each copied only when the config names a
			// field and the command args carry a value.
			if (!string.IsNullOrEmpty(config.StartDate) && args.CommandArgs.StartDate.HasValue)
				wi.Fields[config.StartDate].Value = args.CommandArgs.StartDate.Value;

			if (!string.IsNullOrEmpty(config.EndDate) && args.CommandArgs.EndDate.HasValue)
				wi.Fields[config.EndDate].Value = args.CommandArgs.EndDate.Value;

			if (!string.IsNullOrEmpty(config.DueDate) && args.CommandArgs.DueDate.HasValue)
				wi.Fields[config.DueDate].Value = args.CommandArgs.DueDate.Value;

			if (!string.IsNullOrEmpty(config.StoryPoints) && args.CommandArgs.StoryPoints.HasValue)
				wi.Fields[config.StoryPoints].Value = args.CommandArgs.StoryPoints.Value;

			if (!string.IsNullOrEmpty(config.Remaining) && args.CommandArgs.EstimationInHours.HasValue)
				wi.Fields[config.Remaining].Value = args.CommandArgs.EstimationInHours.Value;
		}


		/// <summary>
		/// Same steps as the overload above, for SubtaskAddingToBoardEventArgs.
		/// </summary>
		private void SetNewWorkItemFields(WorkItem wi, ConfigItem config, Velrevio.Model.Events.SubtaskAddingToBoardEventArgs args)
		{
			//Get Description from the workitem at this point so that you can translate to RTF
			string htmlDescription = GetFieldValue<string>(wi, config.Description);
			if (!string.IsNullOrEmpty(htmlDescription) && !board.DisableHtmlInDescription)
			{
				string xamlDescription = Velrevio.Common.RichText.XamlToHtmlParser.HtmlToXamlConverter.ConvertHtmlToXaml(htmlDescription, true);
				args.Description = xamlDescription;
			}
			else if (board.DisableHtmlInDescription)
			{
				args.Description = htmlDescription;
			}
			else
			{
				args.Description =  args.Description != null ? args.Description : string.Empty;
			}

			if (!string.IsNullOrEmpty(config.AssignedTo) && args.CommandArgs.AssignedMemberId.HasValue)
			{
				var member = context.MemoryContext.GetRepository<WorkspaceMember>().Find(m => m.Id.Equals(args.CommandArgs.AssignedMemberId.Value)).SingleOrDefault();
				if (member != null)
				{
					TeamFoundationIdentity mem = project.IMS.ReadIdentity(IdentitySearchFactor.AccountName, member.User.Name, MembershipQuery.None,
						ReadIdentityOptions.TrueSid);
					if (mem == null) mem = project.ProjectCollection.AuthorizedIdentity;

					wi.Fields[config.AssignedTo].Value = mem.DisplayName;
				}
			}

			if (!string.IsNullOrEmpty(config.StartDate) && args.CommandArgs.StartDate.HasValue)
				wi.Fields[config.StartDate].Value = args.CommandArgs.StartDate.Value;

			if (!string.IsNullOrEmpty(config.EndDate) && args.CommandArgs.EndDate.HasValue)
				wi.Fields[config.EndDate].Value = args.CommandArgs.EndDate.Value;

			if (!string.IsNullOrEmpty(config.DueDate) && args.CommandArgs.DueDate.HasValue)
				wi.Fields[config.DueDate].Value = args.CommandArgs.DueDate.Value;

			if (!string.IsNullOrEmpty(config.StoryPoints) && args.CommandArgs.StoryPoints.HasValue)
				wi.Fields[config.StoryPoints].Value = args.CommandArgs.StoryPoints.Value;

			if (!string.IsNullOrEmpty(config.Remaining) && args.CommandArgs.EstimationInHours.HasValue)
				wi.Fields[config.Remaining].Value = args.CommandArgs.EstimationInHours.Value;
		}

		/// <summary>
		/// Returns one command field per additional mapping, each with a new Guid and the current
		/// server value; a null server value becomes an empty string. The work item is fetched and
		/// opened before the mappings are checked for being empty.
		/// </summary>
		protected List<CommandArgsTaskField> BuildAdditionalFields(Guid taskId, string syncId, ConfigItem config)
		{
			WorkItem wi = project.GetWorkItem(SyncHelpers.GetSyncParameter<int>(syncId, "SourceId"));
			wi.Open();

			
			if (!config.AdditionalFieldMappings.Any())
				return new List<CommandArgsTaskField>();

			List<CommandArgsTaskField> fields = new List<CommandArgsTaskField>();

			// Each mapping's field is read twice from the work item: once for the null test and
			// once for the value.
			config.AdditionalFieldMappings.Do(af => fields.Add(new CommandArgsTaskField
			                                                   {
																   AllowHtml = af.Html,
																   Id = Guid.NewGuid(),
																   Name = af.VelrevioField,
																   Type = af.Type,
																	ShowOnCard = af.ShowOnCard,
																   Value = wi.Fields[af.TFSField].Value != null ? wi.Fields[af.TFSField].Value.ToString() : string.Empty
			                                                   }));

			return fields;
		}

		/// <summary>
		/// Decides which configured type a new card will get and returns an empty string on success
		/// or an error text. Detail columns take the parent from ParentSyncId or the row's master
		/// task and offer that parent's child task types. Other columns offer the stories of the
		/// row's configuration. A choice is asked for only when more than one type exists.
		/// </summary>
		public override string ShowSelectTypeDialog(Velrevio.Model.Events.ShowSelectTypeDialogEventArgs args)
		{
			string syncId = string.Empty;
			if (args.TargetColumn.IsDetail)
			{
				// A card in a detail column needs a parent, either from the target row's master
				// task or from an explicit ParentSyncId.
				if ((args.TargetSectionRow == null || args.TargetSectionRow.MasterTaskReference == null) && String.IsNullOrEmpty(args.ParentSyncId))
				{
					return ResourceManager.Current.GetString("TfsIntegration.RowDoesNotHaveMasterToCreateChild");
				}

				if (string.IsNullOrEmpty(args.ParentSyncId))
					syncId = args.TargetSectionRow.MasterTaskReference.Task.SyncId;
				else
					syncId = args.ParentSyncId;

				ConfigItem cfgStory = configuration.FindConfiguration<ConfigStory>(SyncHelpers.GetSyncParameter(syncId, "ConfigKey"));
				// The parent's key is tried as a story config first and then as a task config, so
				// tasks can also be parents of nested tasks.
				if (cfgStory == null) cfgStory = configuration.FindConfiguration<ConfigTask>(SyncHelpers.GetSyncParameter(syncId, "ConfigKey"));

				// With exactly one child type, args.ConfigKey is left as it is here.
				if (cfgStory.Tasks.Any())
				{
					if (cfgStory.Tasks.Count > 1)
					{
						SelectTaskTypeEventArgs typeArgs = new SelectTaskTypeEventArgs();
						foreach (ConfigTask t in cfgStory.Tasks)
						{
							typeArgs.ConfigTypes.Add(t);
						}

						SelectType(typeArgs, args.TypeByColor);

						// An empty ConfigKey after selection means no type was chosen; IsCanceled
						// is set and a non-empty text is returned instead of the empty success
						// value.
						if (string.IsNullOrEmpty(typeArgs.ConfigKey))
						{
							args.IsCanceled = true;
							return "If you are reading this, you are probably thinking 'F**K IS THIS SH**T'? Explanation in the comment on the left.";
						}


						args.ConfigKey = typeArgs.ConfigKey;
					} 
				}
				else
					return ResourceManager.Current.GetString("TfsIntegration.ThereIsNoItems");
			}
			else
			{
				syncId = args.TargetRow.SyncId;

				ConfigRow cfgRow = configuration.FindConfiguration<ConfigRow>(SyncHelpers.GetSyncParameter(syncId, "ConfigKey"));

				// With zero or one story type, args.ConfigKey is not set and success is returned.
				if (cfgRow.Stories.Count > 1)
				{
					SelectTaskTypeEventArgs typeArgs = new SelectTaskTypeEventArgs();
					foreach (ConfigStory t in cfgRow.Stories)
					{
						typeArgs.ConfigTypes.Add(t);
					}
					SelectType(typeArgs, args.TypeByColor);

					if (string.IsNullOrEmpty(typeArgs.ConfigKey))
					{
						args.IsCanceled = true;
						return "If you are reading this, you are probably thinking 'F**K IS THIS SH**T'? Explanation in the comment on the left.";
					}

					args.ConfigKey = typeArgs.ConfigKey;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// During an import no dialog is shown: the first type whose Color equals the requested
		/// color wins, else the first type. With colors [3, 7], color 7 picks the second type and
		/// color 5 the first. Otherwise the event is published and typeArgs.ConfigKey is read right
		/// after Publish, so the result depends on a subscriber setting it during the publish.
		/// </summary>
		private void SelectType(SelectTaskTypeEventArgs typeArgs, int color)
		{
			if (GlobalStaticVars.IS_IMPORT_IN_PROGRESS)
			{
				var config= typeArgs.ConfigTypes.FirstOrDefault(c => c.Color == color);
                
                typeArgs.ConfigKey = config !=null ? config.Key : typeArgs.ConfigTypes.First().Key;
			}
			else
			{
				eventAggregator.GetEvent<SelectTaskTypeEvent>().Publish(typeArgs);
			}
		}

		/// <summary>
		/// Destroys the work item that belongs to the removed task.
		/// </summary>
		public override string RemoveTask(Velrevio.Model.Events.RemovingTaskEventArgs args)
		{
			// The command stack is cleared before the work item is destroyed.
			eventAggregator.GetEvent<CommandStackClearEvent>().Publish(null);
			int wiId = SyncHelpers.GetSyncParameter<int>(args.SyncId, "SourceId");
			// DestroyWorkItems removes the item permanently; a non-empty report means at least one
			// failure, and each reported exception message becomes a line of the returned text.
			IEnumerable<WorkItemOperationError> destroyReport = project.WorkItemStore.DestroyWorkItems(new int[] { wiId });
			if (destroyReport != null && destroyReport.Any())
			{
				string errors = ResourceManager.Current.GetString("TfsIntegration.WorkitemCannotBeDeleted") + "\n";
				foreach (var e in destroyReport)
				{
					errors += string.Format("{0} \n", e.Exception.Message);
				}
				return errors;
			}
			else
				return null;
			
		}

		public override string CreateCategory(Velrevio.Model.Events.CreatingCategoryEventArgs args, string name, Category parentCategory)
		{
			// Categories come from the project's area tree, so creating one is refused with a
			// message.
			return ResourceManager.Current.GetString("TfsIntegration.CreatingCategoriesIsNotAllowed");
		}

		public override string DeleteCategory(Velrevio.Model.Events.DeletingCategoryEventArgs args, Category category)
		{
			// Deleting an area-based category is refused in the same way.
			return ResourceManager.Current.GetString("TfsIntegration.DeletingCategoriesIsNotAllowed");
		}

		/// <summary>
		/// Moves the work item of the task to the area path of the given category.
		/// </summary>
		public override string AssignTaskCategory(Task task, Category category)
		{
			// A card cannot be moved out of every category, so a null category returns a message.
			if (category == null)
				return ResourceManager.Current.GetString("TfsIntegration.CannotRemoveCategory");

			WorkItem c = null;

			c = project.GetWorkItem(SyncHelpers.GetSyncParameter<int>(task.SyncId, "SourceId"));
			
			// The category's AreaPath sync parameter becomes the work item's area path.
			var rootCategory = SyncHelpers.GetSyncParameter(category.SyncId, "AreaPath");
			
			c.Open();
			c.AreaPath = rootCategory;

			// On success the item is saved, closed and an empty string is returned.
			if (c.IsValid())
			{
				c.Save();
				c.Close();
				return string.Empty;
			}

			// The validation errors are read for the message, and the unsaved change is then reverted.
			var errors = c.Validate();
			string message = ResourceManager.Current.GetString("TfsIntegration.CouldNotAssignToParent") + "\n";
			foreach (Field field in errors)
			{
				message += string.Format(ResourceManager.Current.GetString("TfsIntegration.ValueIsNotAllowed"), field.Name, field.Value) + "\n";
			}

			// Reset discards the rejected area path so the open item does not keep the change.
			c.Reset();
			c.Close();
			return message;
		}

		/// <summary>
		/// Refreshes the work item store's metadata cache first and then syncs it, in that order.
		/// </summary>
		private void RefreshAndSyncWorkItemStoreCache()
		{
			project.WorkItemStore.RefreshCache();
			project.WorkItemStore.SyncToCache();
		}

		/// <summary>
		/// Accepts the task source id and adjust the task so the log time event gets recorded
		/// </summary>
		/// <param name="task">The task to adjust</param>
		/// <param name="durationInSeconds">The amount of time to change in seconds</param>
		public override string AdjustLoggedTime(Task task, float durationInSeconds)
		{
			// Adds the logged time to the completed-work field, converting seconds to hours and
			// never going below zero. With no completed-work mapping, nothing is saved and null is
			// returned.
			ConfigItem config = configuration.FindConfiguration(SyncHelpers.GetSyncParameter(task.SyncId, "ConfigKey"));
			WorkItem wi = project.GetWorkItem(SyncHelpers.GetSyncParameter<int>(task.SyncId, "SourceId"));
			wi.Open();
			if (!string.IsNullOrEmpty(config.Completed))
			{
				// An empty field reads as 0 through GetFieldValue.
				double completed = GetFieldValue<double>(wi, config.Completed);
				// Worked numbers: 2.0 hours plus 1800 seconds gives 2.5; 2.0 hours minus 9000
				// seconds gives -0.5, which is then clamped to 0.
				completed += (durationInSeconds / 3600.0f);
				if (completed < 0) completed = 0;
				wi.Fields[config.Completed].Value = completed;
			}
			else return null;

			if (wi.IsValid())
			{
				wi.Save();
				return null;
			}

			var errors = wi.Validate();
			String message = ResourceManager.Current.GetString("TfsIntegration.WorkitemCannotBeSaved") + "\n";
			// Only the names of the invalid fields are listed in this message.
			foreach (Field field in errors) message += field.Name + "\n";
			return message;
		}

		public override string UpdateRow(string name, DateTime? startDate, DateTime? endDate, BoardRow row)
		{
			eventAggregator.GetEvent<CommandStackClearEvent>().Publish(null);
			// Only Item rows map to a work item; Structure rows return null without writing
			// anything.
			ConfigRow cfgRow = configuration.FindConfiguration<ConfigRow>(SyncHelpers.GetSyncParameter(row.SyncId, "ConfigKey"));
			if (cfgRow.Type == RowType.Item)
			{
				WorkItem wi = project.GetWorkItem(SyncHelpers.GetSyncParameter<int>(row.SyncId, "SourceId"));
				wi.Open();

				// Renaming and date changes are each written only when the row config maps the
				// field and the global configuration allows that kind of change; null dates are
				// written as null.
				if (!string.IsNullOrEmpty(cfgRow.Name) && configuration.CanRenameRows)
					wi.Fields[cfgRow.Name].Value = name;

				if (!string.IsNullOrEmpty(cfgRow.StartDate) && configuration.CanUpdateRowDates)
					wi.Fields[cfgRow.StartDate].Value = startDate;

				if (!string.IsNullOrEmpty(cfgRow.EndDate) && configuration.CanUpdateRowDates)
					wi.Fields[cfgRow.EndDate].Value = endDate;

				if (wi.IsValid())
				{
					wi.Save();
					return null;
				}
				else
				{
					var errors = wi.Validate();
					String message = ResourceManager.Current.GetString("TfsIntegration.WorkitemCannotBeSaved") + "\n";
					foreach (Field field in errors)
						message += string.Format(ResourceManager.Current.GetString("TfsIntegration.ValueIsNotAllowed"), field.Name, field.Value) + "\n";
					return message;
				}
			}
			return null;
		}

		/// <summary>
		/// Writes every mapped card value to the work item. Name, story points, estimate, due,
		/// start and end dates share one rule: when the server field is required and the new value
		/// is empty, the server field stays unchanged, the card receives the empty value and the
		/// command args receive the old one.
		/// </summary>
		public override string UpdateTask(Task task, Velrevio.Model.Events.TaskUpdatingEventArgs args)
		{
			eventAggregator.GetEvent<CommandStackClearEvent>().Publish(null);
			ConfigItem config = configuration.FindConfiguration(SyncHelpers.GetSyncParameter(task.SyncId, "ConfigKey"));

			WorkItem wi = project.GetWorkItem(SyncHelpers.GetSyncParameter<int>(task.SyncId, "SourceId"));
			wi.Open();

			if (!string.IsNullOrEmpty(config.Name))
			{
				var oldValue = task.Name;
				var newValue = args.CommandArgs.Name;

				var field = wi.Fields[config.Name];

				if (field.IsRequired)
				{
					if (!string.IsNullOrEmpty(newValue))
						field.Value = newValue;
					else
					{
						task.Name = newValue;
						args.CommandArgs.Name = oldValue;
					}
				}
				else
					field.Value = newValue;
			}

			if (!string.IsNullOrEmpty(config.Description))
			{
				string plainTextDescription = string.Empty;
				// RTF descriptions with HTML allowed are converted from XAML to HTML; HTML allowed
				// without RTF has its flow document tags stripped; HTML disabled writes the text
				// unchanged.
				if (configuration.IsRtfDescriptionsEnabled && !board.DisableHtmlInDescription)
				{
					plainTextDescription = Velrevio.Common.RichText.XamlToHtmlParser.HtmlFromXamlConverter.ConvertXamlToHtml(args.CommandArgs.Description);
				}
				else if(!board.DisableHtmlInDescription)
				{
					plainTextDescription = Velrevio.Common.RichText.FlowDocumentTagsRemover.RemoveTags(args.CommandArgs.Description);
				}
				else
				{
					plainTextDescription = args.CommandArgs.Description;
				}
				// The description is written whenever a description field is mapped, even when the
				// text is unchanged.
				wi.Fields[config.Description].Value = plainTextDescription;
			}

			if (!string.IsNullOrEmpty(config.StoryPoints))
			{
				var oldValue = task.StoryPoints;
				var newValue = args.CommandArgs.StoryPoints;

				var field = wi.Fields[config.StoryPoints];

				if (field.IsRequired)
				{
					if (newValue.HasValue)
						field.Value = newValue;
					else
					{
						task.StoryPoints = newValue;
						args.CommandArgs.StoryPoints = oldValue;
					}
				}
				else
					field.Value = newValue;
			}

			if (!string.IsNullOrEmpty(config.Remaining))
			{
				var oldValue = task.Estimation;
				var newValue = args.CommandArgs.Estimation;

				var field = wi.Fields[config.Remaining];

				if (field.IsRequired)
				{
					if (newValue.HasValue)
						field.Value = newValue;
					else
					{
						task.Estimation = newValue;
						args.CommandArgs.Estimation = oldValue;
					}
				}
				else
					field.Value = newValue;

			}

			if (!string.IsNullOrEmpty(config.DueDate))
			{
				var oldValue = task.DueDate;
				var newValue = args.CommandArgs.DueDate;

				var field = wi.Fields[config.DueDate];

				if (field.IsRequired)
				{
					if (newValue.HasValue)
						field.Value = newValue;
					else
					{
						task.DueDate = newValue;
						args.CommandArgs.DueDate = oldValue;
					}
				}
				else
					field.Value = newValue;
			}

			if (!string.IsNullOrEmpty(config.StartDate))
			{
				var oldValue = task.StartDate;
				var newValue = args.CommandArgs.StartDate;

				var field = wi.Fields[config.StartDate];

				if (field.IsRequired)
				{
					if (newValue.HasValue)
						field.Value = newValue;
					else
					{
						task.StartDate = newValue;
						args.CommandArgs.StartDate = oldValue;
					}
				}
				else
					field.Value = newValue;
			}

			if (!string.IsNullOrEmpty(config.EndDate))
			{
				var oldValue = task.EndDate;
				var newValue = args.CommandArgs.EndDate;

				var field = wi.Fields[config.EndDate];

				if (field.IsRequired)
				{
					if (newValue.HasValue)
						field.Value = newValue;
					else
					{
						task.EndDate = newValue;
						args.CommandArgs.EndDate = oldValue;
					}
				}
				else
					field.Value = newValue;
			}

			if (wi.IsValid())
			{
				wi.Save();
				return null;
			}

			var errors = wi.Validate();
			var message = ResourceManager.Current.GetString("TfsIntegration.WorkitemCannotBeSaved") + "\n";
			// One line is added for each invalid field, naming the field.
			if(errors.Count > 0)
			{
				foreach (Field field in errors)
					message += string.Format(ResourceManager.Current.GetString("TfsIntegration.FieldCannotBeSet"), field.Name) + "\n";
			}

			return message;
		}

		public override string UpdateAdditionalFields(Task task, Velrevio.Model.Events.AdditionalFieldsUpdatingEventArgs args)
		{
			// Writes the card's additional fields to their mapped work item fields and saves the
			// item when it validates.
			ConfigItem config = configuration.FindConfiguration(SyncHelpers.GetSyncParameter(task.SyncId, "ConfigKey"));

			WorkItem wi = project.GetWorkItem(SyncHelpers.GetSyncParameter<int>(task.SyncId, "SourceId"));
			wi.Open();

			args.CommandArgs.Fields.Do(f =>
			{
				// Card fields without a matching mapping are skipped; returning from the lambda
				// moves on to the next field.
				var afm = config.AdditionalFieldMappings.Where(afm2 => afm2.VelrevioField.Equals(f.Name)).FirstOrDefault();
				if (afm == null) return;

				string value = string.Empty;
				// For HTML mappings, a value containing "flowdocument" in any case is treated as
				// XAML and converted to HTML; any other value is written as is.
				if (afm.Html)
				{
					if (f.Value.ToLower().Contains("flowdocument"))
						value = Velrevio.Common.RichText.XamlToHtmlParser.HtmlFromXamlConverter.ConvertXamlToHtml(f.Value);
					else
						value = f.Value;
				}
				else
				{
					value = f.Value;
				}

				// Each write is announced on TraceEvent with the target field and the value.
				eventAggregator.GetEvent<TraceEvent>().Publish(string.Format("Updating field: {0} to {1}", afm.TFSField, value));
				wi.Fields[afm.TFSField].Value = value;
			});

			if (wi.IsValid())
			{
				wi.Save();
				return null;
			}

			var errors = wi.Validate();
			var message = ResourceManager.Current.GetString("TfsIntegration.WorkitemCannotBeSaved") + "\n";
			if (errors.Count > 0)
			{
				foreach (Field field in errors)
					message += string.Format(ResourceManager.Current.GetString("TfsIntegration.FieldCannotBeSet"), field.Name, field) + "\n";
			}

			return message;
		}

		/// <summary>
		/// Moves the first link that goes from this card's work item to currentParentId so that it
		/// points at targetId, keeping the same link type end. The loop runs backwards so that
		/// removing a link does not shift indexes not yet visited, and it stops after the first
		/// match. Both ids are parsed with int.Parse, which throws on non-numeric text.
		/// </summary>
		private void UpdateWILI(string syncId, WorkItem wi, string currentParentId, string targetId)
		{
			for (int i = wi.WorkItemLinks.Count - 1; i >= 0; i--)
			{
				WorkItemLink wil = wi.WorkItemLinks[i];
				if (wil.SourceId == SyncHelpers.GetSyncParameter<int>(syncId, "SourceId") && wil.TargetId == int.Parse(currentParentId))
				{
					wi.WorkItemLinks.Remove(wil);
					WorkItemLink newWil = new WorkItemLink(wil.LinkTypeEnd, wil.SourceId, int.Parse(targetId));
					wi.Links.Add(newWil);
					return;
				}
			}
		}

		/// <summary>
		/// Returns an empty list unless TakeAllUsers is set; otherwise every loaded identity is
		/// converted once, keeping the first occurrence in order.
		/// </summary>
		public override List<SyncUser> GetSyncUsers()
		{
			List<SyncUser> users = new List<SyncUser>();

			List<TeamFoundationIdentity> tfsUsers = new List<TeamFoundationIdentity>();
			if (!configuration.TakeAllUsers) return users;

			// Reading TFSUsers may load the users and throw when the group cannot be resolved.
			foreach (var tfsUser in TFSUsers)
			{
				// Duplicates are found through the identity's Equals, using List.Contains.
				if (tfsUsers.Contains(tfsUser))
				{
					continue;
				}
				tfsUsers.Add(tfsUser);
			}

			foreach (TeamFoundationIdentity tfsUser in tfsUsers)
			{
				users.Add(GetSyncUserFromIdentity(tfsUser));
			}
			return users;
		}

		/// <summary>
		/// Resolves the valid-user group and caches its non-container members in _TFSUsers. The
		/// first lookup uses the plain group name. When that name is ambiguous, it is qualified
		/// with the identity domain scope, and if that still fails the group is found on
		/// project.GSS by distinguished name and looked up again by the account name found there.
		/// </summary>
		private void LoadTFSUsers()
		{
			// An empty ValidUserGroup setting falls back to "Project Collection Valid Users".
			string groupName = string.IsNullOrEmpty(configuration.ValidUserGroup)
			                   	? "Project Collection Valid Users"
			                   	: configuration.ValidUserGroup;
			TeamFoundationIdentity tfsUserGroup = null;

			try
			{
				tfsUserGroup = project.IMS.ReadIdentity(IdentitySearchFactor.AccountName, groupName, MembershipQuery.Expanded,
				                                        ReadIdentityOptions.None);
			}
			catch (MultipleIdentitiesFoundException)
			{
				if (project.ProjectCollection == null || project.ProjectCollection.Name == null)
					throw new InvalidOperationException("ProjectCollection or Collection name is null");

				string domain = project.IMS.IdentityDomainScope;
				string origGroupName = groupName;
				// The domain scope and group name are joined with a backslash, so scope "X" and
				// group "G" become "X\G".
				groupName = String.Format(@"{0}\{1}", domain, groupName);

				tfsUserGroup = project.IMS.ReadIdentity(IdentitySearchFactor.AccountName, groupName, MembershipQuery.Expanded,
				                                        ReadIdentityOptions.None);

				if (tfsUserGroup == null)
				{
					string accName = string.Empty;
					try
					{
						Identity groupIdByName = project.GSS.ReadIdentity(SearchFactor.DistinguishedName, origGroupName,
						                                                  QueryMembership.Expanded);
						if (groupIdByName == null)
							throw new InvalidOperationException("No group SID found by name on GSS: " + origGroupName);

						accName = groupIdByName.AccountName;
						tfsUserGroup = project.IMS.ReadIdentity(IdentitySearchFactor.AccountName, groupIdByName.AccountName,
						                                        MembershipQuery.Expanded, ReadIdentityOptions.None);
					}
					catch (Exception ex2)
					{
						// Any failure in the GSS step, including the InvalidOperationException
						// thrown just above for a missing group, is wrapped here in a new
						// InvalidOperationException.
						throw new InvalidOperationException("Error in GSS query for: " + origGroupName + "acc: " + accName + " Exception: "
						                                    + ex2.Message);
					}

					if (tfsUserGroup == null)
						throw new InvalidOperationException("No group SID found by name on IMS by name from GSS: " + groupName);
				}
			}

			if (tfsUserGroup == null)
				throw new InvalidOperationException("No group SID found by name on IMS: " + groupName);

			// The members come from the group identity read with MembershipQuery.Expanded and are
			// then read as identities without membership.
			_TFSUsers = project.IMS.ReadIdentities(tfsUserGroup.Members, MembershipQuery.None, ReadIdentityOptions.None);


			if (_TFSUsers == null)
				throw new InvalidOperationException("User group: " + groupName + " has no results");

			// Container identities are groups, so only individual users remain.
			_TFSUsers = _TFSUsers.Where(u=>!u.IsContainer).ToArray();
		}

		public override SyncUser GetSyncUserByNTName(string ntName)
		{
			// The name must match a loaded user, because GetSyncUserFromIdentity reads the
			// identity without a null check.
			TeamFoundationIdentity tfsIdentity = GetIdentityByNTName(ntName);
			var user = GetSyncUserFromIdentity(tfsIdentity);
			return user;
		}

		private SyncUser GetSyncUserByDisplayName(string displayName)
		{
			// As above, the display name must match a loaded user.
			TeamFoundationIdentity tfsIdentity = GetTfsIdentityByDisplayName(displayName);
			var user = GetSyncUserFromIdentity(tfsIdentity);
			return user;
		}

		/// <summary>
		/// Converts a display name to the identity's UniqueName, returning an empty string for null
		/// or empty input and for names that match no loaded user.
		/// </summary>
		private string GetNTName(string displayName)
		{
			if (!string.IsNullOrEmpty(displayName))
			{
				TeamFoundationIdentity identity = GetTfsIdentityByDisplayName(displayName);
				if (identity == null) return string.Empty;
				string uniqueName = identity.UniqueName;
				return uniqueName;
			}
			return string.Empty;
		}

		/// <summary>
		/// Builds a SyncUser from an identity: the first word of the display name becomes the first
		/// name and the second word the last name, and any further words are dropped. "Alpha Beta
		/// Gamma" gives Alpha and Beta. Split always returns at least one element, so FirstName is
		/// always set. Email is set only when UniqueName contains "@".
		/// </summary>
		private SyncUser GetSyncUserFromIdentity(TeamFoundationIdentity identity)
		{
			var user = new SyncUser
			           {
			           	Name = identity.UniqueName
			           };

			var foo = identity.DisplayName.Split(' ');
			user.FirstName = foo.Length > 0 ? foo[0] : string.Empty;
			user.LastName = foo.Length > 1 ? foo[1] : string.Empty;

			if (identity.UniqueName.Contains("@"))
			{
				user.Email = identity.UniqueName;
			}
			

			return user;
		}

		protected TeamFoundationIdentity GetTfsIdentityByDisplayName(string displayName)
		{
			if (TFSUsers == null)
				throw new InvalidOperationException("TFS user list cannot be null");
			// If you feel that the displayname should not be made lowercase, change according to your project requirements
			

			if (displayName == null)
				throw new InvalidOperationException("DisplayName cannot be null");

			// Matching ignores case by lowercasing both sides, skips null entries and returns the
			// first match or null.
			var ids = TFSUsers.Where(i => i != null && i.DisplayName != null && i.DisplayName.ToLower().Equals(displayName.ToLower()));
			var identity = ids.FirstOrDefault();

			return identity;
		}

		protected TeamFoundationIdentity GetIdentityByNTName(string ntName)
		{
			// Account names are matched case-insensitively; the first match or null is returned.
			return TFSUsers.Where(i => i.UniqueName.ToLower().Equals(ntName.ToLower())).FirstOrDefault();
		}

		/// <summary>
		/// Validates only Item rows against the work item type. A missing type gives one error and
		/// stops; otherwise each mapped field is checked and then the preset values and filters.
		/// </summary>
		protected override List<string> ValidateRow(ConfigRow configRow)
		{
			List<string> errors = new List<string>();
			if (configRow.Type == RowType.Item)
			{
				WorkItemType type = GetWorkItemType(configRow.ItemType);
				if (type == null)
				{
					errors.Add(string.Format(ResourceManager.Current.GetString("TfsIntegration.WorkItemDoesNotExistInTfs"), configRow.ItemType));
					return errors;
				}

				if (!string.IsNullOrEmpty(configRow.Id))
					CheckWorkItemField(type, configRow.Id, errors);
				if (!string.IsNullOrEmpty(configRow.Name))
					CheckWorkItemField(type, configRow.Name, errors);

				if (!string.IsNullOrEmpty(configRow.StartDate))
					CheckWorkItemField(type, configRow.StartDate, errors);
				if (!string.IsNullOrEmpty(configRow.EndDate))
					CheckWorkItemField(type, configRow.EndDate, errors);
				if (!string.IsNullOrEmpty(configRow.ChildAssociationProperty))
					CheckWorkItemField(type, configRow.ChildAssociationProperty, errors);

				CheckPresetValues(type, configRow, errors);
			}

			return errors;
		}

		/// <summary>
		/// Adds a format check of ParentFilter.ParentIDs to the common item checks.
		/// </summary>
		protected override List<string> ValidateStory(ConfigStory cfgStory)
		{
			List<string> errors = ValidateItem(cfgStory);


			//Validate the ParentFilter section
			if (cfgStory.ParentFilter != null && !string.IsNullOrEmpty(cfgStory.ParentFilter.ParentIDs))
			{
				// Digits separated by single semicolons: "12;34" matches, while "12;", "12,34" and
				// text with spaces do not.
				var regexItem = new Regex("^[0-9]+(([;][0-9]+)*)$");

				if (!regexItem.IsMatch(cfgStory.ParentFilter.ParentIDs))
					errors.Add(string.Format(ResourceManager.Current.GetString("TfsIntegration.FieldDoesNotAllowValue"), "ParentIDs", cfgStory.ParentFilter.ParentIDs, "[System.Id]"));
			}

			return errors;
		}

		/// <summary>
		/// Tasks need only the common item checks.
		/// </summary>
		protected override List<string> ValidateTask(ConfigTask cfgTask)
		{
			return ValidateItem(cfgTask);
		}

		/// <summary>
		/// Checks that the work item type exists and that each mapped field exists on it, gathering
		/// every problem instead of stopping at the first; only a missing type ends the checks
		/// early.
		/// </summary>
		private List<string> ValidateItem(ConfigItem config)
		{
			var errors = new List<string>();
			WorkItemType type = GetWorkItemType(config.ItemType);
			if (type == null)
			{
				errors.Add(string.Format(ResourceManager.Current.GetString("TfsIntegration.WorkItemDoesNotExistInTfs"), config.ItemType));
				return errors;
			}

			if (!string.IsNullOrEmpty(config.Id))
				CheckWorkItemField(type, config.Id, errors);
			if (!string.IsNullOrEmpty(config.Name))
				CheckWorkItemField(type, config.Name, errors);
			if (!string.IsNullOrEmpty(config.State))
				CheckWorkItemField(type, config.State, errors);
			if (!string.IsNullOrEmpty(config.DueDate))
				CheckWorkItemField(type, config.DueDate, errors);
			if (!string.IsNullOrEmpty(config.StartDate))
				CheckWorkItemField(type, config.StartDate, errors);
			if (!string.IsNullOrEmpty(config.EndDate))
				CheckWorkItemField(type, config.EndDate, errors);
			if (!string.IsNullOrEmpty(config.AssignedTo))
				CheckWorkItemField(type, config.AssignedTo, errors);
			if (!string.IsNullOrEmpty(config.StoryPoints))
				CheckWorkItemField(type, config.StoryPoints, errors);
			if (!string.IsNullOrEmpty(config.Remaining))
				CheckWorkItemField(type, config.Remaining, errors);
			if (!string.IsNullOrEmpty(config.Completed))
				CheckWorkItemField(type, config.Completed, errors);
			if (!string.IsNullOrEmpty(config.Description))
				CheckWorkItemField(type, config.Description, errors);
			if (!string.IsNullOrEmpty(config.ChildAssociationProperty))
				CheckWorkItemField(type, config.ChildAssociationProperty, errors);
			if (!string.IsNullOrEmpty(config.ParentAssociationProperty))
				CheckWorkItemField(type, config.ParentAssociationProperty, errors);

			//Validation for Additional Fields
			if (config.AdditionalFieldMappings != null && config.AdditionalFieldMappings.Any())
			{
				// Every additional field mapping must name a Type.
				foreach(AdditionalFieldMapping f in config.AdditionalFieldMappings)
				{
					if(string.IsNullOrEmpty(f.Type))
					{
						errors.Add(string.Format(ResourceManager.Current.GetString("TfsIntegration.AdditionalFieldMustHaveAType"), f.VelrevioField));
					}
				}
			}

			if (config.ParentAssociationType == ParentAssociationType.AssociationLink && !string.IsNullOrEmpty(config.LinkType))
			{
				try
				{
					// Any exception from looking up the link type by name is reported as an
					// unknown link type.
					WorkItemLinkType wilt = project.WorkItemStore.WorkItemLinkTypes[config.LinkType];
				}
				catch (Exception)
				{
					errors.Add(string.Format(ResourceManager.Current.GetString("TfsIntegration.WorkItemLinkTypeNotFound"), config.LinkType));
				}
			}

			
			CheckPresetValues(type, config, errors);
			return errors;
		}

		/// <summary>
		/// Preset values and filters must name fields of the type. When a field has a list of
		/// allowed values, the value must be in it unless AllowCustomValues is set. Filter values
		/// containing '%' skip the allowed-value check because they are substring patterns. The
		/// text appended after each message marks whether a preset or a filter failed.
		/// </summary>
		private void CheckPresetValues(WorkItemType type, ConfigItem config, List<string> errors)
		{
			//Validate the preset values
			if (config.PresetValues != null)
			{
				foreach (PresetValue pValue in config.PresetValues)
				{
					FieldDefinition tFieldDefinition = CheckWorkItemField(type, pValue.FieldName, errors);

					if (tFieldDefinition != null)
					{
						if (tFieldDefinition.AllowedValues.Count > 0)
						{ 
							if (!tFieldDefinition.AllowedValues.Contains(pValue.Value) && !pValue.AllowCustomValues)
							    errors.Add(string.Format(ResourceManager.Current.GetString("TfsIntegration.FieldDoesNotAllowValue"), pValue.FieldName, pValue.Value, type.Name) + " Velrevio.PresetType");
						}
					}
				}
			}

			//Validate the filters
			if (config.Filters != null)
			{
				foreach (Filter tFilter in config.Filters)
				{
					FieldDefinition tFieldDefinition = CheckWorkItemField(type, tFilter.Field, errors);

					if (tFieldDefinition != null)
					{
						if(!tFilter.Value.Contains('%'))
						{
							if (tFieldDefinition.AllowedValues.Count > 0)
							{ 
								if (!tFieldDefinition.AllowedValues.Contains(tFilter.Value) && !tFilter.AllowCustomValues)
									errors.Add(string.Format(ResourceManager.Current.GetString("TfsIntegration.FieldDoesNotAllowValue"), tFilter.Field, tFilter.Value, type.Name) + " Velrevio.FilterType");
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Names are trimmed and then compared exactly and case-sensitively; null is returned when
		/// no type matches.
		/// </summary>
		private WorkItemType GetWorkItemType(string type)
		{
			foreach (WorkItemType t in project.Project.WorkItemTypes)
			{
				if (Trim(t.Name) == Trim(type))
				{ return t; }
			}

			return null;
		}

		/// <summary>
		/// Returns the matching field definition, or adds an error and returns null; names are
		/// trimmed and compared case-sensitively.
		/// </summary>
		private FieldDefinition CheckWorkItemField(WorkItemType type, string field, List<string> errors)
		{
			foreach (FieldDefinition fd in type.FieldDefinitions)
			{
				if (Trim(fd.Name) == Trim(field))
				{
					return fd;
				}
			}
			errors.Add(string.Format(ResourceManager.Current.GetString("TfsIntegration.FieldDoesNotExistInWorkItem"), field, type.Name));
			return null;
		}

		/// <summary>
		/// Populates the categories to sync to Velrevio.
		/// </summary>
		public override List<SyncCategory> GetSyncCategories()
		{
			// Returns a single root category for the project, with the whole area tree nested
			// beneath it; the root's AreaPath is the project name.
			LogSynchronisationMessage("\tStarting categories synchronization");
			List<SyncCategory> items = new List<SyncCategory>();
			SyncCategory parent = new SyncCategory()
			                      	{
			                      		SourceId = project.Project.Id.ToString(),
										Name = project.ProjectName,
										AreaPath = project.ProjectName
			                      	};
			NodeCollection nodes = project.Project.AreaRootNodes;
			foreach (Node n in nodes)
			{
				parent.ChildCategories.AddRange(GetChildCategories(n, parent.SourceId));
			}

			items.Add(parent);

			LogSynchronisationMessage("\tFinished categories synchronization");
			return items;
		}

		/// <summary>
		/// Returns a one-element list holding this node's category, whose ChildCategories hold the
		/// subtree, built recursively. Each child's ParentAssociationValue is its parent's node id,
		/// and area paths are marked as not editable.
		/// </summary>
		private List<SyncCategory> GetChildCategories(Node node, string parentId)
		{
			List<SyncCategory> categories = new List<SyncCategory>();
			SyncCategory category = new SyncCategory()
									{
										SourceId = node.Id.ToString(),
										AreaPath = node.Path,
										Name = node.Name,
										IsAreaEditable = false,
										ParentAssociationValue = parentId
									};

			LogSynchronisationMessage(string.Format("\t\tSyncCategory '{0}' added", category.Name));
			categories.Add(category);
			if (node.HasChildNodes)
			{
				foreach (Node child in node.ChildNodes)
				{
					category.ChildCategories.AddRange(GetChildCategories(child, category.SourceId));
				}
			}
			return categories;
		}

		/// <summary>
		/// Finds and returns a list of sync rows based on the currently configured type filter
		/// </summary>
		public override List<SyncRow> GetSyncRows()
		{
			// Concatenates the rows of every configured row type in configuration order.
			LogSynchronisationMessage("\tStarting row synchronization");
			var store = project.WorkItemStore;
			List<SyncRow> items = new List<SyncRow>();
			foreach (ConfigRow configRow in configuration.Rows)
			{
				items.AddRange(ListSyncRows(configRow));
			}
			LogSynchronisationMessage("\tFinished row synchronization");
			return items;
		}

		/// <summary>
		/// Lists the sync rows for the given row configuration.
		/// </summary>
		/// <param name="configRow">The row configuration.</param>
		private List<SyncRow> ListSyncRows(ConfigRow configRow)
		{
			// Item rows come from a work item query; Structure rows come from the project and its
			// iteration tree.
			WorkItemStore store = project.WorkItemStore;
			List<SyncRow> result = new List<SyncRow>();

			if (configRow.Type == RowType.Item)
			{
				WorkItemCollection items = null;

				string parentFilterQuery = GetParentFilterQuery(configRow);
				string wiql = this.BuildWorkItemWiql(configRow, string.Empty, string.Empty, parentFilterQuery);
				// latestWiql records the query so the last query used can be read later.
				latestWiql = wiql;
				LogSynchronisationMessage(string.Format("\t\tRow sync wiql: {0}", wiql));

				// Story types equal to the row type and attached by association link are the row
				// type's own children; when any exist, items linked as children of other items in
				// the same result are not shown as rows.
				var duplicateChildren = configRow.Stories.Where(o => o.ItemType == configRow.ItemType && o.ParentAssociationType == ParentAssociationType.AssociationLink);
				items = store.Query(wiql);

				if (items != null)
				{
					LogSynchronisationMessage(string.Format("\t\tNumber of '{1}' retrieved: {0}", items.Count, configRow.ItemType));

					List<int> itemIdList = new List<int>();

					// The id list is built only when such child types exist, because
					// FilterWorkItem is the only reader.
					if (duplicateChildren.Count() > 0)
					{
						foreach (WorkItem item in items)
						{
							itemIdList.Add(item.Id);
						}
					}

					foreach (WorkItem item in items)
					{
						if (duplicateChildren.Count() > 0)
						{
							if (FilterWorkItem(item, itemIdList, duplicateChildren))
								continue;
						}

						// Filters are applied again in memory; items failing them give no row.
						if (!ApplyFilters(item, configRow)) continue;

						SyncRow row = new SyncRow
										  {
											  SourceId = GetFieldValue<string>(item, configRow.Id),
											  Name = GetFieldValue<string>(item, configRow.Name),
											  ConfigKey = configRow.Key
										  };
						if (!string.IsNullOrEmpty(configRow.StartDate))
							row.StartDate = GetFieldValue<DateTime>(item, configRow.StartDate);
						if (!string.IsNullOrEmpty(configRow.EndDate))
							row.EndDate = GetFieldValue<DateTime>(item, configRow.EndDate);

						// Without a child association mapping, the row's own id is what children
						// refer to.
						if (!string.IsNullOrEmpty(configRow.ChildAssociationProperty))
							row.ChildAssociationValue = GetFieldValue<string>(item, configRow.ChildAssociationProperty);
						else 
							row.ChildAssociationValue = row.SourceId;

						result.Add(row);
						LogSynchronisationMessage(string.Format("\t\t\tSyncRow '{0}' added to list", row.Name));
					}
				}
			}
			else if (configRow.Type == RowType.Structure)
			{
				// The local variable shadows the project field, hence this.project below; the
				// project itself is the first row and its name is what children refer to.
				SyncRow project = new SyncRow
				{
					SourceId = this.project.Project.Id.ToString(),
					Name = this.project.ProjectName,
					ChildAssociationValue = this.project.ProjectName,
					ConfigKey = configRow.Key
				};

				result.Add(project);
				LogSynchronisationMessage(string.Format("\t\t\tSyncRow '{0}' added to list", project.Name));
				NodeCollection roots = this.project.Project.IterationRootNodes;
				// Every iteration root and all its descendants are added depth-first.
				for (int i = 0; i < roots.Count; i++)
				{
					result.AddRange(GetSyncChildNodes(roots[i], configRow));
				}

				// Only the first filter is used for structure rows, and only when its field is
				// "name" in any case.
				if (configRow.Filters.Any())
				{ 
					if (configRow.Filters.First().Field.ToLower() == "name")
						FilterResultingRows(result, configRow, configRow.Filters.First().Value, configRow.Filters.First().Not);
				}
			}

			return result;
		}

		/// <summary>
		/// Removes rows from result by name. A pattern containing '%' anywhere has every '%'
		/// removed and is matched as a substring; otherwise names must be equal. With invert,
		/// matching rows are removed, otherwise non-matching ones. Pattern "%Sprint%" without
		/// invert keeps only names containing "Sprint", the project row included. The loop runs
		/// over a copy so that result can be changed while iterating.
		/// </summary>
		private void FilterResultingRows(List<SyncRow> result, ConfigRow configRow, string filterPattern, bool invert)
		{
			var wiFilterValue = filterPattern;
			List<SyncRow> copyOfRowData = result.ToList();
			Func<SyncRow, bool> filterFn = x => x.Name == wiFilterValue;
			if (wiFilterValue.Contains('%'))
			{
				wiFilterValue = wiFilterValue.Replace("%", "");
				filterFn = x => x.Name.Contains(wiFilterValue);
			}
			copyOfRowData.Do(c => {
				if (invert)
				{
					if (filterFn(c)) result.Remove(c);
				}
				else
				{
					if (!filterFn(c)) result.Remove(c);
				}
			});
		}

		/// <summary>
		/// Returns the node and its descendants in depth-first order, using the node path as both
		/// the name and the value children refer to.
		/// </summary>
		private List<SyncRow> GetSyncChildNodes(Node node, ConfigRow configRow)
		{
			List<SyncRow> rows = new List<SyncRow>();
			SyncRow row = new SyncRow
			{
				SourceId = node.Id.ToString(),
				Name = node.Path,
				ChildAssociationValue = node.Path,
				ConfigKey = configRow.Key
			};

			// Dates are read only when both date attribute names are configured; they are taken
			// from the node XML's root element or, failing that, from its first child. Any failure
			// is swallowed and the row keeps whatever dates were set before it.
			if (!string.IsNullOrEmpty(configRow.StartDate) && !string.IsNullOrEmpty(configRow.EndDate))
			{
				try
				{
					string[] uri = {node.Uri.ToString()};
					XmlElement xml = css3.GetNodesXml(uri, false);
					if (xml.Attributes.Count > 1 && (xml.Attributes[configRow.StartDate] != null || xml.Attributes[configRow.EndDate] != null))
					{
						row.StartDate = DateTime.Parse( xml.Attributes[configRow.StartDate].Value);
						row.EndDate = DateTime.Parse(xml.Attributes[configRow.EndDate].Value);
					}
					else if (xml.FirstChild != null)
					{
						row.StartDate = DateTime.Parse(xml.FirstChild.Attributes[configRow.StartDate].Value);
						row.EndDate = DateTime.Parse(xml.FirstChild.Attributes[configRow.EndDate].Value);
					}
				}
				catch { }
			}

			rows.Add(row);

			LogSynchronisationMessage(string.Format("\t\t\tSyncRow '{0}' added to list", row.Name));

			if (node.HasChildNodes)
			{
				for (int i = 0; i < node.ChildNodes.Count; i++)
				{
					rows.AddRange(GetSyncChildNodes(node.ChildNodes[i], configRow));
				}
			}

			return rows;
		}

		/// <summary>
		/// Works out, for one board row, which stories and tasks are current on the server and
		/// which board cards must go. The steps depend on each other: the server items are fetched
		/// first, then every board story of the row is taken as a candidate, candidates still on
		/// the server are dropped, and what remains is rebuilt or listed for deletion. Duplicate
		/// cards are handled last.
		/// </summary>
		public override RowSyncTasks GetRowSyncTasks(string scopeRowSyncId)
		{
			Stopwatch sw = Stopwatch.StartNew();
			LogSynchronisationMessage("\t\tStarting RowSyncTasks Synchronization");
			RowSyncTasks result = new RowSyncTasks();
			ConfigRow rowConfig = configuration.FindConfiguration<ConfigRow>(SyncHelpers.GetSyncParameter(scopeRowSyncId, "ConfigKey"));
			string rowChildAssociationValue = SyncHelpers.GetSyncParameter(scopeRowSyncId, "ChildAssociationValue");
			int sourceRow = SyncHelpers.GetSyncParameter<int>(scopeRowSyncId, "SourceId");

			LogTraceEvent("Step -2: ", sw);
			// The row's child association value is passed both as the association path and as the
			// single association value.
			FillSyncStories(rowConfig, rowChildAssociationValue, rowChildAssociationValue, result);

			LogTraceEvent("Step -1: ", sw);
			var outscopedStories = GetOutscopedStories(rowChildAssociationValue);
			var outscopedTasks = new Dictionary<string, SyncTask>();

			LogTraceEvent("Step 1: ", sw);
			FilterOutscopedStories(outscopedStories, outscopedTasks, result);

			LogTraceEvent("Step 2: ", sw);
			FilterOutscopedTasks(outscopedTasks, result);

			LogTraceEvent("Step 3: ", sw);
			CollectStoriesToDelete(outscopedStories, result);

			LogTraceEvent("Step 4: ", sw);
			CollectTasksToDelete(outscopedTasks, result);

			LogTraceEvent("Step 5: ", sw);
			RemoveDuplicates(result);

			LogSynchronisationMessage("\t\tFinished RowSyncTasks Synchronization");

			LogTraceEvent("Step 6: ", sw);

			return result;
		}

		private void RemoveDuplicates(RowSyncTasks result)
		{
			// Groups every workspace task by its SourceId, across the whole workspace, and keeps
			// only groups with more than one task.
			var tasks2 = board.Workspace.Tasks.GroupBy(t => t.GetSyncParameter<string>("SourceId")).Where(g => g.Count() > 1).ToList();
			// Tasks without any SyncId are always deleted; these ids are added without a duplicate
			// check.
			result.StoriesToDelete.AddRange(
				board.Workspace.Tasks.Where(t => string.IsNullOrEmpty(t.SyncId)).Select(t => t.Id));

			for (int i = 0; i < tasks2.Count(); i++)
			{
				var item = tasks2[i];
				var withParent = item.Where(t => t.ParentTaskId.HasValue).Count();

				// With exactly one parented copy, that copy is kept and every parentless copy is
				// deleted.
				if (withParent == 1)
				{
					foreach (var t in item.Where(t => !t.ParentTaskId.HasValue))
					{
						if (!result.StoriesToDelete.Contains(t.Id)) result.StoriesToDelete.Add(t.Id);
					}
				}
				else if (withParent > 1)
				{
					// With several parented copies, the first parented one is kept and every other
					// copy is deleted. For three copies of SourceId 7, two of them parented, the
					// first parented copy stays and two ids are listed.
					Task savedTask = item.First(t => t.ParentTaskId.HasValue);
					foreach (Task t in item)
					{
						if (!t.Id.Equals(savedTask.Id))
						{
							if (!result.StoriesToDelete.Contains(t.Id))
								result.StoriesToDelete.Add(t.Id);
						}
					}
				}
				else
				{
					//at this point they are all without parent
					//remove all but one
					int j = 0;
					// With no parented copy, the first copy is kept and the rest are deleted.
					foreach (Task t in item)
					{
						if (j == 0)
						{
							j++;
						}
						else
						{
							if (!result.StoriesToDelete.Contains(t.Id))
								result.StoriesToDelete.Add(t.Id);
						}
					}
				}
			}
		}

		/// <summary>
		/// Every top-level card on the board that belongs to this row starts as a candidate for
		/// removal. DistinctBy on SourceId keeps ToDictionary from throwing when two cards share a
		/// work item.
		/// </summary>
		private Dictionary<string, SyncStory> GetOutscopedStories(string rowChildAssociationValue)
		{
			var outscopedStories = board.TaskReferences.Where(o => !o.Task.ParentTaskId.HasValue &&
				SyncHelpers.GetSyncParameter(o.Task.SyncId, "ParentAssociationValue") == rowChildAssociationValue)
				.Select(o => new SyncStory { VelrevioId = o.Task.Id, ParentAssociationValue = SyncHelpers.GetSyncParameter(o.Task.SyncId, "ParentAssociationValue"), SourceId = SyncHelpers.GetSyncParameter(o.Task.SyncId, "SourceId"), ConfigKey = SyncHelpers.GetSyncParameter(o.Task.SyncId, "ConfigKey") })
				.DistinctBy(c => c.SourceId).ToDictionary(o => o.SourceId, o => o);
			return outscopedStories;
		}

		/// <summary>
		/// For each story fetched from the server, collects into outscopedTasks the workspace
		/// subtasks tied to it that are neither on the board nor archived on this board, plus all
		/// their descendants; the first task per SourceId is kept. Stories still on the server and
		/// in the iteration are removed from the candidates, and every remaining candidate is
		/// flagged as out of iteration.
		/// </summary>
		private void FilterOutscopedStories(Dictionary<string, SyncStory> outscopedStories, Dictionary<string, SyncTask> outscopedTasks, RowSyncTasks result)
		{
			var archivedTaskRefRep = context.MemoryContext.GetRepository<ArchivedTaskReference>();

			foreach (var syncStory in result.SyncStories)
			{
				var tasks = board.Workspace.Tasks
					.Where(o => o.ParentTaskId.HasValue && o.GetSyncParameter<string>("ParentAssociationValue") == syncStory.ChildAssociationValue
					&& !board.TaskReferences.Any(tr => tr.TaskId == o.Id)
					&& !archivedTaskRefRep.Find(atr=>atr.BoardId == board.Id && atr.TaskId == o.Id).Any());
				
				var allTasks = new List<Task>(tasks);
				tasks.Do(t => BoardStructureHelper.CollectChildTasks(t, allTasks));

				allTasks.Do(o => {
					var sourceId = o.GetSyncParameter<string>("SourceId");
					var outscopedTask = new SyncTask { VelrevioId = o.Id, ParentVelrevioId = o.ParentTaskId, ParentAssociationValue = o.GetSyncParameter<string>("ParentAssociationValue"), SourceId = sourceId, ConfigKey = o.GetSyncParameter<string>("ConfigKey") };
					if (!outscopedTasks.Keys.Contains(sourceId))
						outscopedTasks.Add(sourceId, outscopedTask);
				});

				if (outscopedStories.ContainsKey(syncStory.SourceId))
				{
					if (syncStory.IsOutOfIteration)
						outscopedStories[syncStory.SourceId].IsOutOfIteration = true;
					else
						outscopedStories.Remove(syncStory.SourceId);
				}
			}

			foreach (SyncStory outscopedStory in outscopedStories.Values)
			{
				if (!result.SyncStories.Any(s => s.SourceId == outscopedStory.SourceId))
					outscopedStory.IsOutOfIteration = true;
			}
		}

		/// <summary>
		/// Links each fetched task to its parent among the fetched stories and tasks, then drops
		/// still-present tasks from the candidates and flags the rest as out of iteration. Single
		/// throws unless exactly one fetched item carries the task's ParentAssociationValue as its
		/// child value.
		/// </summary>
		private void FilterOutscopedTasks(Dictionary<string, SyncTask> outscopedTasks, RowSyncTasks result)
		{
			var syncItems = result.SyncStories.Cast<SyncItem>().Union(result.SyncTasks.Cast<SyncItem>()).ToList();

			foreach (SyncTask syncTask in result.SyncTasks)
			{
				syncTask.ParentStory = syncItems.Single(o => o.ChildAssociationValue == syncTask.ParentAssociationValue);

				if (outscopedTasks.ContainsKey(syncTask.SourceId))
				{
					if (syncTask.IsOutOfIteration)
						outscopedTasks[syncTask.SourceId].IsOutOfIteration = true;
					else
						outscopedTasks.Remove(syncTask.SourceId);
				}

			}

			foreach (SyncTask outscopedTask in outscopedTasks.Values)
			{
				if (!result.SyncTasks.Any(s => s.SourceId == outscopedTask.SourceId))
					outscopedTask.IsOutOfIteration = true;
			}

		}

		/// <summary>
		/// Decides each remaining story candidate: out of iteration, missing on the server, flagged
		/// DeleteItem or in a state with no lane means deletion. Otherwise the story is rebuilt
		/// from the server and added to OutscopedStories with its board id kept. SourceId is parsed
		/// with int.Parse.
		/// </summary>
		private void CollectStoriesToDelete(Dictionary<string, SyncStory> outscopedStories, RowSyncTasks result)
		{
			if (outscopedStories.Any())
			{
				var store = project.WorkItemStore;

				foreach (SyncStory outscopedStory in outscopedStories.Values)
				{
					if (outscopedStory.IsOutOfIteration)
					{
						result.StoriesToDelete.Add(outscopedStory.VelrevioId);
						continue;
					}

					var config = configuration.FindConfiguration<ConfigStory>(outscopedStory.ConfigKey);
					var workItem = project.GetWorkItem(int.Parse(outscopedStory.SourceId));

					if (workItem == null)
					{
						result.StoriesToDelete.Add(outscopedStory.VelrevioId);
						continue;
					}

					if (workItem == null || outscopedStory.DeleteItem)
						result.StoriesToDelete.Add(outscopedStory.VelrevioId);
					else
					{
						SyncStory m = BuildSyncItem<SyncStory>(workItem, config, GetFieldValue<string>(workItem, config.ParentAssociationProperty));
						if (m != null)
						{
							m.VelrevioId = outscopedStory.VelrevioId;
							result.OutscopedStories.Add(m);
						}
						else
							result.StoriesToDelete.Add(outscopedStory.VelrevioId);
					}
				}
			}
		}

		/// <summary>
		/// Decides each remaining task candidate. Tasks out of iteration or absent from the fetched
		/// tasks are deleted. Otherwise a link query finds a link to the item, and the first row
		/// with a non-zero source and a different target either rebuilds the task into
		/// OutscopedTasks or deletes it.
		/// </summary>
		private void CollectTasksToDelete(Dictionary<string, SyncTask> outscopedTasks, RowSyncTasks result)
		{
			if (outscopedTasks.Any())
			{
				var store = project.WorkItemStore;

				foreach (SyncTask task in outscopedTasks.Values)
				{
					bool isDuplicate = false;
					ConfigTask config = null;

					// Skips a task whose parent is already listed; this holds only for parents
					// added earlier in this loop, so it follows the dictionary's enumeration
					// order.
					if (task.ParentVelrevioId.HasValue)
					{
						if (result.TasksToDelete.Contains(task.ParentVelrevioId.Value))
							continue;
					}

					try
					{ config = configuration.FindConfiguration<ConfigTask>(task.ConfigKey); }
					catch { isDuplicate = true; }
					var workItem = project.GetWorkItem(int.Parse(task.SourceId));

					if (task.IsOutOfIteration || !result.SyncTasks.Where(t => t.SourceId.Equals(task.SourceId)).Any())
						result.TasksToDelete.Add(task.VelrevioId);
					else if (workItem != null)
					{
						if (task.IsOutOfIteration)
						{
							result.TasksToDelete.Add(task.VelrevioId);
						}
						else
						{
							string query
								=
								string.Format(
									@"SELECT * FROM WorkItemLinks WHERE ([Source].[System.TeamProject] = '{0}') AND ([System.Links.LinkType] = '{3}-Forward') AND ([Target].[System.Id] = '{1}') AND ([Target].[System.WorkItemType] = '{2}') ORDER BY [System.Id] mode(MustContain)",
									EscapeWiqlValue(project.ProjectName), workItem.Id, EscapeWiqlValue(config.ItemType), EscapeWiqlValue(config.LinkType));

							Query queryObject = new Query(store, query);

							WorkItemLinkInfo[] items = queryObject.RunLinkQuery();
							if (items.Count() > 0)
							{
								foreach (WorkItemLinkInfo link in items)
								{
									if (link.SourceId != 0 && link.TargetId.ToString() != task.SourceId)
									{
										if (!isDuplicate)
										{
											SyncTask m = BuildSyncItem<SyncTask>(workItem, config, link.TargetId.ToString());
											if (m != null)
												result.OutscopedTasks.Add(m);
											else
												result.TasksToDelete.Add(task.VelrevioId);
										}
										else
											result.TasksToDelete.Add(task.VelrevioId);
										break;
									}
								}
							}
							else
								result.TasksToDelete.Add(task.VelrevioId);

						}
					}
					else
						result.TasksToDelete.Add(task.VelrevioId);
				}
			}
		}

		/// <summary>
		/// For each story config of the row, fetches its stories and then, when any were found,
		/// walks the task config tree below them. The list named storiesToDelete holds the stories
		/// fetched for the row, which are added to SyncStories.
		/// </summary>
		private void FillSyncStories(ConfigRow rowConfig, string associationPath, string rowChildAssociationValue, RowSyncTasks result)
		{
			foreach (ConfigStory configStory in rowConfig.Stories)
			{
				// Child task configs of the same work item type and linked by association are
				// passed on so that such children are not also returned as stories.
				var configTasks = configStory.Tasks.Where(o => o.ItemType == configStory.ItemType
															   && o.ParentAssociationType == ParentAssociationType.AssociationLink);

				List<SyncStory> storiesToDelete = GetSyncItems<SyncStory>(configStory, configTasks, configStory.ParentAssociationProperty, associationPath, rowChildAssociationValue);
				result.SyncStories.AddRange(storiesToDelete);

				if (storiesToDelete.Any())
				{
					foreach (var configTask in configStory.Tasks)
					{
						GetChildren(configStory, configTask, result, associationPath, storiesToDelete.Select(s => s.SourceId).ToArray());
					}
				}
			}
		}

		/// <summary>
		/// Fetches the items of configItem whose parents are parentIds and recurses into its own
		/// child configs using the ids just found. The parent config's ParentAssociationProperty is
		/// passed on, so out-of-iteration checks still compare against associationPath.
		/// </summary>
		private void GetChildren(ConfigItem parentConfigItem, ConfigItem configItem, RowSyncTasks result, string associationPath, string[] parentIds)
		{
			List<SyncTask> tasksToDelete = GetSyncItems<SyncTask>(configItem, null, parentConfigItem.ParentAssociationProperty, associationPath, parentIds);
			result.SyncTasks.AddRange(tasksToDelete);

			if (configItem.Tasks.Any() && tasksToDelete.Any())
			{
				foreach (var configTask in configItem.Tasks)
				{
					GetChildren(configItem, configTask, result, associationPath, tasksToDelete.Select(t => t.SourceId).ToArray());
				}
			}
		}

		/// <summary>
		/// Builds a sync item from the work item; returns null when the state of the work item is not mapped to a lane.
		/// </summary>
		private T BuildSyncItem<T>(WorkItem workItem, ConfigItem config, string parentAssociationValue) where T : SyncItem, new()
		{
			// The state must map to a lane; an unmapped state gives null, which callers treat as
			// an item to drop or delete.
			string state = GetFieldValue<string>(workItem, config.State);
			string lane = config.GetLaneByState(state);
			if (string.IsNullOrEmpty(lane)) return null;

			var item = new T();
			item.SourceId = GetFieldValue<string>(workItem, config.Id);
			item.Name = GetFieldValue<string>(workItem, config.Name);
			item.SourceState = state;
			// The assigned-to display name is converted to the account's UniqueName, and an
			// unknown name becomes an empty string.
			item.AssignedTo = GetNTName(GetFieldValue<string>(workItem, config.AssignedTo));
			
			string htmlDescription = GetFieldValue<string>(workItem, config.Description);

			if (!string.IsNullOrEmpty(htmlDescription))
				htmlDescription = htmlDescription.Trim();
			//Fixing bug where description in velrevio is '<' if value is null in tfs, which causes parsing error.

			if (!string.IsNullOrEmpty(htmlDescription) && !board.DisableHtmlInDescription)
			{
				item.Description = Velrevio.Common.RichText.XamlToHtmlParser.HtmlToXamlConverter.ConvertHtmlToXaml(htmlDescription, true);
			}
			else if(board.DisableHtmlInDescription)
			{
				item.Description = htmlDescription;
			}
			else
			{
				item.Description = string.Empty;
			}
			
			
			DateTime tempDueDate;
			// The field value is turned into a string with the current culture and parsed back the
			// same way; an unmapped or empty field fails TryParse and the date stays unset.
			if (DateTime.TryParse(GetFieldValue<string>(workItem, config.DueDate), out tempDueDate))
				item.DueDate = tempDueDate;

			DateTime tempStartDate;
			{
				if (DateTime.TryParse(GetFieldValue<string>(workItem,config.StartDate), out tempStartDate))
					item.StartDate = tempStartDate;
			}

			DateTime tempEndDate;
			{
				if (DateTime.TryParse(GetFieldValue<string>(workItem, config.EndDate), out tempEndDate))
					item.EndDate = tempEndDate;
			}

			item.ParentAssociationValue = parentAssociationValue;
			item.CategoryAssociationValue = workItem.AreaPath;

			item.Color = config.Color;
			item.ConfigKey = config.Key;

			//Get the additional fields
			config.AdditionalFieldMappings.Do(afm => {
                                                        // A mapping whose field is not returned by the
                                                        // indexer is skipped instead of adding an empty
                                                        // field.
                                                        if (workItem.Fields[afm.TFSField] == null) return;
			                                            string value = GetFieldValue<string>(workItem, afm.TFSField);
			                                            var field = new TaskField();
			                                            field.Id = Guid.NewGuid();
			                                            field.Name = afm.VelrevioField;
			                                            field.Type = afm.Type;
			                                            field.Value = value;
			                                            field.AllowHtml = afm.Html;
			                                            field.ShowOnCard = afm.ShowOnCard;
			                                            item.AdditionalFields.Add(field);
			                                            
			                                        });

			if (!string.IsNullOrEmpty(config.Remaining))
			{
				// Estimates and story points are set only when the server value is non-null, so an
				// empty field leaves the item's default.
				if(workItem.Fields[config.Remaining].Value != null)
					item.EstimateInHours = GetFieldValue<double>(workItem, config.Remaining);
			}

			if (!string.IsNullOrEmpty(config.StoryPoints))
			{
				if (workItem.Fields[config.StoryPoints].Value != null)
					item.StoryPoints = GetFieldValue<double>(workItem, config.StoryPoints);
			}

			if (!string.IsNullOrEmpty(config.ChildAssociationProperty))
				item.ChildAssociationValue = GetFieldValue<string>(workItem, config.ChildAssociationProperty);
			else 
				item.ChildAssociationValue = item.SourceId;
			return item;
		}

		/// <summary>
		/// Returns false at the first failing filter; filters on fields the item lacks are ignored.
		/// A value with '%' at both ends is a substring test after every '%' is removed, and Not
		/// inverts it. With "%bug%", a field "Fix bug 3" passes when Not is false and fails when
		/// Not is true. Any other value needs exact string equality, with Not inverting it. A null
		/// field never contains the pattern.
		/// </summary>
		private bool ApplyFilters(WorkItem item, ConfigItem config)
		{
			//Validate the filters
			if (config.Filters != null && config.Filters.Any())
			{
				foreach (Filter tFilter in config.Filters)
				{
					if (item.Fields[tFilter.Field] != null)
					{
						string tVal = GetFieldValue<string>(item, tFilter.Field);
						
						if (tFilter.Value.StartsWith("%") && tFilter.Value.EndsWith("%"))
						{
							bool removeMe = tVal == null || !tVal.Contains(tFilter.Value.Replace("%", ""));
							if (removeMe && !tFilter.Not) return false;
							if (!removeMe && tFilter.Not) return false;
						}
						else
						{
							if (tVal != tFilter.Value && !tFilter.Not) return false;
							if (tVal == tFilter.Value && tFilter.Not) return false;
						}
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// True when the item has a link through the "-Reverse" end of a configured child link
		/// type, starting at this item and ending at another item of the same result set.
		/// </summary>
		private bool FilterWorkItem(WorkItem item, List<int> itemIdList, IEnumerable<ConfigItem> duplicateChildren)
		{
			foreach (WorkItemLink workItemLink in item.WorkItemLinks)
			{
				foreach (ConfigItem child in duplicateChildren)
				{
					if (workItemLink.LinkTypeEnd.ImmutableName == child.LinkType + "-Reverse")
						if (workItemLink.SourceId == item.Id && (itemIdList.Contains(workItemLink.TargetId)))
							return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Fetches the items of one config whose parents are associationValues. Property
		/// association runs one query with the parent clause and builds every item. Link
		/// association first reads Forward links from the parent ids to items of the config type,
		/// then batch-reads the targets using the built query as the column list and applies the
		/// filters in memory. Only SyncRow may be called without association values.
		/// </summary>
		private List<T> GetSyncItems<T>(ConfigItem config, IEnumerable<ConfigItem> wiTypeDupes, string parentParentAssociationProperty, string parentParentAssociationPath, params string[] associationValues) where T : SyncItem, new()
		{
			if (associationValues.Any() == false && typeof (T) != typeof (SyncRow))
				throw new Exception(string.Format("There can not be 0 association values for sync item type '{0}'", typeof(T)));

			var result = new List<T>();
			List<int> itemIdList = new List<int>();
			WorkItemCollection items = null;

			var store = project.WorkItemStore;

			string parentQueryClause = GetParentFilterQuery(config);
			string wiql = this.BuildWorkItemWiql(config, parentParentAssociationProperty, parentParentAssociationPath, parentQueryClause, associationValues);

			latestWiql = wiql;

			if (config.ParentAssociationType == ParentAssociationType.Property)
			{
				LogSynchronisationMessage(string.Format("\t\tRunning item Query! Item of type: '{0}' Query: {1}", typeof(T), wiql));
				items = store.Query(wiql);
				LogSynchronisationMessage(string.Format("\t\tEND item Query! Item of type: '{0}'", typeof(T)));
				if (items != null)
				{
					if (wiTypeDupes != null && wiTypeDupes.Count() > 0)
					{
						foreach (WorkItem item in items)
						{
							itemIdList.Add(item.Id);
						}
					}

					foreach (WorkItem item in items)
					{
						if (wiTypeDupes != null && wiTypeDupes.Count() > 0)
						{
							if (FilterWorkItem(item, itemIdList, wiTypeDupes))
								continue;
						}

						var parentAssociationValue = GetFieldValue<string>(item, config.ParentAssociationProperty);

						T row = BuildSyncItem<T>(item, config, parentAssociationValue);

						if (row != null)
						{
							// For example, associationPath "P\Sprint 2" and an item path "P\Sprint
							// 3" give true when the parent property is "Iteration Path".
							row.IsOutOfIteration = parentParentAssociationProperty == "Iteration Path" && item.Fields["Iteration Path"].Value.ToString() != parentParentAssociationPath;
							result.Add(row);
						}
					}
				}
			}
			else
			{

				var childClause = new List<string>();
				foreach (var item in associationValues)
					childClause.Add(string.Format("[Source].[System.Id] = {0}", item));

				string queryString = string.Format(@"SELECT * FROM WorkItemLinks WHERE ([Source].[System.TeamProject] = '{0}') AND ({1}) AND ([System.Links.LinkType] = '{3}-Forward') AND ([Target].[System.WorkItemType] = '{2}'){4} ORDER BY [System.Id] mode(MustContain)",
				                                     EscapeWiqlValue(project.ProjectName),
					                                 string.Join(" OR ", childClause.ToArray()),
				                                     EscapeWiqlValue(config.ItemType),
					                                 EscapeWiqlValue(config.LinkType),
					                                 string.IsNullOrEmpty(parentQueryClause) ? string.Empty : string.Format(" AND ({0})", parentQueryClause.Replace("[System.Id]", "[Target].[System.Id]"))
					                                 );

				Query queryObject = new Query(store, queryString);

				LogSynchronisationMessage(string.Format("\t\tRunning link Query! Item of type: '{0}' Query: {1}", typeof(T), queryString));
				WorkItemLinkInfo[] linkInfo = queryObject.RunLinkQuery();
				LogSynchronisationMessage(string.Format("\t\tEND link Query! Item of type: '{0}'", typeof(T)));

				
		
				BatchReadParameterCollection wiIdCol = GetBatchCollectionFromLinks(linkInfo);
				// latestWiql now holds the link query rather than the column query.
				latestWiql = queryString;
		
				// With no usable links, items stays null and an empty list is returned.
				if (wiIdCol.Count > 0)
				{
					LogSynchronisationMessage(string.Format("\t\tRunning batch item Query! Item of type: '{0}' Query: {1}", typeof(T), wiql));
					items = store.Query(wiIdCol, wiql);
				}

				if (items != null)
				{
					if (wiTypeDupes != null && wiTypeDupes.Count() > 0)
					{
						foreach (WorkItem item in items)
						{
							itemIdList.Add(item.Id);
						}
					}
					foreach (WorkItem item in items)
					{
						if (wiTypeDupes != null && wiTypeDupes.Count() > 0)
						{
							if (FilterWorkItem(item, itemIdList, wiTypeDupes))
								continue;
						}

						// Each batch-read item came from a link with a non-zero source, so a link
						// is found; when an item has several parents, the first link row decides
						// its parent.
						var linkFi = linkInfo.Where(o => o.SourceId != 0 && o.TargetId.Equals(item.Id)).First();
						var parentAssociationValue = linkFi.SourceId.ToString();
					
						T row = BuildSyncItem<T>(item, config, parentAssociationValue);

						if (row != null)
						{
							row.IsOutOfIteration = parentParentAssociationProperty == "Iteration Path" && item.Fields["Iteration Path"].Value.ToString() != parentParentAssociationPath;
							// On the link path, out-of-iteration items and items failing the
							// filters are left out rather than flagged.
							if(!row.IsOutOfIteration && ApplyFilters(item, config))
								result.Add(row);
						}
					}
				}
			}


			return result;
		}

		/// <summary>
		/// Parses a ';' seperated string of IDs and retrieves the link target workitem IDs for the selected link type
		/// </summary>
		protected string GetTargetsByParentIds(string parentIDString, string linkType)
		{
			// Null is returned for blank input, which means no parent filter.
			if(string.IsNullOrEmpty(parentIDString.Trim())) return null;

			// The ids are inserted as written, relying on the ParentIDs format check in
			// ValidateStory. "12;34" gives "[Source].[System.Id] = 12 OR [Source].[System.Id] =
			// 34".
			var ids = parentIDString.Split(';');
			var foo = new List<string>();

			foreach (var id in ids)
				foo.Add(string.Format("[Source].[System.Id] = {0}", id));

			var queryString = string.Format(@"SELECT * FROM WorkItemLinks WHERE ([Source].[System.TeamProject] = '{0}') AND ({1}) AND ([System.Links.LinkType] = '{2}-Forward') mode(MustContain)",
				EscapeWiqlValue(project.ProjectName),
				string.Join(" OR ", foo.ToArray()),
				EscapeWiqlValue(linkType));

			latestWiql = queryString;

			Query queryObject = new Query(project.WorkItemStore, queryString);

			LogSynchronisationMessage(string.Format("\t\tRunning link Query! Item of type: '{0}' Query: {1}", "Story", queryString));
			WorkItemLinkInfo[] linkIds = queryObject.RunLinkQuery();
			LogSynchronisationMessage(string.Format("\t\tEND link Query! Item of type: '{0}'", "Story"));
			// Parents with no linked children give a clause that matches no item; an empty one would
			// mean no filter.
			var linkQuery = GetStringQueryFromLinks(linkIds);
			return string.IsNullOrEmpty(linkQuery) ? "[System.Id] = 0" : linkQuery;
		}

		/// <summary>
		/// Adds one batch read parameter per link target, skipping root rows and links with a zero
		/// id; any exception while adding is swallowed and that id is skipped.
		/// </summary>
		protected BatchReadParameterCollection GetBatchCollectionFromLinks(WorkItemLinkInfo[] links)
		{
			BatchReadParameterCollection batchIDCol = new BatchReadParameterCollection();
			foreach (WorkItemLinkInfo link in links)
			{
				if(link.SourceId != 0 && link.TargetId != 0)
				{
					try
					{
						BatchReadParameter batchParam = new BatchReadParameter(link.TargetId);
						batchIDCol.Add(batchParam);
					}
					catch
					{}
				}
			}

			return batchIDCol;
		}

		/// <summary>
		/// Builds an OR clause of target ids, for example "[System.Id] = 50 OR [System.Id] = 51",
		/// skipping links with a zero source or target. A separator follows each included link
		/// unless that link is the array's last element.
		/// </summary>
		protected string GetStringQueryFromLinks(WorkItemLinkInfo[] links)
		{
			string strObj = string.Empty;
			foreach (WorkItemLinkInfo link in links)
			{
				if(link.SourceId!=0 && link.TargetId!=0)
				{
					strObj += string.Format("[System.Id] = {0}", link.TargetId);
					if (links.Last() != link) strObj += " OR ";
				}
			}

			return strObj;
		}

		/// <summary>
		/// Returns the lanes an item may be placed in, ordered by Order. Story lanes are those
		/// without detail columns and task lanes are those with one. The mappings for the item's
		/// state are narrowed by their triggers, and lanes whose names match the remaining mappings
		/// are returned.
		/// </summary>
		protected override IEnumerable<BoardLane> FindMatchingLane(ConfigItem configItem, SyncItem syncItem, out bool? requireQueueColumn)
		{
			requireQueueColumn = null;
			bool isStory = false;
			if (syncItem is SyncStory) isStory = true;
			var availableLanes = board.Sections.SelectMany(s => s.Lanes).Where(l => !l.Columns.Any(c => c.IsDetail) == isStory);
			List<StateToLaneMapping> possibleLanes = configItem.StateToLaneMappings.Where(o => o.State == syncItem.SourceState).ToList();

			// The work item is opened only when at least one candidate mapping has triggers.
			if (possibleLanes.Any(o=>o.Triggers.Count>0))
			{
				var wi = project.GetWorkItem(SyncHelpers.GetSyncParameter<int>(syncItem.SyncId, "SourceId"));
				wi.Open();
				for (int i = 0; i < possibleLanes.Count(); i++)
				{
					StateToLaneMapping lane = possibleLanes[i];
					// requireQueueColumn stays null when no mapping has triggers; otherwise it is
					// reset for each mapping and ends up describing the last mapping examined.
					requireQueueColumn = false;
					bool allTriggersPassed = true;
					for (int j = 0; j < lane.Triggers.Count; j++)
					{
						Trigger t = lane.Triggers[j];
						// Values are compared with object.Equals on boxed values, so the types
						// must agree: an int 1 does not equal the string "1". A queue-only trigger
						// never fails a mapping; when it matches, it requires a queue column
						// instead.
						if (!object.Equals(wi.Fields[t.Property].Value, t.Value) && !t.ApplyOnlyOnQueue)
							allTriggersPassed = false;

						if (object.Equals(wi.Fields[t.Property].Value, t.Value) && t.ApplyOnlyOnQueue)
							requireQueueColumn = true;
					}

					// The first mapping whose triggers all pass becomes the only candidate. With
					// mapping A requiring Priority 1 and mapping B without triggers, an item with
					// Priority 2 fails A and ends with B alone. When no mapping passes, all
					// candidates remain.
					if (allTriggersPassed)
					{
						possibleLanes.Clear();
						possibleLanes.Add(lane);
						break;
					}
				}
			}

			var ret = availableLanes.Where(l => possibleLanes.Any(o => o.LaneName.Equals(l.Name))).OrderBy(o => o.Order);
			return ret;
		}

		/// <summary>
		/// Builds the select list from the mapped fields. The WHERE clause, and with it the parent
		/// clause, is added only for property association.
		/// </summary>
		private string BuildWorkItemWiql(ConfigItem configItem, string parentParentAssociationProperty, string parentParentAssociationID, string parentQueryClause, params string[] childAssociationValues)
		{
			// The SELECT list holds the mapped fields in a fixed order, plus the start and end
			// dates for row configs.
			string wiql = "SELECT ";
			List<string> properties = new List<string>();
			if (!string.IsNullOrEmpty(configItem.Id))
				properties.Add(FormatProperty(configItem.Id));
			if (!string.IsNullOrEmpty(configItem.Name))
				properties.Add(FormatProperty(configItem.Name));
			if (!string.IsNullOrEmpty(configItem.State))
				properties.Add(FormatProperty(configItem.State));
			if (!string.IsNullOrEmpty(configItem.StoryPoints))
				properties.Add(FormatProperty(configItem.StoryPoints));
			if (!string.IsNullOrEmpty(configItem.Remaining))
				properties.Add(FormatProperty(configItem.Remaining));
			if (!string.IsNullOrEmpty(configItem.Completed))
				properties.Add(FormatProperty(configItem.Completed));
			if (!string.IsNullOrEmpty(configItem.AssignedTo))
				properties.Add(FormatProperty(configItem.AssignedTo));
			if (!string.IsNullOrEmpty(configItem.Description))
				properties.Add(FormatProperty(configItem.Description));
			if (!string.IsNullOrEmpty(configItem.ChildAssociationProperty))
				properties.Add(FormatProperty(configItem.ChildAssociationProperty));
			if (configItem.ParentAssociationType == ParentAssociationType.Property)
				if (!string.IsNullOrEmpty(configItem.ParentAssociationProperty))
					properties.Add(FormatProperty(configItem.ParentAssociationProperty));
			if (configItem is ConfigRow)
			{
				if (!string.IsNullOrEmpty(((ConfigRow)configItem).StartDate))
					properties.Add(FormatProperty(((ConfigRow)configItem).StartDate));
				if (!string.IsNullOrEmpty(((ConfigRow)configItem).EndDate))
					properties.Add(FormatProperty(((ConfigRow)configItem).EndDate));
			}

			wiql += string.Join(", ", properties.ToArray()) + " FROM WorkItems";

			if (configItem.ParentAssociationType == ParentAssociationType.Property)
			{
				// Only property association gets a WHERE clause, limiting the query to the project
				// and the configured work item type.
				wiql += string.Format(" WHERE [System.TeamProject] = '{0}'", EscapeWiqlValue(project.ProjectName));
				wiql += string.Format(" AND ([System.WorkItemType] = '{0}')", EscapeWiqlValue(configItem.ItemType));

				if (!string.IsNullOrEmpty(configItem.ParentAssociationProperty) && childAssociationValues.Any())
				{
					for (int i = 0; i < childAssociationValues.Count(); i++)
					{
						// The caller's params array is rewritten in place with full clauses, so
						// "P\S1" for "Iteration Path" becomes "[Iteration Path] = 'P\S1'". In
						// GetSyncItems this happens only on the property path, so the link path
						// still sees raw ids.
						childAssociationValues[i] = string.Format(FormatProperty(configItem.ParentAssociationProperty) + " = '{0}'", EscapeWiqlValue(childAssociationValues[i]));
					}

					wiql += " AND (" + string.Join(" OR ", childAssociationValues.ToArray()) + ")";
				}

				if (configItem.Filters.Count > 0)
				{
					for (int i = 0; i < configItem.Filters.Count; i++)
					{
						Filter tFilter = configItem.Filters[i];

						// Values with '%' at both ends become CONTAINS or NOT CONTAINS with every
						// '%' removed; other values become = or <>. Filter field names are
						// inserted without escaping.
						if (tFilter.Value.StartsWith("%") && tFilter.Value.EndsWith("%"))
							wiql += string.Format(" AND ([{0}] {2} '{1}')", tFilter.Field, EscapeWiqlValue(tFilter.Value.Replace("%", "")), tFilter.Not ? "NOT CONTAINS" : "CONTAINS");
						else
							wiql += string.Format(" AND ([{0}] {2} '{1}')", tFilter.Field, EscapeWiqlValue(tFilter.Value), tFilter.Not ? "<>" : "=");
					}
				}
			}

			if(!string.IsNullOrEmpty(parentQueryClause) && configItem.ParentAssociationType == ParentAssociationType.Property)
			{
				// The parent filter clause from GetParentFilterQuery is added only on the property
				// path, where a WHERE clause exists.
				wiql += string.Format(" AND ({0})", parentQueryClause);
			}

			return wiql;
		}

		/// <summary>
		/// Null when no ParentFilter is configured; otherwise the clause built by
		/// GetTargetsByParentIds.
		/// </summary>
		private string GetParentFilterQuery(ConfigItem config)
		{
			string ret = null;
			if (config.ParentFilter != null)
			{
				ret = GetTargetsByParentIds(config.ParentFilter.ParentIDs, config.LinkType);
			}
			return ret;
		}

		/// <summary>
		/// Wraps a field reference name in square brackets.
		/// </summary>
		private static string FormatProperty(string propertyName)
		{
			return string.Format("[{0}]", propertyName);
		}

		/// <summary>
		/// Doubles single quotes so a value ends its WIQL string literal only at the closing quote:
		/// "it's" becomes "it''s". Null stays null and formats as an empty string.
		/// </summary>
		private static string EscapeWiqlValue(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Converts with Convert.ChangeType, which can throw on values that are not convertible; a
		/// missing value gives default(T), such as 0 for double, DateTime.MinValue for DateTime and
		/// null for string.
		/// </summary>
		private static T GetFieldValue<T>(WorkItem workItem, string fieldName)
		{
			object tObj = GetFieldValue(workItem, fieldName);
			return tObj == null ? default(T) : (T)Convert.ChangeType(tObj, typeof(T));
		}

		/// <summary>
		/// Returns null for an empty field name and for a field or value the work item does not
		/// return.
		/// </summary>
		private static object GetFieldValue(WorkItem workItem, string fieldName)
		{
			if (!string.IsNullOrEmpty(fieldName))
			{
				Field tField = workItem.Fields[fieldName];
				if (tField != null && tField.Value != null)
				{ return tField.Value; }
			}
			return null;
		}

		/// <summary>
		/// Removes all leading and trailing white-space characters from the current String object.
		/// </summary>
		private string Trim(string str)
		{
			// Null input gives an empty string, so lookups that compare trimmed names never see
			// null.
			return string.IsNullOrEmpty(str) ? string.Empty : str.Trim();
		}
	}
}
